/*
 * Wraps the shared CrossNFC plugin instance so the app can read one NFC tag per opening.
 * AbrirLectorAsync checks that NFC is supported, available and enabled, throwing a specific
 * LectorNFCException otherwise. On Android it then shows a modal NFCScannerPage whose appearing
 * and disappearing start and stop listening, while on iOS it starts listening directly.
 * EncenderLector and ApagarLector pair plugin event subscription with StartListening and
 * StopListening. A received tag goes through OnScanResult, which stops the reader and closes the
 * popup before awaiting TagLeido.
 */
using RenleZa.Nucleo.Elementos;
using RenleZa.Nucleo.Utilidades;
using RenleZa.Recursos.Diccionario;
using Plugin.NFC;
using System.Runtime.CompilerServices;
using System.Text;

namespace RenleZa.Nucleo.Componentes;

public class LectorNFC
{
	/// <summary>
	/// Popup currently shown on Android; cleared when it closes, when a tag is read, or when it
	/// disappears while still current.
	/// </summary>
	private NFCScannerPage? Page = null;

	/// <summary>
	/// Flipped synchronously even though the handler changes are queued to the main thread, so
	/// repeated calls cannot queue a duplicate subscription.
	/// </summary>
	private bool _eventsAlreadySubscribed;
	private bool _isDeviceiOS;
	/// <summary>
	/// Set early by EncenderLector and later by the plugin's listening-status event; while true,
	/// AbrirLectorAsync does nothing.
	/// </summary>
	public bool _deviceIsListening;
	public bool _nfcIsEnabled;

	/// <summary>
	/// Default only logs the serial number; callers replace it, and OnScanResult awaits it after
	/// the reader is already stopped.
	/// </summary>
	public  Func<TagNFC, Task> TagLeido = async (TagNFC tagNFC) => { Log.i($"Código leido: {tagNFC?.SerialNumber}"); };
	/// <summary>
	/// Receives exceptions raised by the fire-and-forget scan handling.
	/// </summary>
	public Action<Exception> OnError = (Exception exeption) => { };

	public LectorNFC()
	{
		Init();
	}
	private void Init()
	{
		if (Device.RuntimePlatform == Device.iOS)
		{
			_isDeviceiOS = true;
		}

		ConfigurarTagsMensaje();
	}

	private void ConfigurarTagsMensaje()
	{
		// CrossNFC.Current is shared, so each new LectorNFC overwrites the plugin's localized
		// messages.
		CrossNFC.Current.SetConfiguration(new Plugin.NFC.NfcConfiguration()
		{
			Messages = new Plugin.NFC.UserDefinedMessages()
			{
				NFCWritingNotSupported = Traductor.Traducir("lectorNFC.escrituraNoSoportada"),
				NFCDialogAlertMessage = Traductor.Traducir("lectorNFC.mensajeAcercarDispositivo"),
				NFCErrorRead = Traductor.Traducir("lectorNFC.error.errorLectura"),
				NFCErrorEmptyTag = Traductor.Traducir("lectorNFC.error.errorTagVacio"),
				NFCErrorReadOnlyTag = Traductor.Traducir("lectorNFC.error.errorTagSoloEscritura"),
				NFCErrorCapacityTag = Traductor.Traducir("lectorNFC.error.errorCapacidadTag"),
				NFCErrorMissingTag = Traductor.Traducir("lectorNFC.error.errorTagNoEncontrado"),
				NFCErrorMissingTagInfo = Traductor.Traducir("lectorNFC.error.errorInformacionTag"),
				NFCErrorNotSupportedTag = Traductor.Traducir("lectorNFC.error.errorTagNoCompatible"),
				NFCErrorNotCompliantTag = Traductor.Traducir("lectorNFC.error.errorTagNoCompatibleNDEF"),
				NFCErrorWrite = Traductor.Traducir("lectorNFC.error.errorEscritura"),
				NFCSuccessRead = Traductor.Traducir("lectorNFC.lecturaCorrecta"),
				NFCSuccessWrite = Traductor.Traducir("lectorNFC.escrituraCorrecta"),
				NFCSuccessClear = Traductor.Traducir("lectorNFC.borradoCorrecto")
			}
		});
	}

