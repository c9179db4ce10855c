using RenleZa.Presentacion.Interfaz.ot2;
using RenleZa.Presentacion.ModeloVista.ot2.Elemento.ListaSelector;
using RenleZa.Presentacion.Vista.Elemento;

namespace RenleZa.Presentacion.Vista.ot2.Elemento.ListaSelector;

public partial class ListaSelectorMaterialesVista : BasePopup<ListaSelectorMaterialesModeloVista>
{
    /// <summary>
    /// The selection callback and the filter values go straight to the view model; the currency,
    /// when given, is the one the prices are shown in.
    /// </summary>
    public ListaSelectorMaterialesVista(Action<InterfazMaterial> materialSeleccionado, List<long?> idsMaterialesOt, long? idOt, string codigoDivisa)
        : base(materialSeleccionado, idsMaterialesOt, idOt, codigoDivisa)
    {
        InitializeComponent();
    }

    public ListaSelectorMaterialesVista(Action<InterfazMaterial> materialSeleccionado, List<long?> idsMaterialesOt, long? idOt)
        : base(materialSeleccionado, idsMaterialesOt, idOt)
    {
        InitializeComponent();
    }
}
