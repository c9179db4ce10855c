/*
 * Builds the work-order page's action area in code: five buttons and a loading indicator stacked
 * vertically. Each control is bound by property name to the binding context the layout inherits,
 * so the view model alone decides which actions show and what they run.
 */
using Microsoft.Maui.Controls;
using RenleZa.Presentacion.ModeloVista.ot2;

namespace RenleZa.Presentacion.Vista.ot2;

public partial class FichaOTVista : BaseContentPage<FichaOTModeloVista>
{
    /// <summary>
    /// Creates new controls on every call, so the caller should add the result to the page only
    /// once.
    /// </summary>
    private View CrearAccionesOT()
    {
        var botonAsignar = new Button();
        // nameof catches renamed properties at compile time, but the path is still resolved at
        // runtime against whatever binding context is inherited.
        botonAsignar.SetBinding(Button.CommandProperty, nameof(FichaOTModeloVista.CommandAsignarOT));
        botonAsignar.SetBinding(VisualElement.IsVisibleProperty, nameof(FichaOTModeloVista.MostrarBotonAsignar));

        var botonIniciar = new Button();
        botonIniciar.SetBinding(Button.CommandProperty, nameof(FichaOTModeloVista.CommandIniciarOT));
        botonIniciar.SetBinding(VisualElement.IsVisibleProperty, nameof(FichaOTModeloVista.MostrarBotonIniciar));

        var botonParar = new Button();
        botonParar.SetBinding(Button.CommandProperty, nameof(FichaOTModeloVista.CommandPararOT));
        botonParar.SetBinding(VisualElement.IsVisibleProperty, nameof(FichaOTModeloVista.MostrarBotonParar));

        var botonFinalizar = new Button();
        botonFinalizar.SetBinding(Button.CommandProperty, nameof(FichaOTModeloVista.CommandFinalizarOT));
        botonFinalizar.SetBinding(VisualElement.IsVisibleProperty, nameof(FichaOTModeloVista.MostrarBotonFinalizar));

        var botonCerrar = new Button();
        botonCerrar.SetBinding(Button.CommandProperty, nameof(FichaOTModeloVista.CommandCerrarOT));
        botonCerrar.SetBinding(VisualElement.IsVisibleProperty, nameof(FichaOTModeloVista.MostrarBotonCerrar));

        var indicadorCargando = new ActivityIndicator();
        // Only IsRunning is bound, so the indicator keeps its slot in the stack even when idle.
        indicadorCargando.SetBinding(ActivityIndicator.IsRunningProperty, nameof(FichaOTModeloVista.MostrarCargando));

        // Child order sets the on-screen order. Buttons with IsVisible false take no space, so the
        // visible ones close up.
        return new VerticalStackLayout
        {
            Children =
            {
                botonAsignar,
                botonIniciar,
                botonParar,
                botonFinalizar,
                botonCerrar,
                indicadorCargando
            }
        };
    }
}