	private void SubscribeEvents()
	{
		if (_eventsAlreadySubscribed) { return; }

		_eventsAlreadySubscribed = true;

		Device.BeginInvokeOnMainThread(() =>
		{
			CrossNFC.Current.OnMessageReceived += OnMessageReceived;
			CrossNFC.Current.OnNfcStatusChanged += OnNfcStatusChanged;
			CrossNFC.Current.OnTagListeningStatusChanged += OnTagListeningStatusChanged;

			if (_isDeviceiOS)
			{
				CrossNFC.Current.OniOSReadingSessionCancelled += OniOSReadingSessionCancelled;
			}
		});
	}

	private void UnsubscribeEvents()
	{
		if (!_eventsAlreadySubscribed) { return; }

		_eventsAlreadySubscribed = false;

		Device.BeginInvokeOnMainThread(() =>
		{
			CrossNFC.Current.OnMessageReceived -= OnMessageReceived;
			CrossNFC.Current.OnNfcStatusChanged -= OnNfcStatusChanged;
			CrossNFC.Current.OnTagListeningStatusChanged -= OnTagListeningStatusChanged;

			if (_isDeviceiOS)
			{
				CrossNFC.Current.OniOSReadingSessionCancelled -= OniOSReadingSessionCancelled;
			}
		});
	}
	/// <summary>
	/// Discarded so the plugin event returns at once; any exception from OnScanResult or TagLeido
	/// is passed to OnError.
	/// </summary>
	private void OnMessageReceived(Plugin.NFC.ITagInfo tagInfo) => _ = OnScanResult(tagInfo).SafeFireAndForget(false, OnError);

	private void OnTagListeningStatusChanged(bool isListening) => _deviceIsListening = isListening;

	private void OnNfcStatusChanged(bool isEnabled) => _nfcIsEnabled = isEnabled;
	/// <summary>
	/// When the iOS system sheet is cancelled, listening is stopped and the flag reset so a later
	/// AbrirLectorAsync can start again.
	/// </summary>
	private void OniOSReadingSessionCancelled(object? sender, EventArgs e)
	{
		ApagarLector();
	}

	public async Task AbrirLectorAsync()
	{
		// Prevents a second popup or session while one is already listening.
		if (_deviceIsListening) { return; }


		try
		{
			// Checked from broadest to narrowest (supported, available, enabled), each failure
			// throwing its own exception subtype.
			if (!CrossNFC.IsSupported)
			{
				throw new LectorNFCNotSupportedException(Traductor.Traducir("lectorNFC.error.lectorNoSoportado"));
			}

			if (!CrossNFC.Current.IsAvailable)
			{
				throw new LectorNFCNotAvaiableException(Traductor.Traducir("lectorNFC.error.lectorNoDisponible"));
			}

			if (!CrossNFC.Current.IsEnabled)
			{
				throw new LectorNFCNotEnabledException(Traductor.Traducir("lectorNFC.error.lectorNoHabilitado"));
			}
			_nfcIsEnabled = true;

			if (Device.RuntimePlatform == Device.Android)
			{
				// Listening is tied to the page's lifetime; Disappearing clears Page only if it
				// still refers to this page, so a newer popup is not dropped.
				Page = new NFCScannerPage();
				Page.Appearing += (object? sender, EventArgs e) => EncenderLector();
				Page.Disappearing += (object? sender, EventArgs e) => { ApagarLector(); if (ReferenceEquals(Page, sender)) { Page = null; } };

				// Completes once the popup is shown and animated, not when a tag is read.
				await Page.AbrirPopUp();
			}

			else if (Device.RuntimePlatform == Device.iOS)
			{
				EncenderLector();
			}
		}
		catch (LectorNFCException exc)
		{
			// Reader exceptions pass through unchanged; any other failure is logged and wrapped.
			throw exc;
		}
		catch (Exception exc)
		{
			Log.e("Error al abrir el Lector.", exc);
			throw new LectorCodigoException(Traductor.Traducir("lectorNFC.error.errorAbrirLector"), exc);
		}
	}

