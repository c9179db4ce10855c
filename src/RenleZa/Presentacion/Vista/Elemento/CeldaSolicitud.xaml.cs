/*
 * Gives this cell a bindable property that holds any object, and builds the cell's XAML layout
 * when it is constructed.
 */
namespace RenleZa.Presentacion.Vista.Elemento;

public partial class CeldaSolicitud
{
	public static BindableProperty ParentBindingContextProperty =
		BindableProperty.Create(nameof(ParentBindingContext), typeof(object), typeof(CeldaSolicitud));

	public object ParentBindingContext
	{
		// The value lives in the bindable property store, so bindings and code share it; it stays
		// null until something sets it.
		get => GetValue(ParentBindingContextProperty);
		set => SetValue(ParentBindingContextProperty, value);
	}

	public CeldaSolicitud()
	{
		InitializeComponent();
	}
}
