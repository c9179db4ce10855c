using RenleZa.Nucleo.Elementos;
using RenleZa.Nucleo.Modelo.ot2;
using RenleZa.Presentacion.ModeloVista.ot2;
using RenleZa.Presentacion.Vista.Elemento;

namespace RenleZa.Presentacion.Vista.ot2;

public partial class PopupOrdenVista : BasePopup<PopupOrdenModeloVista>
{
    /// <summary>
    /// The view model reads the current ordering through the Interfaz and writes the new one back
    /// when it is applied; buscadorOTs tells the server list from the list of my orders.
    /// </summary>
    public PopupOrdenVista(bool buscadorOTs, Interfaz<List<OrdenListaOT>> ordenacion) : base(buscadorOTs, ordenacion)
    {
        InitializeComponent();
    }
}