	public async Task CerrarLectorAsync()
	{
		try
		{

			// On Android closing the popup raises Disappearing, which stops listening; with no
			// popup open nothing is done.
			if (Device.RuntimePlatform == Device.Android && Page != null)
			{
				await Page.CerrarPopUp();
				Page = null;
			}
			else if (Device.RuntimePlatform == Device.iOS)
			{
				ApagarLector();
			}
		}
		catch (LectorNFCException exc)
		{
			throw exc;
		}
		catch (Exception exc)
		{
			Log.e("Error al cerrar el Lector.", exc);
			throw new LectorCodigoException(Traductor.Traducir("lectorNFC.error.errorAbrirLector"), exc);
		}
	}

	private void EncenderLector()
	{
		// Set before the queued StartListening runs, so an immediate second open is ignored.
		_deviceIsListening = true;

		SubscribeEvents();
		Device.BeginInvokeOnMainThread(() => { CrossNFC.Current.StartListening(); });
	}
	private void ApagarLector()
	{
		// StopListening is queued first and the unsubscribe after it, both on the main thread.
		Device.BeginInvokeOnMainThread(() => { CrossNFC.Current.StopListening(); });
		UnsubscribeEvents();

		_deviceIsListening = false;
	}

	private async Task OnScanResult(Plugin.NFC.ITagInfo tagInfo)
	{

		// The reader is stopped before TagLeido runs, so a second tag cannot arrive during the
		// callback; the Android popup shows success and closes on its own while Page is cleared at
		// once.
		if (Device.RuntimePlatform == Device.Android)
		{
			ApagarLector();
			if (Page != null)
			{
				_ = Page.CerrarPopUpTagLeido().SafeFireAndForget(false);
				Page = null;
			}
		}
		else if (Device.RuntimePlatform == Device.iOS)
		{
			ApagarLector();
		}

		// A null tag produces an alert and TagLeido is not called.
		if (tagInfo == null)
		{
			Log.e("tagInfo null");

			Utilidades.UtilidadesDialogos.Alerta(Traductor.Traducir("lectorNFC.error.tagNoEncontrado"), null);
		}
		else
		{
			await TagLeido.Invoke(new TagNFC(tagInfo));
		}
	}

	private static string ObtenerMensaje(Plugin.NFC.NFCNdefRecord record) =>
		record.Message ?? "";
	private static string ObtenerMensajeRaw(Plugin.NFC.NFCNdefRecord record) =>
		System.Text.Encoding.UTF8.GetString(record!.Payload) ?? "";

	/// <summary>
	/// The identifier bytes become two-digit hex pairs joined by colons, so a 4-byte identifier
	/// gives four pairs with three colons.
	/// </summary>
	private static string ObtenerNumeroDeSerie(Plugin.NFC.ITagInfo tagInfo) =>
		Plugin.NFC.NFCUtils.ByteArrayToHexString(tagInfo.Identifier, ":");
	/// <summary>
	/// Modal page with a dimmed backdrop and a bottom card that slides in from 300 units below.
	/// </summary>
	private class NFCScannerPage : ContentPage
	{
		/// <summary>
		/// Set by both close paths so Cancel or Back cannot start a second close.
		/// </summary>
		private bool _ClosingView = false;
		private readonly StackLayout BackgroundLayout;
		private readonly Frame ScanPopUp;
		private readonly Label Titulo;
		private readonly Label SubTitulo;
		private readonly Button BotonCancelar;

		private readonly uint OpenAnimationLenght = 200;
		private readonly uint CloseAnimationLenght = 100;

