/*
 * Popup code-behind that passes the caller's Espacio callback to its generic base popup, then
 * builds its layout.
 */
using CommunityToolkit.Maui.Views;
using RenleZa.Presentacion.ModeloVista.Elemento.ListaSelector;

namespace RenleZa.Presentacion.Vista.Elemento.ListaSelector;

public partial class ListaSelectorEspacioVista : BasePopup<ListaSelectorEspacioModeloVista>
{
    public ListaSelectorEspacioVista(Action<Nucleo.Modelo.Espacio> espacioSeleccionado) : base(espacioSeleccionado)
    {
        // Builds the controls declared in the matching XAML file.
        InitializeComponent();
    }
}
