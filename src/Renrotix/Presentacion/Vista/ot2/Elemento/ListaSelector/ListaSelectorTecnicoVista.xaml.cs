using RenleZa.Nucleo.Modelo.ot2;
using RenleZa.Presentacion.ModeloVista.ot2.Elemento.ListaSelector;
using RenleZa.Presentacion.Vista.Elemento;

namespace RenleZa.Presentacion.Vista.ot2.Elemento.ListaSelector;

public partial class ListaSelectorTecnicoVista : BasePopup<ListaSelectorTecnicoModeloVista>
{
    /// <summary>
    /// The arguments go straight to the view model, which loads the list and calls back with the
    /// chosen item.
    /// </summary>
    public ListaSelectorTecnicoVista(Action<Operario> tecnicoSeleccionado, long? idTecnicoFicha, long? idGrupoTecnicos, long? idOT)
        : base(tecnicoSeleccionado, idTecnicoFicha, idGrupoTecnicos, idOT)
    {
        InitializeComponent();
    }
}
