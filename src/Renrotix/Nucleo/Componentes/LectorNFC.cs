/*
 * Wraps the Plugin.NFC reader so a caller can open one scan, get the tag through TagLeido and have
 * listening stopped afterwards. AbrirLectorAsync checks that NFC is supported, available and
 * enabled. On Android it then pushes a modal popup whose Appearing and Disappearing events start
 * and stop listening; on iOS it starts listening directly. Starting subscribes to the shared
 * CrossNFC.Current events once, guarded by a flag, and stopping unsubscribes, with plugin calls
 * marshalled to the main thread. A received tag stops listening, shows a success message in the
 * popup on Android and is handed to TagLeido, with failures routed to OnError.
 */
using Renrotix.Nucleo.Elementos;
using Renrotix.Nucleo.Utilidades;
using Renrotix.Recursos.Diccionario;
using Microsoft.Maui.Graphics;
using Plugin.NFC;
using System.Text;
using static Plugin.NFC.CrossNFC;
using Color = Microsoft.Maui.Graphics.Color;

namespace Renrotix.Nucleo.Componentes;

public class LectorNFC
{
    #region declaraciones
    /// <summary>
    /// Popup shown on Android while a scan is open; null when no popup is open, so
    /// CerrarLectorAsync knows there is nothing to close.
    /// </summary>
    private NFCScannerPage Page;

    /// <summary>
    /// Replace this to handle a scan; OnScanResult awaits it, and any exception it throws reaches
    /// OnError rather than the plugin event.
    /// </summary>
    public Func<TagNFC, Task> TagLeido = async (tagNFC) => { Log.i("Código leido: " + tagNFC?.SerialNumber, context: "TagLeido"); };
    /// <summary>
    /// Receives exceptions from the fire-and-forget scan handling; the default swallows them.
    /// </summary>
    public Action<Exception> OnError = new Action<Exception>((exeption) => { });

    /// <summary>
    /// The subscription flag keeps SubscribeEvents and UnsubscribeEvents idempotent, so a handler
    /// is never attached twice and repeated stops are harmless.
    /// </summary>
    private bool _eventsAlreadySubscribed, _isDeviceiOS;
    /// <summary>
    /// _deviceIsListening makes AbrirLectorAsync a no-op while a scan is active; it is set locally
    /// when starting or stopping and also overwritten by the plugin's listening-status event.
    /// </summary>
    public bool _deviceIsListening, _nfcIsEnabled;

    #endregion declaraciones

    public LectorNFC()
    {
        // Configures the shared plugin, so every new instance rewrites the same global message
        // set.
        Init();
    }


    #region metodos privados

    private void Init()
    {
        // Computed once because subscribing and unsubscribing must agree on whether the iOS-only
        // event is touched.
        if (DeviceInfo.Platform == DevicePlatform.iOS)
            _isDeviceiOS = true;

        ConfigurarTagsMensaje();
    }

    private void ConfigurarTagsMensaje()
    {
        // Texts the plugin shows in its own dialogs; they are translated now, so a later language
        // change is only picked up by a new LectorNFC.
        CrossNFC.Current.SetConfiguration(new NfcConfiguration()
        {
            Messages = new UserDefinedMessages
            {
                NFCWritingNotSupported = $"{Traductor.Traducir("lectorNFC.escrituraNoSoportada")}",
                NFCDialogAlertMessage = $"{Traductor.Traducir("lectorNFC.mensajeAcercarDispositivo")}",
                NFCErrorRead = $"{Traductor.Traducir("lectorNFC.error.errorLectura")}",
                NFCErrorEmptyTag = $"{Traductor.Traducir("lectorNFC.error.errorTagVacio")}",
                NFCErrorReadOnlyTag = $"{Traductor.Traducir("lectorNFC.error.errorTagSoloEscritura")}",
                NFCErrorCapacityTag = $"{Traductor.Traducir("lectorNFC.error.errorCapacidadTag")}",
                NFCErrorMissingTag = $"{Traductor.Traducir("lectorNFC.error.errorTagNoEncontrado")}",
                NFCErrorMissingTagInfo = $"{Traductor.Traducir("lectorNFC.error.errorInformacionTag")}",
                NFCErrorNotSupportedTag = $"{Traductor.Traducir("lectorNFC.error.errorTagNoCompatible")}",
                NFCErrorNotCompliantTag = $"{Traductor.Traducir("lectorNFC.error.errorTagNoCompatibleNDEF")}",
                NFCErrorWrite = $"{Traductor.Traducir("lectorNFC.error.errorEscritura")}",
                NFCSuccessRead = $"{Traductor.Traducir("lectorNFC.lecturaCorrecta")}",
                NFCSuccessWrite = $"{Traductor.Traducir("lectorNFC.escrituraCorrecta")}",
                NFCSuccessClear = $"{Traductor.Traducir("lectorNFC.borradoCorrecto")}"
            }
        });
    }

