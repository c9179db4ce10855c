/*
 * Wraps a ZXing camera view in a modal page that reads one QR code and passes its text to the
 * CodigoLeido callback. The constructor builds the camera view and page once. AbrirLectorAsync
 * checks camera permission, resets the per-session flag, turns detection back on and pushes the
 * page inside a NavigationScannerPage modal. On detection, the handler runs on the UI dispatcher,
 * accepts only the first hit of the session, stops detection, pops the modal and invokes the
 * callback. The toolbar close item and the hardware back button both go through ClosePage, and
 * failures surface as LectorCodigoException.
 */
using RenleZa.Nucleo.Elementos;
using RenleZa.Nucleo.Utilidades;
using RenleZa.Recursos;
using RenleZa.Recursos.Diccionario;
using Microsoft.Maui.Controls;
using ZXing.Net.Maui;
using ZXing.Net.Maui.Controls;

namespace RenleZa.Nucleo.Componentes {
    public class LectorCodigo {
        #region Propiedades

        /// <summary>
        /// Init copies PageTitle and CloseText into the page and toolbar item during construction,
        /// so only these initializer values reach them; the two colours, by contrast, are read on
        /// every AbrirLectorAsync call.
        /// </summary>
        public string PageTitle { get; set; } = Traductor.Traducir("lectorCodigo.titulo");
        public string CloseText { get; set; } = Traductor.Traducir("general.cerrar");
        public Color BarTextColor { get; set; } = Colors.White;
        public Color BarBackgroundColor { get; set; } = RecursosInfo.AzulClaroRenrotix;

        private BarcodeReaderOptions Options;
        private Microsoft.Maui.Controls.ContentPage ScanPage = new Microsoft.Maui.Controls.ContentPage();
        private ToolbarItem CloseItem;
        private CameraBarcodeReaderView cameraBarcodeReaderView;
        /// <summary>
        /// Set by the first detection and cleared on each open, so several BarcodesDetected events
        /// in one session invoke CodigoLeido only once.
        /// </summary>
        private bool CodigoProcesado;
        #endregion
        #region Callbacks

        /// <summary>
        /// Se ejecuta cuando se lee un código.
        /// </summary>
        public Func<string, Task> CodigoLeido = async readedCode => {
            Log.i("Código leido: " + readedCode);
        };

        /// <summary>
        /// Raised from the page's Disappearing event, so it also fires when the scanner closes
        /// itself after a read.
        /// </summary>
        public Action OnDisappearing = () => { };
        #endregion
        #region INIT
        public LectorCodigo() => Init();

        private void Init() {
            try {
                cameraBarcodeReaderView = new CameraBarcodeReaderView {
                    Options = new BarcodeReaderOptions {
                        Formats = BarcodeFormat.QrCode,
                        AutoRotate = true,
                        // Solo obtenemos un codigo, para saltarno concurrencia.
                        Multiple = false,
                        TryHarder = true
                    }
                };

                // En iOS, es necesario activar la deteccion, en Android no,
                // ya que el Dispatch de Maui no esta implementao con el cameraBarcodeReaderView.IsDetecting = true
                if (DeviceInfo.Platform == DevicePlatform.iOS) {
                    cameraBarcodeReaderView.IsDetecting = true;
                }

                ScanPage.Title = PageTitle;
                CloseItem = new ToolbarItem {
                    Text = CloseText
                };

                CloseItem.Clicked += async (sender, e) => await ClosePage();
                ScanPage.ToolbarItems.Add(CloseItem);

                // Content is only assigned on iOS and Android; on any other platform the page is
                // shown without the camera view.
                if (DeviceInfo.Platform == DevicePlatform.iOS) {
                    ScanPage.Content = cameraBarcodeReaderView;
                }
                // Si produce pequeños cortes cada varios segundos en android, se puede quitar.
                else if (DeviceInfo.Platform == DevicePlatform.Android) {
                    ScanPage.Content = new VerticalStackLayout {
                        VerticalOptions = LayoutOptions.Center,
                        Children = { cameraBarcodeReaderView }
                    };
                }

                // Events are wired once here, so reopening the reader reuses the same view and
                // page without adding duplicate handlers.
                cameraBarcodeReaderView.BarcodesDetected += BarcodesDetected;
                ScanPage.Disappearing += Disappearing;
            }
            catch (LectorCodigoException e) {
                // Rethrown as is so the general catch below does not wrap it a second time.
                throw e;
            }
            catch (System.Exception ex) {
                Log.e("Error en la inicialización.", ex);
                throw new LectorCodigoException(Traductor.Traducir("lectorCodigo.error.errorAbrirLector"), ex);
            }
        }

