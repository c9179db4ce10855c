/*
 * Popup view typed to the space-detail view model, built from one Espacio handed to the base
 * popup.
 */
namespace RenleZa.Presentacion.Vista.ot2.FichaOT;

public partial class PopupFichaEspacioVista : Vista.Elemento.BasePopup<ModeloVista.ot2.FichaOT.PopupFichaEspacioModeloVista>
{
    public PopupFichaEspacioVista(Nucleo.Modelo.Espacio espacio) : base(espacio)
    {
        // Builds the controls declared in the paired XAML markup.
        InitializeComponent();
    }
}