    private void SubscribeEvents()
    {
        if (_eventsAlreadySubscribed)
            return;

        // Set before the dispatched block runs, so a second call made before the main thread
        // executes it still returns early.
        _eventsAlreadySubscribed = true;
        MainThread.BeginInvokeOnMainThread(() =>
        {
            CrossNFC.Current.OnMessageReceived += OnMessageReceived;
            CrossNFC.Current.OnNfcStatusChanged += OnNfcStatusChanged;
            CrossNFC.Current.OnTagListeningStatusChanged += OnTagListeningStatusChanged;
            // Only iOS raises the session-cancelled event, so the handler is attached only there.
            if (_isDeviceiOS)
                CrossNFC.Current.OniOSReadingSessionCancelled += OniOSReadingSessionCancelled;
        });
    }

    private void UnsubscribeEvents()
    {
        if (!_eventsAlreadySubscribed)
            return;

        // Cleared immediately for the same reason as in SubscribeEvents; the detach itself happens
        // later on the main thread.
        _eventsAlreadySubscribed = false;
        MainThread.BeginInvokeOnMainThread(() =>
        {
            CrossNFC.Current.OnMessageReceived -= OnMessageReceived;
            CrossNFC.Current.OnNfcStatusChanged -= OnNfcStatusChanged;
            CrossNFC.Current.OnTagListeningStatusChanged -= OnTagListeningStatusChanged;
            if (_isDeviceiOS)
                CrossNFC.Current.OniOSReadingSessionCancelled -= OniOSReadingSessionCancelled;
        });
    }

    private void OnMessageReceived(ITagInfo tagInfo)
    {
        // The plugin event handler is void, so the async scan handling is started without awaiting
        // and its errors go to OnError.
        OnScanResult(tagInfo).SafeFireAndForget(false, OnError);
    }

    private void OnTagListeningStatusChanged(bool isListening)
    {
        _deviceIsListening = isListening;
    }

    private void OnNfcStatusChanged(bool isEnabled)
    {
        _nfcIsEnabled = isEnabled;
    }

    private void OniOSReadingSessionCancelled(object? sender, EventArgs e)
    {
        // When the user dismisses the iOS sheet, listening stops and _deviceIsListening resets,
        // otherwise the next AbrirLectorAsync would return early.
        ApagarLector();
    }

