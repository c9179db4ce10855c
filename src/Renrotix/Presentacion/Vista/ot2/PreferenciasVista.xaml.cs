/*
 * MAUI page that creates its own preferences view model, binds to it, and re-lays out the filters
 * expander whenever that view model raises its resize event.
 */
using RenleZa.Presentacion.ModeloVista.ot2;
using Microsoft.Maui.Controls.Xaml;

namespace RenleZa.Presentacion.Vista.ot2;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class PreferenciasVista : BaseContentPage<PreferenciasModeloVista>
{
    private readonly PreferenciasModeloVista preferenciasModeloVista;

    public PreferenciasVista()
    {
        InitializeComponent();

        preferenciasModeloVista = new PreferenciasModeloVista();

        // Subscribing here ties the view model's event to this page's expander.
        preferenciasModeloVista.ForceUpdateSizeEventExpanderFiltros += OnForceUpdateSizeEventExpanderFiltros;
        BindingContext = preferenciasModeloVista;
    }

    void OnForceUpdateSizeEventExpanderFiltros(object sender, System.EventArgs e)
    {
        // Forces the expander to be measured and arranged again.
        ExpanderFiltros.ForceLayout();
    }
}
