/*
 * Side-menu page bound to MenuLateralModeloVista; the constructor hands the FlyoutPage to the
 * base, builds the XAML, then loads data.
 */
using RenleZa.Presentacion.ModeloVista.Elemento;
using RenleZa.Presentacion.Vista;

namespace RenleZa.Presentacion.Vista.Elemento;

public partial class MenuLateralVista : BaseContentPage<MenuLateralModeloVista>
{
    public MenuLateralVista(FlyoutPage flyoutPage) : base(flyoutPage)
    {
        InitializeComponent();

        // Runs after InitializeComponent so the XAML controls already exist.
        CargarDatos();
    }

    private void CargarDatos()
    {
    }
}