    //Abre el Lector.
    public async Task AbrirLectorAsync()
    {
        if (_deviceIsListening)
            return;

        try
        {
            // Checked in order: support, then availability, then enablement; each failure throws
            // its own exception with a translated message that the first catch rethrows unchanged.
            if (!CrossNFC.IsSupported)
                throw new LectorNFCNotSupportedException(Traductor.Traducir("lectorNFC.error.lectorNoSoportado"));
            if (!CrossNFC.Current.IsAvailable)
                throw new LectorNFCNotAvaiableException(Traductor.Traducir("lectorNFC.error.lectorNoDisponible"));
            if (!CrossNFC.Current.IsEnabled)
                throw new LectorNFCNotEnabledException(Traductor.Traducir("lectorNFC.error.lectorNoHabilitado"));

            _nfcIsEnabled = true;

            // On Android listening is tied to the popup's lifetime: Appearing starts it and
            // Disappearing, raised by the pop after cancel, back or a read tag, stops it.
            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                Page = new NFCScannerPage();
                Page.Appearing += (object sender, EventArgs e) =>
                {
                    EncenderLector();
                };
                Page.Disappearing += (object sender, EventArgs e) =>
                {
                    ApagarLector();
                    // Only clears the field if it still points at this page, so a newer popup
                    // opened meanwhile is not lost.
                    if (ReferenceEquals(Page, sender))
                        Page = null;
                };
                // Awaits the push and opening animation, not the scan; the tag arrives later
                // through TagLeido.
                await Page.AbrirPopUp();
            }
            else if (DeviceInfo.Platform == DevicePlatform.iOS)
            {
                EncenderLector();
            }
        }
        catch (LectorNFCException)
        {
            // Reader exceptions pass through as thrown; anything else is logged and wrapped with a
            // translated message.
            throw;
        }
        catch (Exception e)
        {
            Log.e("Error al abrir el Lector.", e);
            throw new LectorCodigoException(Traductor.Traducir("lectorNFC.error.errorAbrirLector"), e);
        }
    }

    //Cierra el Lector.
    public async Task CerrarLectorAsync()
    {
        try
        {
            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                // A null Page means the popup already closed after a read or Disappearing;
                // otherwise closing pops it and its Disappearing handler stops listening.
                if (Page != null)
                {
                    await Page.CerrarPopUp();
                    Page = null;
                }
            }
            else if (DeviceInfo.Platform == DevicePlatform.iOS)
            {
                ApagarLector();
            }
        }
        catch (LectorNFCException)
        {
            throw;
        }
        catch (Exception e)
        {
            Log.e("Error al cerrar el Lector.", e);
            throw new LectorCodigoException(Traductor.Traducir("lectorNFC.error.errorAbrirLector"), e);
        }
    }

    private void EncenderLector()
    {
        // Set before the dispatched StartListening so a concurrent AbrirLectorAsync returns early.
        _deviceIsListening = true;
        SubscribeEvents();
        MainThread.BeginInvokeOnMainThread(() =>
        {
            CrossNFC.Current.StartListening();
        });
    }

    private void ApagarLector()
    {
        // Stop is dispatched, while the flag below resets at once; calling this twice is tolerated
        // because UnsubscribeEvents returns early the second time.
        MainThread.BeginInvokeOnMainThread(() =>
        {
            CrossNFC.Current.StopListening();
        });
        UnsubscribeEvents();
        _deviceIsListening = false;
    }

    private async Task OnScanResult(ITagInfo? tagInfo)
    {
        if (DeviceInfo.Platform == DevicePlatform.Android)
        {
            // Listening stops before TagLeido runs, so further tags do not raise more callbacks
            // during handling.
            ApagarLector();
            if (Page != null)
            {
                // Page is nulled now while the success message stays up for three seconds, so
                // CerrarLectorAsync will not try to close it again.
                Page.CerrarPopUpTagLeido().SafeFireAndForget();
                Page = null;
            }
        }
        else if (DeviceInfo.Platform == DevicePlatform.iOS)
        {
            ApagarLector();
        }

        // Without tag info the caller is not notified; the user only sees an alert.
        if (tagInfo == null)
        {
            Log.e("tagInfo null");
            UtilidadesDialogos.Alerta(Traductor.Traducir("lectorNFC.error.tagNoEncontrado"));
            return;
        }

        await TagLeido(new TagNFC(tagInfo));
    }

    private static string ObtenerMensaje(NFCNdefRecord record)
    {
        return record.Message ?? "";
    }

    private static string ObtenerMensajeRaw(NFCNdefRecord record) 
    { 
        // Decodes the raw payload bytes as UTF-8 text.
        return Encoding.UTF8.GetString(record.Payload) ?? "";
    }

    private static string ObtenerNumeroDeSerie(ITagInfo tagInfo)
    {
        // Renders the identifier bytes as hex with ':' between bytes, e.g. two bytes give "xx:yy".
        return NFCUtils.ByteArrayToHexString(tagInfo.Identifier, ":");
    }

    #endregion metodos privados

    #region PopUp
    /// <summary>
    /// Transparent modal page with a dimmed backdrop and a bottom card that slides up on open and
    /// down on close.
    /// </summary>
    private class NFCScannerPage : ContentPage
    {
        /// <summary>
        /// Animation durations in milliseconds.
        /// </summary>
        private readonly uint OpenAnimationLenght = 200;
        private readonly uint CloseAnimationLenght = 100;
        /// <summary>
        /// Set once closing starts so cancel or back presses cannot start a second pop.
        /// </summary>
        private bool _ClosingView;

        private readonly StackLayout BackgroundLayout;
        private readonly Frame ScanPopUp;
        private readonly Label Titulo;
        private readonly Label SubTitulo;
        private readonly Button BotonCancelar;
        public NFCScannerPage()
        {
            BackgroundColor = Microsoft.Maui.Graphics.Colors.Transparent;

            var mainGrid = new Grid()
            {
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.Fill,
            };

            // Starts invisible and fades to full opacity in AbrirPopUp, dimming the screen to
            // half-alpha black.
            BackgroundLayout = new StackLayout
            {
                BackgroundColor = Microsoft.Maui.Graphics.Colors.Black.MultiplyAlpha(0.5f),
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.Fill,
                Opacity = 0,
            };

            ScanPopUp = new Frame
            {
                CornerRadius = 20,
                BorderColor = Microsoft.Maui.Graphics.Colors.Transparent,
                VerticalOptions = LayoutOptions.End,
                HorizontalOptions = LayoutOptions.Fill,
                Margin = 5
            };

            // Four auto rows, but nothing goes in row 1; with RowSpacing 25 the empty row leaves a
            // 50-unit gap between title and subtitle.
            var grid = new Grid()
            {
                RowDefinitions =
                    {
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = GridLength.Auto }
                    },
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.Fill,
                BackgroundColor = Microsoft.Maui.Graphics.Colors.White,
                RowSpacing = 25
            };


            Titulo = new Label
            {
                FontSize = 24,
                HorizontalOptions = LayoutOptions.Fill,
                HorizontalTextAlignment = TextAlignment.Center,
                Text = Traductor.Traducir("lectorNFC.titulo"),
                TextColor = Microsoft.Maui.Graphics.Colors.Gray
            };

            SubTitulo = new Label
            {
                FontSize = 16,
                HorizontalOptions = LayoutOptions.Fill,
                HorizontalTextAlignment = TextAlignment.Center,
                Text = Traductor.Traducir("lectorNFC.mensajeAcercarDispositivo"),
                TextColor = Microsoft.Maui.Graphics.Colors.Black
            };

            BotonCancelar = new Button()
            {
                CornerRadius = 10,
                BackgroundColor = Microsoft.Maui.Graphics.Colors.LightGray,
                Text = Traductor.Traducir("general.cancelar"),
            };
            BotonCancelar.Clicked += BotonCancelar_Clicked;

            grid.Children.Add(Titulo);
            grid.SetColumn(Titulo, 0);
            grid.SetRow(Titulo, 0);

            grid.Children.Add(SubTitulo);
            grid.SetColumn(SubTitulo, 0);
            grid.SetRow(SubTitulo, 2);

            grid.Children.Add(BotonCancelar);
            grid.SetColumn(BotonCancelar, 0);
            grid.SetRow(BotonCancelar, 3);

            ScanPopUp.Content = grid;
            mainGrid.Children.Add(BackgroundLayout);
            mainGrid.Children.Add(ScanPopUp);


            Content = mainGrid;
            ScanPopUp.TranslationX = 0;
            // The card starts 300 units below its resting place; AbrirPopUp animates it back to 0.
            ScanPopUp.TranslationY = 300;
        }

        private void BotonCancelar_Clicked(object? sender, EventArgs e)
        {
            if (_ClosingView is false)
                CerrarPopUp().SafeFireAndForget();
        }

        protected override bool OnBackButtonPressed()
        {
            if (_ClosingView is false)
                CerrarPopUp().SafeFireAndForget();

            // Returning true consumes the back press so the page is never popped without the
            // closing animation.
            return true;
        }

        public async Task AbrirPopUp()
        {
            // Runs on the page's dispatcher because it can be called from plugin event paths off
            // the UI thread.
            await this.Dispatcher.DispatchAsync(async () =>
            {
                // Pushed without platform animation; the slide and fade below provide the
                // transition.
                await Application.Current.MainPage.Navigation.PushModalAsync(this, false);
                await Task.WhenAll(
                    this.ScanPopUp.TranslateTo(0, 0, OpenAnimationLenght, Easing.CubicOut),
                    this.BackgroundLayout.FadeTo(1, OpenAnimationLenght));
            });
        }

        public async Task CerrarPopUp()
        {
            _ClosingView = true;
            await this.Dispatcher.DispatchAsync(async () =>
            {
                await Task.WhenAll(
                    this.ScanPopUp.TranslateTo(0, 300, CloseAnimationLenght),
                    this.BackgroundLayout.FadeTo(0, CloseAnimationLenght));

                // Pops the top modal, which raises Disappearing and stops listening in the owning
                // LectorNFC.
                await Application.Current.MainPage.Navigation.PopModalAsync(false);
            });
        }

        internal async Task CerrarPopUpTagLeido()
        {
            _ClosingView = true;

            // Title and cancel button are hidden rather than removed, so the card keeps its size
            // while showing the success text for 3000 ms.
            this.Titulo.Opacity = 0;
            this.SubTitulo.Text = Traductor.Traducir("lectorNFC.lecturaCorrecta");
            this.BotonCancelar.Opacity = 0;

            await Task.Delay(3000).ContinueWith(_ => CerrarPopUp());
        }
    }

    #endregion PopUp
}

#region Excepciones

/// <summary>
/// Base for reader errors; catch blocks rethrow this type and any derived type as-is instead of
/// wrapping it.
/// </summary>
public class LectorNFCException : ElneTia
{
    public LectorNFCException() : base() { }
    public LectorNFCException(string message) : base(message) { }
    public LectorNFCException(string message, Exception inner) : base(message, inner) { }
}

#endregion Excepciones
