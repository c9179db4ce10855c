/*
 * Page code-behind that builds its XAML, then sets the store-link label's text from a
 * platform-specific translation key.
 */
using RenleZa.Presentacion.ModeloVista;
using RenleZa.Recursos.Diccionario;

namespace RenleZa.Presentacion.Vista;

public partial class AcercaDeVista : BaseContentPage<AcercaDeModeloVista>
{
    public AcercaDeVista()
    {
        InitializeComponent();

        // Must follow InitializeComponent, which creates the TextoEnlaceTiendaApp label.
        CargarTextoEnlaceTiendaApp();
    }

    private void CargarTextoEnlaceTiendaApp()
    {
        // On platforms other than iOS and Android, neither branch runs and the label keeps its
        // XAML text.
        if (DeviceInfo.Current.Platform == DevicePlatform.iOS)
        {
            TextoEnlaceTiendaApp.Text = Traductor.Traducir("acercaDe.textoEnlaceAppStore");
        }

        if (DeviceInfo.Current.Platform == DevicePlatform.Android)
        {
            TextoEnlaceTiendaApp.Text = Traductor.Traducir("acercaDe.textoEnlaceGooglePlayStore");
        }
    }
}
