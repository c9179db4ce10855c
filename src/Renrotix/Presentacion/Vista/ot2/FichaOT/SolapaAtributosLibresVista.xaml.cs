/*
 * Exposes a two-way bindable Operacion and, on each change to it, scrolls the view's ScrollView
 * named "ScrollView" back to the top.
 */
using RenleZa.Nucleo.Utilidades;

namespace RenleZa.Presentacion.Vista.ot2.FichaOT;

public partial class SolapaAtributosLibresVista : ContentView
{
    public static BindableProperty OperacionProperty =
        BindableProperty.Create(nameof(Operacion), typeof(OperacionFicha), typeof(SolapaGeneralVista), default(OperacionFicha), BindingMode.TwoWay, null, null, OnOperacionPropertyChanged);

    public OperacionFicha Operacion
    {
        get { return (OperacionFicha)GetValue(OperacionProperty); }
        set { SetValue(OperacionProperty, value); }
    }

    public SolapaAtributosLibresVista()
	{
		InitializeComponent();
	}

    /// <summary>
    /// Static change callback: the cast recovers the view instance whose Operacion changed before
    /// scrolling it.
    /// </summary>
    private static void OnOperacionPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var self = bindable as SolapaAtributosLibresVista;
        if (self is not null)
            self.ScrollUp();
    }

    private void ScrollUp()
	{
		var scrollView = FindByName("ScrollView") as ScrollView;
		// Keeps the current horizontal offset and resets only the vertical position to 0, without
		// animation.
		scrollView.ScrollToAsync(scrollView.ScrollX, 0, false);
    }
}
