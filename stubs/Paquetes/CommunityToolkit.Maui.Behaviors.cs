// Stands in for the package CommunityToolkit.Maui: EventToCommandBehavior, TouchBehavior and
// IsNotNullConverter. Only the members the program calls.
using System.Globalization;
using System.Reflection;
using System.Windows.Input;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace CommunityToolkit.Maui.Behaviors
{
    /// <summary>
    /// A behaviour whose bindings resolve against the view it is attached to, like the view's own.
    /// </summary>
    public abstract class BaseBehavior<TView> : Behavior<TView> where TView : VisualElement
    {
        protected TView View { get; private set; }

        protected override void OnAttachedTo(TView bindable)
        {
            base.OnAttachedTo(bindable);
            View = bindable;
            bindable.BindingContextChanged += OnViewBindingContextChanged;
            BindingContext = bindable.BindingContext;
        }

        protected override void OnDetachingFrom(TView bindable)
        {
            bindable.BindingContextChanged -= OnViewBindingContextChanged;
            View = null;
            BindingContext = null;
            base.OnDetachingFrom(bindable);
        }

        private void OnViewBindingContextChanged(object sender, EventArgs e)
        {
            BindingContext = View?.BindingContext;
        }
    }

    /// <summary>
    /// Runs <see cref="Command"/> whenever the attached view raises the event named
    /// <see cref="EventName"/>. The parameter is <see cref="CommandParameter"/> when set, else the
    /// event args passed through <see cref="EventArgsConverter"/> when set, else null.
    /// </summary>
    public class EventToCommandBehavior : BaseBehavior<VisualElement>
    {
        private static readonly MethodInfo MetodoManejador =
            typeof(EventToCommandBehavior).GetMethod(nameof(OnEventoLanzado), BindingFlags.Instance | BindingFlags.NonPublic);

        private EventInfo _Evento;
        private Delegate _Manejador;

        public static readonly BindableProperty EventNameProperty =
            BindableProperty.Create(nameof(EventName), typeof(string), typeof(EventToCommandBehavior), null,
                propertyChanged: (b, o, n) => ((EventToCommandBehavior)b).Suscribir());

        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(EventToCommandBehavior));

        public static readonly BindableProperty CommandParameterProperty =
            BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(EventToCommandBehavior));

        public static readonly BindableProperty EventArgsConverterProperty =
            BindableProperty.Create(nameof(EventArgsConverter), typeof(IValueConverter), typeof(EventToCommandBehavior));

        public string EventName
        {
            get => (string)GetValue(EventNameProperty);
            set => SetValue(EventNameProperty, value);
        }

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public object CommandParameter
        {
            get => GetValue(CommandParameterProperty);
            set => SetValue(CommandParameterProperty, value);
        }

        public IValueConverter EventArgsConverter
        {
            get => (IValueConverter)GetValue(EventArgsConverterProperty);
            set => SetValue(EventArgsConverterProperty, value);
        }

        protected override void OnAttachedTo(VisualElement bindable)
        {
            base.OnAttachedTo(bindable);
            Suscribir();
        }

        protected override void OnDetachingFrom(VisualElement bindable)
        {
            Desuscribir();
            base.OnDetachingFrom(bindable);
        }

        private void Suscribir()
        {
            Desuscribir();
            if (View == null || string.IsNullOrWhiteSpace(EventName))
            {
                return;
            }
            var evento = View.GetType().GetRuntimeEvent(EventName)
                ?? throw new ArgumentException($"{nameof(EventToCommandBehavior)}: {View.GetType().Name} has no event {EventName}.");
            _Manejador = MetodoManejador.CreateDelegate(evento.EventHandlerType, this);
            evento.AddEventHandler(View, _Manejador);
            _Evento = evento;
        }

        private void Desuscribir()
        {
            if (_Evento != null && View != null)
            {
                _Evento.RemoveEventHandler(View, _Manejador);
            }
            _Evento = null;
            _Manejador = null;
        }

        private void OnEventoLanzado(object sender, EventArgs eventArgs)
        {
            var command = Command;
            if (command == null)
            {
                return;
            }
            var parametro = CommandParameter
                ?? EventArgsConverter?.Convert(eventArgs, typeof(object), null, CultureInfo.CurrentUICulture);
            if (command.CanExecute(parametro))
            {
                command.Execute(parametro);
            }
        }
    }

    /// <summary>
    /// Makes the attached view tappable: a tap runs <see cref="Command"/> with
    /// <see cref="CommandParameter"/>. The tap arrives through a TapGestureRecognizer added to the
    /// view, whose Command is the one to invoke to tap it.
    /// </summary>
    public class TouchBehavior : BaseBehavior<View>
    {
        private readonly TapGestureRecognizer _Tap;

        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(TouchBehavior));

        public static readonly BindableProperty CommandParameterProperty =
            BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(TouchBehavior));

        /// <summary>
        /// PressedOpacity, PressedBackgroundColor and PressedAnimationEasing are only stored in
        /// this stub. The toolkit's TouchBehavior applies them to the view while it is pressed, but
        /// here nothing on the view changes on a press, and a tap just runs Command.
        /// </summary>
        public static readonly BindableProperty PressedOpacityProperty =
            BindableProperty.Create(nameof(PressedOpacity), typeof(double), typeof(TouchBehavior), 1.0);

        public static readonly BindableProperty PressedBackgroundColorProperty =
            BindableProperty.Create(nameof(PressedBackgroundColor), typeof(Color), typeof(TouchBehavior));

        public static readonly BindableProperty PressedAnimationEasingProperty =
            BindableProperty.Create(nameof(PressedAnimationEasing), typeof(Easing), typeof(TouchBehavior));

        public TouchBehavior()
        {
            _Tap = new TapGestureRecognizer { Command = new Command(Pulsar) };
        }

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public object CommandParameter
        {
            get => GetValue(CommandParameterProperty);
            set => SetValue(CommandParameterProperty, value);
        }

        public double PressedOpacity
        {
            get => (double)GetValue(PressedOpacityProperty);
            set => SetValue(PressedOpacityProperty, value);
        }

        public Color PressedBackgroundColor
        {
            get => (Color)GetValue(PressedBackgroundColorProperty);
            set => SetValue(PressedBackgroundColorProperty, value);
        }

        public Easing PressedAnimationEasing
        {
            get => (Easing)GetValue(PressedAnimationEasingProperty);
            set => SetValue(PressedAnimationEasingProperty, value);
        }

        protected override void OnAttachedTo(View bindable)
        {
            base.OnAttachedTo(bindable);
            bindable.GestureRecognizers.Add(_Tap);
        }

        protected override void OnDetachingFrom(View bindable)
        {
            bindable.GestureRecognizers.Remove(_Tap);
            base.OnDetachingFrom(bindable);
        }

        private void Pulsar()
        {
            var command = Command;
            var parametro = CommandParameter;
            if (command != null && command.CanExecute(parametro))
            {
                command.Execute(parametro);
            }
        }
    }
}

namespace CommunityToolkit.Maui.Converters
{
    /// <summary>
    /// True when the value is not null.
    /// </summary>
    public class IsNotNullConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value != null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
