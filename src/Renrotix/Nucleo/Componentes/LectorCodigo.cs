/*
 * Wraps a ZXing camera view in a modal page that reads one QR code and hands its text to a
 * callback. The constructor builds the page, the toolbar close button and the event wiring once,
 * and the same page is reused on every call to AbrirLectorAsync. Opening checks camera permission,
 * turns detection on and pushes the page inside a navigation wrapper. The first detection turns
 * detection off, pops the modal and passes the value to CodigoLeido. Failures come out as
 * LectorCodigoException, logged and wrapped unless they already are one.
 */
using Renrotix.Nucleo.Elementos;
using Renrotix.Nucleo.Utilidades;
using Renrotix.Recursos;
using Renrotix.Recursos.Diccionario;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using SkiaSharp;
using System;
using System.Threading.Tasks;
using ZXing.Net.Maui;
using ZXing.Net.Maui.Controls;

namespace Renrotix.Nucleo.Componentes;

public class LectorCodigo
{
    #region Propiedades
    /// <summary>
    /// Read only once, while the constructor builds the page, so assigning it after construction
    /// does not change the shown title.
    /// </summary>
    public string PageTitle { get; set; } = Traductor.Traducir("lectorCodigo.titulo");
    /// <summary>
    /// Used for the toolbar button when the constructor runs; later assignments have no effect on
    /// the existing button.
    /// </summary>
    public string CloseText { get; set; } = Traductor.Traducir("general.cerrar");
    /// <summary>
    /// Copied onto the navigation wrapper on each open, so a change applies from the next
    /// AbrirLectorAsync call.
    /// </summary>
    public Microsoft.Maui.Graphics.Color BarTextColor { get; set; } = Colors.White;
    public Microsoft.Maui.Graphics.Color BarBackgroundColor { get; set; } = RecursosInfo.AzulClaroRenrotix;
    /// <summary>
    /// Gets the first detected value, or null when a detection event carries an empty result list;
    /// the default only logs it.
    /// </summary>
    public Func<string, Task> CodigoLeido = async (readedCode) => Log.i("Código leido: " + readedCode);
    /// <summary>
    /// Runs whenever the scan page disappears, whichever way it was closed.
    /// </summary>
    public Action OnDisappearing = () => { };
    #endregion

    #region Controles
    ToolbarItem CloseItem;
    ContentPage ScanPage = new ContentPage();
    CameraBarcodeReaderView cameraBarcodeReaderView;
    #endregion

    #region Constructores
    public LectorCodigo()
    {
        Init();
    }
    void Init()
    {
        try
        {
            // Restricted to single QR results, with rotation and harder decoding to favour finding
            // a code over speed.
            cameraBarcodeReaderView = new CameraBarcodeReaderView
            {
                Options = new BarcodeReaderOptions
                {
                    Formats = BarcodeFormat.QrCode,
                    AutoRotate = true,
                    Multiple = false,
                    TryHarder = true,
                }
            };
            // On iOS detection starts on from construction; on every platform AbrirLectorAsync
            // sets it on before showing the page.
            if(DeviceInfo.Platform == DevicePlatform.iOS) {
                cameraBarcodeReaderView.IsDetecting = true;
            }
            ScanPage.Title = PageTitle;
            CloseItem = new ToolbarItem() { Text = CloseText };
            CloseItem.Clicked += async (object? sender, EventArgs e) => { await ClosePage(); };
            ScanPage.ToolbarItems.Add(CloseItem);

            if (DeviceInfo.Platform == DevicePlatform.iOS)
            {
                ScanPage.Content = cameraBarcodeReaderView;
            }
            else if(DeviceInfo.Platform == DevicePlatform.Android)
            {
                // On Android the camera view is placed in a vertically centred stack instead of
                // filling the page.
                ScanPage.Content = new VerticalStackLayout() { VerticalOptions = LayoutOptions.Center, Children = { cameraBarcodeReaderView } };
            }

            cameraBarcodeReaderView.BarcodesDetected += BarcodesDetected;
            ScanPage.Disappearing += Disappearing;
        }
        catch (LectorCodigoException)
        {
            throw;
        }
        catch (Exception e)
        {
            Log.e("Error en la inicialización.", e);
            // Logs the cause and rethrows it wrapped with a translated message, so callers only
            // need to catch LectorCodigoException.
            throw new LectorCodigoException(Traductor.Traducir("lectorCodigo.error.errorAbrirLector"), e);
        }
    }
    #endregion

