/*
 * A list cell for notifications with a bindable ParentBindingContext, so XAML can pass the cell an
 * object beyond the item that is its own BindingContext.
 */
using CommunityToolkit.Maui.Views;
using CommunityToolkit.Maui.Views;

namespace RenleZa.Presentacion.Vista.Elemento;

public partial class CeldaNotificacion : ViewCell
{
    public static readonly BindableProperty ParentBindingContextProperty =
      BindableProperty.Create(nameof(ParentBindingContext), typeof(object), typeof(CeldaNotificacion));

    public object ParentBindingContext
    {
        get => GetValue(ParentBindingContextProperty);
        set => SetValue(ParentBindingContextProperty, value);
    }
    public CeldaNotificacion()
    {
        InitializeComponent();
    }
}
