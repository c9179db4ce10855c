using RenleZa.Nucleo.Modelo.ot2;
using RenleZa.Presentacion.ModeloVista.ot2.Elemento.ListaSelector;
using RenleZa.Presentacion.Vista.Elemento;

namespace RenleZa.Presentacion.Vista.ot2.Elemento.ListaSelector;

public partial class ListaSelectorClasificacionFuncionalVista : BasePopup<ListaSelectorClasificacionFuncionalModeloVista>
{
    /// <summary>
    /// The arguments go straight to the view model, which loads the list and calls back with the
    /// chosen item.
    /// </summary>
    public ListaSelectorClasificacionFuncionalVista(Action<ClasificacionFuncional> clasificacionSeleccionada)
        : base(clasificacionSeleccionada)
    {
        InitializeComponent();
    }
}
