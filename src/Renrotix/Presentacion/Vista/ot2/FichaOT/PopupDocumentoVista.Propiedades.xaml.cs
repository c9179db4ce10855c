/*
 * Adds a bindable boolean property to the popup, bound two-way by default, with a handler run
 * whenever the value is about to change.
 */
using RenleZa.Presentacion.ModeloVista.ot2.FichaOT;
using RenleZa.Presentacion.Vista.Elemento;
namespace RenleZa.Presentacion.Vista.ot2.FichaOT;

using Microsoft.Maui.Controls.Xaml;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class PopupDocumentoVista : BasePopup<PopupDocumentoModeloVista>
{
    /// <summary>
    /// The handler is registered as propertyChanging, so it runs before the new value is stored.
    /// </summary>
    public static BindableProperty DescripcionObligatoriaProperty =
    BindableProperty.Create(
        nameof(DescripcionObligatoria),
        typeof(bool),
        typeof(PopupDocumentoVista),
         defaultBindingMode: BindingMode.TwoWay,
        propertyChanging: OnDescripcionObligatoriaPropertyChanged);
}
