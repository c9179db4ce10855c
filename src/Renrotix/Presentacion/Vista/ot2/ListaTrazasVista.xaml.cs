using System.Collections.ObjectModel;
using RenleZa.Nucleo.Modelo.ot2;
using RenleZa.Presentacion.ModeloVista.ot2.FichaOT;

namespace RenleZa.Presentacion.Vista.ot2;

/// <summary>
/// History of an order's traces; tapping one opens its detail popup.
/// </summary>
public partial class ListaTrazasVista : BaseContentPage<ListaTrazasModeloVista>
{
    public ListaTrazasVista(ObservableCollection<OTTraza> listaOTTrazas) : base(listaOTTrazas)
    {
        InitializeComponent();
    }
}
