using RenleZa.Nucleo.Modelo;
using RenleZa.Presentacion.ModeloVista.ot2.Elemento.ListaSelector;
using RenleZa.Presentacion.Vista.Elemento;

namespace RenleZa.Presentacion.Vista.ot2.Elemento.ListaSelector;

public partial class ListaSelectorTipoHoraVista : BasePopup<ListaSelectorTipoHoraModeloVista>
{
    /// <summary>
    /// The arguments go straight to the view model, which loads the list and calls back with the
    /// chosen item.
    /// </summary>
    public ListaSelectorTipoHoraVista(Action<TipoHora> tipoHoraSeleccionada)
        : base(tipoHoraSeleccionada)
    {
        InitializeComponent();
    }
}
