/*
 * Chooses the first screen by whether a session token is stored: the base page if one is,
 * otherwise the login page, each wrapped in a navigation page with the same bar colors. Every pop
 * from that navigation page passes the removed pages to a cleanup helper without awaiting it. The
 * lifecycle overrides reload the language, initialize and save state, and revalidate the session
 * on resume. The two static fields decide whether the toolbar method rebuilds the root page or
 * only refreshes toolbar items.
 */
using RenleZa.Negocio.Servicio;
using RenleZa.Nucleo;
using RenleZa.Nucleo.Componentes;
using RenleZa.Nucleo.Elementos;
using RenleZa.Nucleo.Utilidades;
using RenleZa.Persistencia;
using RenleZa.Persistencia.BaseDatos;
using RenleZa.Presentacion.Controles;
using RenleZa.Presentacion.Vista;
using RenleZa.Recursos.Diccionario;
using Microsoft.Maui.Controls.PlatformConfiguration;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Graphics;

namespace RenleZa;

public partial class App : Microsoft.Maui.Controls.Application
{
    /// <summary>
    /// Once true, the toolbar method only refreshes the toolbar and no longer replaces the root
    /// page.
    /// </summary>
    private static bool menuRegenerado;
    /// <summary>
    /// Counts the rebuilds that produced the base page; the constructor does not increment it.
    /// </summary>
    private static int pantallaGenerada;

    public App()
    {
        InitializeComponent();

        Current.UserAppTheme = AppTheme.Light;


        GestorIdioma.CargarIdiomaApp();



        NavigationPage navigationPage;

        try
        {
            // A blank or whitespace token counts as no session and leads to login.
            if (!string.IsNullOrWhiteSpace(Ajustes.TokenSesion))
            {
                navigationPage = new NavigationPage(new PaginaBaseVista())
                {
                    BarTextColor = Color.FromHex("#8d2888"),
                    BarBackgroundColor = Color.FromHex("#f1f1f1"),
                };
            }
            else
            {
                navigationPage = new NavigationPage(new LoginVista())
                {
                    BarTextColor = Color.FromHex("#8d2888"),
                    BarBackgroundColor = Color.FromHex("#f1f1f1"),
                };
            }
        }
        catch (Exception e)
        {
            // If building the page throws, session data is cleared and login is shown; the inner
            // try makes sure a failure while logging or showing the toast still reaches the
            // fallback.
            try
            {
                ServicioSesion.BorrarDatosSesion();
                Log.e("Error no controlado", e.InnerException ?? e);
                UtilidadesDialogos.Toast(Traductor.Traducir("general.errorInterno"));
            }
            catch (Exception ex) { Log.e(ex.Message); }

            navigationPage = new NavigationPage(new LoginVista())
            {
                BarTextColor = Color.FromHex("#8d2888"),
                BarBackgroundColor = Color.FromHex("#f1f1f1"),
            };
        }

        // Subscribed here and again on every rebuild, because each rebuild creates a new
        // navigation page.
        navigationPage.Popped += NavigationBasePage_Popped;
        navigationPage.PoppedToRoot += NavigationBasePage_PoppedToRoot;

        MainPage = navigationPage;

        var mainDisplayInfo = DeviceDisplay.MainDisplayInfo;
        Console.WriteLine($"Width: {mainDisplayInfo.Width}, Height: {mainDisplayInfo.Height}, Density: {mainDisplayInfo.Density}");
    }

    static void NavigationBasePage_Popped(object sender, NavigationEventArgs e)
    {
        UtilidadesPresentacion.PopAllPages(e.Page).SafeFireAndForget(false);
    }

    static void NavigationBasePage_PoppedToRoot(object sender, NavigationEventArgs e)
    {
        // Only the root-pop event args carry the list of removed pages; other args are ignored.
        if (e is PoppedToRootEventArgs poppedToRoot)
        {
            foreach (Page popedPage in poppedToRoot.PoppedPages)
            {
                UtilidadesPresentacion.PopAllPages(popedPage).SafeFireAndForget(false);
            }
        }
    }

    protected override void OnStart()
    {
        GestorIdioma.CargarIdiomaApp();
        Log.i("OnStart");
        base.OnStart();

        // Runs after the base start call, so settings, cache and database are set up in this
        // order.
        Ajustes.Inicializar();
        Cache.Inicializar();
        ControladorBaseDatos.Inicializar();
    }

    protected override void OnResume()
    {
        ServicioSesion sesion = new();
        GestorIdioma.CargarIdiomaApp();
        Log.i("OnResume");
        base.OnResume();
        Cache.Inicializar();

        if (!string.IsNullOrWhiteSpace(Ajustes.TokenSesion))
        {
            // Started without awaiting so resume is not blocked; it runs only when a token exists.
            sesion.ValidarInformacionServidor().SafeFireAndForget(false);
        }
    }

    protected override void OnSleep()
    {
        Log.i("OnSleep");
        base.OnSleep();
        Cache.GuardarCache();
    }

    public static void RegenerarToolbarItemsPaginaPrincipal()
    {
        if (menuRegenerado)
        {
            // The page tree is read and changed on the main thread.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                // Matches only when the main page is a base page whose flyout detail currently
                // shows the main view; any other layout leaves the toolbar untouched.
                if (Current.MainPage is NavigationPage currentMainPage
                && currentMainPage.CurrentPage is FlyoutPage flyoutPage
                && flyoutPage.Detail is NavigationPage navigationPage
                && navigationPage.CurrentPage is PaginaPrincipalVista mainPage)
                {
                    mainPage.ToolbarItems.Clear();
                    mainPage.AnadirToolbarItemSincronizarOTs(false);
                    mainPage.AnadirToolbarItemNotificaciones();
                    mainPage.AnadirToolbarMenu();
                }
            });
        }
        else
        {
            // Example with a token: first call, counter 0, rebuild, counter 1; second call sets
            // the flag and rebuilds again, counter 2; later calls only refresh. Without a token
            // the counter stays 0, so every call rebuilds.
            if (pantallaGenerada >= 1) { menuRegenerado = true; };
            NavigationPage navigationPage;

            if (!string.IsNullOrWhiteSpace(Ajustes.TokenSesion))
            {
                navigationPage = new NavigationPage(new PaginaBaseVista())
                {
                    BarTextColor = Color.FromHex("#8d2888"),
                    BarBackgroundColor = Color.FromHex("#f1f1f1"),
                };
                pantallaGenerada++;
            }
            else
            {
                navigationPage = new NavigationPage(new LoginVista())
                {
                    BarTextColor = Color.FromHex("#8d2888"),
                    BarBackgroundColor = Color.FromHex("#f1f1f1"),
                };
            }

            navigationPage.Popped += NavigationBasePage_Popped;
            navigationPage.PoppedToRoot += NavigationBasePage_PoppedToRoot;

            Current.MainPage = navigationPage;
        }
    }
}
