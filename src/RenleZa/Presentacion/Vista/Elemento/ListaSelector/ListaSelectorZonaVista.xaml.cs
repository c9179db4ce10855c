/*
 * Popup view that hands an Action<Zona> callback and a nullable parent id to its generic base,
 * then builds its XAML.
 */
using RenleZa.Nucleo.Modelo;
using RenleZa.Presentacion.ModeloVista.Elemento.ListaSelector;

namespace RenleZa.Presentacion.Vista.Elemento.ListaSelector;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class ListaSelectorZonaVista : BasePopup<ListaSelectorZonaModeloVista>
{
    public ListaSelectorZonaVista(Action<Zona> zonaSeleccionada, long? idEspacioPadre)
        : base(zonaSeleccionada, idEspacioPadre)
    {
        // Creates the controls declared in the paired XAML, which the XamlCompilation attribute
        // compiles at build time.
        InitializeComponent();
    }
}
