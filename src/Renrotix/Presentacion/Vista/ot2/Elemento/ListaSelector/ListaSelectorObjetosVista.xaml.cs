using RenleZa.Nucleo.Modelo;
using RenleZa.Presentacion.ModeloVista.ot2.Elemento.ListaSelector;

namespace RenleZa.Presentacion.Vista.ot2.Elemento.ListaSelector;

public partial class ListaSelectorObjetosVista : BaseContentPage<ListaSelectorObjetosModeloVista>
{
    /// <summary>
    /// A page, pushed on the navigation stack and popped by the view model once an object is
    /// chosen or the selector is closed. The arguments go straight to the view model.
    /// </summary>
    public ListaSelectorObjetosVista(Func<Objeto, Task<bool>> objetoSeleccionado, bool local, List<long?> idsObjetosEnOT, Espacio espacioOT, Familia familiaOT)
        : base(objetoSeleccionado, local, idsObjetosEnOT, espacioOT, familiaOT)
    {
        InitializeComponent();
    }
}
