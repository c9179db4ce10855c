/*
 * Popup for picking a document type: the constructor passes the selection callback and the server
 * flag (false by default) to the generic base popup.
 */
using CommunityToolkit.Maui.Views;
using RenleZa.Presentacion.ModeloVista.Elemento.ListaSelector;

namespace RenleZa.Presentacion.Vista.Elemento.ListaSelector;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class ListaSelectorTipoDocumentoVista : BasePopup<ListaSelectorTipoDocumentoModeloVista>
{
    public ListaSelectorTipoDocumentoVista(Action<Nucleo.Modelo.TipoDocumento> tipoDocumentoSeleccionado, bool servidor = false) : base(tipoDocumentoSeleccionado, servidor)
    {
        // Builds the controls declared in the XAML markup after the base constructor has run.
        InitializeComponent();
    }
}
