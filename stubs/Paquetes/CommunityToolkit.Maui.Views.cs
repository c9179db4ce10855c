// Stands in for the package CommunityToolkit.Maui: builder hook, toolkit xmlns, Popup and its
// events, ShowPopupAsync and Expander. Only the members the program calls.
using CommunityToolkit.Maui.Core;
using CommunityToolkit.Maui.Views;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Hosting;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/dotnet/2022/maui/toolkit", "CommunityToolkit.Maui.Views")]
[assembly: XmlnsDefinition("http://schemas.microsoft.com/dotnet/2022/maui/toolkit", "CommunityToolkit.Maui.Behaviors")]
[assembly: XmlnsDefinition("http://schemas.microsoft.com/dotnet/2022/maui/toolkit", "CommunityToolkit.Maui.Converters")]

namespace CommunityToolkit.Maui
{
    public static class AppBuilderExtensions
    {
        /// <summary>
        /// Nothing to register here: the toolkit parts work without services.
        /// </summary>
        public static MauiAppBuilder UseMauiCommunityToolkit(this MauiAppBuilder builder)
        {
            return builder;
        }
    }
}

namespace CommunityToolkit.Maui.Core
{
    public class PopupOpenedEventArgs : EventArgs
    {
    }

    public class PopupClosedEventArgs : EventArgs
    {
        public PopupClosedEventArgs(object result, bool wasDismissedByTappingOutsideOfPopup)
        {
            Result = result;
            WasDismissedByTappingOutsideOfPopup = wasDismissedByTappingOutsideOfPopup;
        }

        public object Result { get; }
        public bool WasDismissedByTappingOutsideOfPopup { get; }
    }
}

namespace CommunityToolkit.Maui.Core.Primitives
{
    /// <summary>
    /// Named by an alias in the program; nothing of it is used.
    /// </summary>
    public enum Length
    {
    }
}

namespace CommunityToolkit.Maui.Views
{
    /// <summary>
    /// A view shown above the current page. While open it is listed in <see cref="Abiertos"/>
    /// (newest last) with the page as its parent, so its content inherits bindings as usual.
    /// </summary>
    [ContentProperty(nameof(Content))]
    public class Popup : ContentView
    {
        private static readonly List<Popup> _Abiertos = new();
        private TaskCompletionSource<object> _Cierre;

        public static readonly BindableProperty ColorProperty =
            BindableProperty.Create(nameof(Color), typeof(Color), typeof(Popup), Colors.White);

        public static readonly BindableProperty CanBeDismissedByTappingOutsideOfPopupProperty =
            BindableProperty.Create(nameof(CanBeDismissedByTappingOutsideOfPopup), typeof(bool), typeof(Popup), true);

        /// <summary>
        /// Open popups, the newest last.
        /// </summary>
        public static IReadOnlyList<Popup> Abiertos
        {
            get
            {
                lock (_Abiertos)
                {
                    return _Abiertos.ToArray();
                }
            }
        }

        public Color Color
        {
            get => (Color)GetValue(ColorProperty);
            set => SetValue(ColorProperty, value);
        }

        public bool CanBeDismissedByTappingOutsideOfPopup
        {
            get => (bool)GetValue(CanBeDismissedByTappingOutsideOfPopupProperty);
            set => SetValue(CanBeDismissedByTappingOutsideOfPopupProperty, value);
        }

        public event EventHandler<PopupOpenedEventArgs> Opened;
        public event EventHandler<PopupClosedEventArgs> Closed;

        /// <summary>
        /// Closes the popup with a result; closing one that is not open does nothing.
        /// </summary>
        public void Close(object result = null)
        {
            _ = CloseAsync(result);
        }

