namespace RenleZa.Presentacion.Vista.ot2.Elemento;

/// <summary>
/// Row of the work-order lists. Its BindingContext is the order (InterfazOT); ParentBindingContext
/// is the list's view model, whose ModoSeleccion shows the selection box.
/// </summary>
public partial class CeltaOTVista : ViewCell
{
    public static BindableProperty ParentBindingContextProperty =
        BindableProperty.Create(nameof(ParentBindingContext), typeof(object), typeof(CeltaOTVista));

    public object ParentBindingContext
    {
        get => GetValue(ParentBindingContextProperty);
        set => SetValue(ParentBindingContextProperty, value);
    }

    public CeltaOTVista()
    {
        InitializeComponent();
    }
}
