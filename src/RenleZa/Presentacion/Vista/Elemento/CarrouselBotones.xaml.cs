using System;
using System.Threading.Tasks;
using Microsoft.Maui.Controls;
#if ANDROID
using AndroidX.RecyclerView.Widget;
using Android.Views;
using Object = Java.Lang.Object;
#endif

namespace RenleZa.Presentacion.Vista.Elemento;

public partial class CarrouselBotones : CarouselView
{
    public Action<object> BotonSeleccionado = (objeto) => { };
    /// <summary>
    /// Defaults to false, so swiping starts switched off.
    /// </summary>
    public static readonly BindableProperty IsScrollEnabledProperty = BindableProperty.Create(nameof(IsScrollEnabled), typeof(bool), typeof(CarrouselBotones), false, BindingMode.OneWay, propertyChanged: OnIsScrollEnabledChanged);

#if ANDROID
    private class NoScrollTouchListener : Object, Android.Views.View.IOnTouchListener
    {
        public bool OnTouch(Android.Views.View? v, MotionEvent? e)
        {
            // Returning true only for Move consumes drags so the RecyclerView never scrolls, while
            // Down and Up still reach the item views and taps keep working.
            return e!.Action == MotionEventActions.Move;
        }
    }
#endif

    public CarrouselBotones()
    {
        InitializeComponent();
    }

    public void Boton_Tapped(object sender, EventArgs e)
    {
        // Runs off the calling thread so the dim animation is awaited before BotonSeleccionado is
        // called, one after the other.
        Task.Run(async () =>
        {
            await Nucleo.Utilidades.UtilidadesPresentacion.ChangeOpacyToAnimation((Microsoft.Maui.Controls.View)sender, e, 0.6, 100u);

            object objeto = ((TappedEventArgs)e).Parameter!;
            BotonSeleccionado(objeto);
        });
    }

    public bool IsScrollEnabled
    {
        get => (bool)GetValue(IsScrollEnabledProperty);
        set => SetValue(IsScrollEnabledProperty, value);
    }

    private static void OnIsScrollEnabledChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is CarrouselBotones carrousel && carrousel.Handler != null)
        {
            carrousel.UpdateScrollEnabled();
        }
    }

    /// <summary>
    /// The native view exists only once a handler is attached, so a value set earlier is applied
    /// here.
    /// </summary>
    protected override void OnHandlerChanged()
    {
        base.OnHandlerChanged();
        UpdateScrollEnabled();
    }

    private void UpdateScrollEnabled()
    {
        if (Handler == null)
        {
            return;
        }

#if ANDROID
        if (Handler.PlatformView is RecyclerView recyclerView)
        {
            // A null listener restores normal swiping; a new listener is made on each change.
            recyclerView.SetOnTouchListener(IsScrollEnabled ? null : new NoScrollTouchListener());
        }
#endif
    }
}