        public Task CloseAsync(object result = null, CancellationToken token = default)
        {
            token.ThrowIfCancellationRequested();
            TaskCompletionSource<object> cierre;
            lock (_Abiertos)
            {
                cierre = _Cierre;
                if (cierre == null)
                {
                    return Task.CompletedTask;
                }
                _Cierre = null;
                _Abiertos.Remove(this);
            }
            Closed?.Invoke(this, new PopupClosedEventArgs(result, false));
            cierre.TrySetResult(result);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Opens the popup over the page; the task ends with the result it is closed with.
        /// </summary>
        internal Task<object> Mostrar(Page page)
        {
            TaskCompletionSource<object> cierre;
            lock (_Abiertos)
            {
                if (_Cierre != null)
                {
                    throw new InvalidOperationException("The popup is already open.");
                }
                cierre = new TaskCompletionSource<object>(TaskCreationOptions.RunContinuationsAsynchronously);
                _Cierre = cierre;
                _Abiertos.Add(this);
            }
            if (page != null && Parent == null)
            {
                Parent = page;
            }
            Opened?.Invoke(this, new PopupOpenedEventArgs());
            return cierre.Task;
        }
    }

    public static class PopupExtensions
    {
        /// <summary>
        /// Shows the popup over the page; completes when it closes, with its result.
        /// </summary>
        public static Task<object> ShowPopupAsync(this Page page, Popup popup)
        {
            ArgumentNullException.ThrowIfNull(popup);
            return popup.Mostrar(page ?? Application.Current?.Windows.FirstOrDefault()?.Page);
        }
    }

    /// <summary>
    /// A header that shows or hides its content. Tapping the header toggles
    /// <see cref="IsExpanded"/>; the content is visible only while expanded.
    /// </summary>
    [ContentProperty(nameof(Content))]
    public class Expander : VerticalStackLayout
    {
        private readonly TapGestureRecognizer _TapCabecera;

        public static readonly BindableProperty HeaderProperty =
            BindableProperty.Create(nameof(Header), typeof(IView), typeof(Expander), null,
                propertyChanged: (b, o, n) => ((Expander)b).CambiarCabecera((IView)o, (IView)n));

        public static readonly BindableProperty ContentProperty =
            BindableProperty.Create(nameof(Content), typeof(IView), typeof(Expander), null,
                propertyChanged: (b, o, n) => ((Expander)b).CambiarContenido((IView)o, (IView)n));

        public static readonly BindableProperty IsExpandedProperty =
            BindableProperty.Create(nameof(IsExpanded), typeof(bool), typeof(Expander), false, BindingMode.TwoWay,
                propertyChanged: (b, o, n) => ((Expander)b).MostrarContenido());

        public Expander()
        {
            _TapCabecera = new TapGestureRecognizer
            {
                Command = new Command(() => IsExpanded = !IsExpanded)
            };
        }

        public IView Header
        {
            get => (IView)GetValue(HeaderProperty);
            set => SetValue(HeaderProperty, value);
        }

        public IView Content
        {
            get => (IView)GetValue(ContentProperty);
            set => SetValue(ContentProperty, value);
        }

        public bool IsExpanded
        {
            get => (bool)GetValue(IsExpandedProperty);
            set => SetValue(IsExpandedProperty, value);
        }

        /// <summary>
        /// Measures and arranges the expander again, e.g. after its content changed size.
        /// </summary>
        public void ForceLayout()
        {
            ((IView)this).InvalidateMeasure();
        }

        private void CambiarCabecera(IView anterior, IView nueva)
        {
            if (anterior != null)
            {
                (anterior as View)?.GestureRecognizers.Remove(_TapCabecera);
                Children.Remove(anterior);
            }
            if (nueva != null)
            {
                (nueva as View)?.GestureRecognizers.Add(_TapCabecera);
                Children.Insert(0, nueva);
            }
        }

        private void CambiarContenido(IView anterior, IView nuevo)
        {
            if (anterior != null)
            {
                Children.Remove(anterior);
            }
            if (nuevo != null)
            {
                Children.Add(nuevo);
                MostrarContenido();
            }
        }

        private void MostrarContenido()
        {
            if (Content is VisualElement contenido)
            {
                contenido.IsVisible = IsExpanded;
            }
        }
    }
}
