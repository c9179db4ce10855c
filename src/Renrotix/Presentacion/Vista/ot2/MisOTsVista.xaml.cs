using RenleZa.Presentacion.ModeloVista.ot2;

namespace RenleZa.Presentacion.Vista.ot2;

/// <summary>
/// The orders held on the device, grouped by the chosen classification. Tapping an order opens its
/// screen; in selection mode the bar at the bottom releases the selected ones.
/// </summary>
public partial class MisOTsVista : BaseContentPage<MisOTsModeloVista>
{
    public MisOTsVista()
    {
        InitializeComponent();
    }
}