		public NFCScannerPage()
		{
			BackgroundColor = Colors.Transparent;
			var MainGrid = new Grid { VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand };
			BackgroundLayout = new StackLayout { BackgroundColor = Colors.Black.MultiplyAlpha(0.5f), VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand, Opacity = 0 };

			ScanPopUp = new Frame
			{
				CornerRadius = 20,
				BorderColor = Colors.Transparent,
				VerticalOptions = LayoutOptions.End,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Margin = 5
			};

			var PopUpGrid = new Grid
			{
				RowDefinitions = {
					new RowDefinition { Height = GridLength.Auto },
					new RowDefinition { Height = GridLength.Auto },
					new RowDefinition { Height = GridLength.Auto },
					new RowDefinition { Height = GridLength.Auto }
				},
				VerticalOptions = LayoutOptions.Fill,
				HorizontalOptions = LayoutOptions.Fill,
				BackgroundColor = Colors.White,
				RowSpacing = 25
			};

			Titulo = new Label
			{
				FontSize = Device.GetNamedSize(NamedSize.Title, typeof(Label)),
				HorizontalOptions = LayoutOptions.FillAndExpand,
				HorizontalTextAlignment = TextAlignment.Center,
				Text = Traductor.Traducir("lectorNFC.titulo"),
				TextColor = Colors.Gray
			};

			SubTitulo = new Label
			{
				FontSize = Device.GetNamedSize(NamedSize.Subtitle, typeof(Label)),
				HorizontalOptions = LayoutOptions.FillAndExpand,
				HorizontalTextAlignment = TextAlignment.Center,
				Text = Traductor.Traducir("lectorNFC.mensajeAcercarDispositivo"),
				TextColor = Colors.Black
			};

			BotonCancelar = new Button
			{
				CornerRadius = 10,
				BackgroundColor = Colors.LightGray,
				Text = Traductor.Traducir("general.cancelar"),
			};
			BotonCancelar.Clicked += BotonCancelar_Clicked;

			PopUpGrid.Children.Add(Titulo);
			PopUpGrid.SetColumn(Titulo, 0);
			PopUpGrid.SetRow(Titulo, 0);

			PopUpGrid.Children.Add(SubTitulo);
			PopUpGrid.SetColumn(SubTitulo, 0);
			// Row 1 stays empty, so the title and subtitle are separated by two row spacings (50
			// units).
			PopUpGrid.SetRow(SubTitulo, 2);

			PopUpGrid.Children.Add(BotonCancelar);
			PopUpGrid.SetColumn(BotonCancelar, 0);
			PopUpGrid.SetRow(BotonCancelar, 3);

			ScanPopUp.Content = PopUpGrid;

			MainGrid.Children.Add(BackgroundLayout);
			MainGrid.Children.Add(ScanPopUp);
			Content = MainGrid;

			ScanPopUp.TranslationX = 0;
			// Starting offset for the slide; AbrirPopUp animates to 0 and CerrarPopUp back to 300.
			ScanPopUp.TranslationY = 300;
		}

		private void BotonCancelar_Clicked(object? sender, EventArgs e)
		{
			if (!_ClosingView)
			{
				_ = CerrarPopUp().SafeFireAndForget(false);
			}
		}

		protected override bool OnBackButtonPressed()
		{
			if (!_ClosingView)
			{
				_ = CerrarPopUp().SafeFireAndForget(false);
			}

			// Returning true consumes the back press, so the page closes only through the animated
			// CerrarPopUp.
			return true;
		}

		public async Task AbrirPopUp()
		{
			await Dispatcher.DispatchAsync(async () =>
			{
				// Pushed without platform animation; the custom slide and fade run together over
				// 200 ms.
				await Application.Current.MainPage.Navigation.PushModalAsync(this, animated: false);
				await Task.WhenAll(
						ScanPopUp.TranslateTo(0, 0, OpenAnimationLenght, Easing.CubicOut),
						BackgroundLayout.FadeTo(1, OpenAnimationLenght)
					);
			});
		}

		public async Task CerrarPopUp()
		{
			_ClosingView = true;

			await Dispatcher.DispatchAsync(async () =>
			{
				await Task.WhenAll(
					ScanPopUp.TranslateTo(0, 300, CloseAnimationLenght),
					BackgroundLayout.FadeTo(0, CloseAnimationLenght)
				);
				// Popped only after both animations finish; this raises Disappearing, which stops
				// the reader.
				await Application.Current.MainPage.Navigation.PopModalAsync(animated: false);
			});
		}

		internal async Task CerrarPopUpTagLeido()
		{
			_ClosingView = true;

			Titulo.Opacity = 0;
			SubTitulo.Text = Traductor.Traducir("lectorNFC.lecturaCorrecta");
			BotonCancelar.Opacity = 0;

			// Keeps the success text visible for 3000 ms before closing.
			await Task.Delay(3000).ContinueWith((_) => CerrarPopUp());
		}
	}

}