        #endregion

        private void BarcodesDetected(object sender, BarcodeDetectionEventArgs e) {

            // Marshals to the UI thread, where navigation has to run, so the flag check and set
            // happen one at a time there.
            Application.Current.Dispatcher.Dispatch(() => {
                if (CodigoProcesado) {
                    return;
                }
                CodigoProcesado = true;
                cameraBarcodeReaderView.IsDetecting = false;
                Application.Current.MainPage.Navigation.PopModalAsync();
                // An empty result set still ends the session, and the callback receives null.
                if (e.Results.Length <= 0) {
                    CodigoLeido.Invoke(null);
                    return;

                }
                // With Multiple disabled, only the first result's text is passed on.
                CodigoLeido.Invoke(e.Results.FirstOrDefault().Value);
            });
        }

        private async Task OnScanResult(BarcodeResult result) {
            await ClosePage();
            // Enviamos el codigo leido sin esperar.
            await CodigoLeido(result.Value).SafeFireAndForget(false);
        }

        public async Task ClosePage() {
            // Hiding the view first stops the camera preview from showing while the pop is
            // dispatched.
            this.cameraBarcodeReaderView.IsVisible = false;
            await ScanPage.Dispatcher.DispatchAsync(async () => {
                // Pops only when the top modal is the scanner's wrapper, so a second close from
                // the toolbar, the back button or after a detection has already popped leaves
                // other pages untouched.
                if (UtilidadesPresentacion.PaginaModalEstaEnTop(typeof(NavigationScannerPage))) {
                    await Application.Current.MainPage.Navigation.PopModalAsync();
                }
            });

        }
        private void Disappearing(object sender, EventArgs e) {
            OnDisappearing.Invoke();
        }

        #region Navigation
        /// <summary>
        /// Hosts ScanPage so its title and close item appear in a navigation bar coloured from the
        /// reader's properties.
        /// </summary>
        class NavigationScannerPage : NavigationPage {
            public Action BackButtonPressed = () => { };
            public NavigationScannerPage(Microsoft.Maui.Controls.Page root) : base(root) {

            }
            protected override bool OnBackButtonPressed() {
                BackButtonPressed();
                // Returning true consumes the back press, so the default navigation does nothing
                // and closing goes through BackButtonPressed.
                return true;
            }
        }
        #endregion
        public async Task AbrirLectorAsync() {
            try {
                // A refused permission throws the permission exception, which passes through the
                // first catch unchanged because it derives from LectorCodigoException.
                if (await UtilidadesPermisos.ComprobarYSolicitarPermisoCamara() == false) {
                    throw new LectorCodigoPermissionException(Traductor.Traducir("permisos.appNoTienePermisoCamara"));

                }
                // These three resets let the same instance be opened again after a previous read
                // set the flag, hid the view and stopped detection.
                CodigoProcesado = false;
                cameraBarcodeReaderView.IsVisible = true;
                cameraBarcodeReaderView.IsDetecting = true;
                await Application.Current.MainPage.Navigation.PushModalAsync(
                 new NavigationScannerPage(ScanPage) {
                     BarTextColor = BarTextColor,
                     BarBackgroundColor = BarBackgroundColor,
                     BackButtonPressed = async () => await ClosePage()
                 });
            }
            catch (LectorCodigoException e) {
                throw e;
            }
            catch (System.Exception ex) {
                Log.e("Error al abrir el Lector.", ex);
                throw new LectorCodigoException(Traductor.Traducir("lectorCodigo.error.errorAbrirLector"), ex);
            }

        }
    }
    #region Excepciones
    /// <summary>
    /// Todas las excepciones de la entidad, deben de heredar de esta clase.
    /// </summary>
    [Serializable()]
    public class LectorCodigoException : ElneTia {
        public LectorCodigoException() : base() {
        }

        public LectorCodigoException(string message) : base(message) {
        }

        public LectorCodigoException(string message, System.Exception inner) : base(message, inner) {
        }
    }

    /// <summary>
    /// La apliación no tiene los permisos necesarios.
    /// </summary>
    [Serializable()]
    public class LectorCodigoPermissionException : LectorCodigoException {
        public LectorCodigoPermissionException() : base() {
        }

        public LectorCodigoPermissionException(string message) : base(message) {
        }

        public LectorCodigoPermissionException(string message, System.Exception inner) : base(message, inner) {
        }
    }
    #endregion
}
