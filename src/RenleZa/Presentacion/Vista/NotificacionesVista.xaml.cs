/*
 * Code-behind page whose compiled XAML layout is typed to NotificacionesModeloVista through
 * BaseContentPage.
 */
namespace RenleZa.Presentacion.Vista;

using ModeloVista;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class NotificacionesVista : BaseContentPage<NotificacionesModeloVista>
{
    public NotificacionesVista()
    {
        // Builds the XAML-declared elements; named controls are unset until this runs.
        InitializeComponent();
    }
}
