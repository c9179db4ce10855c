using RenleZa.Nucleo.Modelo;
using RenleZa.Presentacion.ModeloVista.ot2.Elemento.ListaSelector;
using RenleZa.Presentacion.Vista.Elemento;

namespace RenleZa.Presentacion.Vista.ot2.Elemento.ListaSelector;

public partial class ListaSelectorObjetosVista : BasePopup<ListaSelectorObjetosModeloVista>
{
    /// <summary>
    /// The arguments go straight to the view model, which loads the list and calls back with the
    /// chosen item.
    /// </summary>
    public ListaSelectorObjetosVista(Func<Objeto, Task<bool>> objetoSeleccionado, bool local, List<long?> idsObjetosEnOT, Espacio espacioOT, Familia familiaOT)
        : base(objetoSeleccionado, local, idsObjetosEnOT, espacioOT, familiaOT)
    {
        InitializeComponent();
    }
}
