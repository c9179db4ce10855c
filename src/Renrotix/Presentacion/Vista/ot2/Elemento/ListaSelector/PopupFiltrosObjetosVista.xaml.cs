using RenleZa.Nucleo.Elementos;
using RenleZa.Presentacion.ModeloVista.ot2.Elemento.ListaSelector;
using RenleZa.Presentacion.Vista.Elemento;

namespace RenleZa.Presentacion.Vista.ot2.Elemento.ListaSelector;

public partial class PopupFiltrosObjetosVista : BasePopup<PopupFiltrosObjetosModeloVista>
{
    /// <summary>
    /// The view model reads and writes the object list's filters and search text through the two
    /// Interfaz, and marks the filter icon through the action.
    /// </summary>
    public PopupFiltrosObjetosVista(Interfaz<Dictionary<string, object>> filtros, Interfaz<string> textoBusqueda, Action<bool> marcarEmbudoAlerta)
        : base(filtros, textoBusqueda, marcarEmbudoAlerta)
    {
        InitializeComponent();
    }
}