    #region Metodos

    private void BarcodesDetected(object? sender, BarcodeDetectionEventArgs e)
    {
        // Detection events are marshalled to the UI thread, so the IsDetecting check and reset
        // below run one at a time.
        Application.Current.Dispatcher.Dispatch(() => {
            // A late event that arrives after the first read finds detection off and is dropped,
            // so the callback fires once per opening.
            if (!cameraBarcodeReaderView.IsDetecting)
                return;
            cameraBarcodeReaderView.IsDetecting = false;
            Application.Current.MainPage.Navigation.PopModalAsync();

            if (e.Results.Length <= 0)
            {
                CodigoLeido.Invoke(null);
                return;
            }
            CodigoLeido.Invoke(e.Results.FirstOrDefault().Value);
        });
    }

    async Task OnScanResult(ZXing.Result result)
    {
        await ClosePage();
        await CodigoLeido.Invoke(result?.Text).SafeFireAndForget();
    }

    public async Task ClosePage()
    {
        // Hides the camera view before the pop is dispatched.
        cameraBarcodeReaderView.IsVisible = false;
        await ScanPage.Dispatcher.DispatchAsync(async () =>
        {
            // Pops only when the scanner wrapper is the top modal, so a second close call does not
            // remove some other modal page.
            if (UtilidadesPresentacion.PaginaModalEstaEnTop(typeof(NavigationScannerPage)))
                await Application.Current.MainPage.Navigation.PopModalAsync();
        });
    }

    void Disappearing(object? sender, EventArgs e)
    {
        OnDisappearing.Invoke();
    }

    public async Task AbrirLectorAsync()
    {
        try
        {
            // A refused permission throws before anything is shown; that exception passes the next
            // handler unchanged because it is rethrown as is.
            if (!await UtilidadesPermisos.ComprobarYSolicitarPermisoCamara())
            {
                throw new LectorCodigoPermissionException(Traductor.Traducir("permisos.appNoTienePermisoCamara"));
            }

            cameraBarcodeReaderView.IsVisible = true;
            cameraBarcodeReaderView.IsDetecting = true;
            // A new wrapper is created on each open, but it always hosts the same ScanPage
            // instance.
            await Application.Current.MainPage.Navigation.PushModalAsync(new NavigationScannerPage(ScanPage)
            { 
                BarTextColor = BarTextColor,
                BarBackgroundColor = BarBackgroundColor,
                BackButtonPressed = async () => { await ClosePage(); }
                
            });
        }
        catch (LectorCodigoException)
        {
            throw;
        }
        catch (Exception e)
        {
            Log.e("Error al abrir el Lector.", e);
            throw new LectorCodigoException(Traductor.Traducir("lectorCodigo.error.errorAbrirLector"), e);
        }
    }
    #endregion

    #region Clases
    private class NavigationScannerPage : NavigationPage
    {
        public NavigationScannerPage(Page root) : base(root) { }

        public Action BackButtonPressed = () => { };

        protected override bool OnBackButtonPressed()
        {
            BackButtonPressed.Invoke();
            // Returning true consumes the hardware back press, so the page closes through
            // ClosePage instead of default navigation.
            return true;
        }
    }
    #endregion
}

public class LectorCodigoException : ElneTia
{
    public LectorCodigoException()
    {

    }

    public LectorCodigoException(string message)
    : base(message)
    {

    }

    public LectorCodigoException(string message, Exception inner)
    : base(message, inner)
    {

    }
}
