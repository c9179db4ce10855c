/*
 * Backs a popup where the user accepts or rejects the reception of one request, with observations
 * that become required only when rejecting. The receive command checks the form, shows a loading
 * indicator while ServicioSolicitud records the reception, and on a non-null result closes the
 * popup and shows an alert matching the choice. Once the click guard is passed, the finally block
 * always hands the result, possibly null, to the form callback and reloads the list without
 * awaiting it. The constructor stores both callbacks, and either may be null.
 */
using RenleZa.Negocio.Servicio;
using RenleZa.Nucleo;
using RenleZa.Nucleo.Elementos;
using RenleZa.Nucleo.Modelo;
using RenleZa.Nucleo.Utilidades;
using RenleZa.Presentacion.Vista.Elemento;
using System.Windows.Input;
using Controls.UserDialogs.Maui;
using RenleZa.Recursos.Diccionario;

namespace RenleZa.Presentacion.ModeloVista;

public class PopupRecepcionarModeloVista : BaseModeloVista
{
	public Func<Task> FuncRecargarListaMisSolicitudes;
	public Action<Solicitud> FuncRecargarFichaSolicitud;
	private long? _IdSolicitud;

	private string _Observaciones;

	/// <summary>
	/// Acceptance is preselected, so observations start out optional.
	/// </summary>
	private bool _RecepcionAceptada = true;

	public long? IdSolicitud
	{
		get { return _IdSolicitud; }
		set { SetValue(ref _IdSolicitud, value); }
	}

	public string Observaciones
	{
		get { return _Observaciones; }
		set { SetValue(ref _Observaciones, value); }
	}

	public bool RecepcionAceptada
	{
		get { return _RecepcionAceptada; }
		set { SetValue(ref _RecepcionAceptada, value); }
	}

	public int MaximoCaracteresObservaciones { get; set; } = 2000;

	public ICommand CommandCerrarPopup => new Command(CerrarPopup);

	public IAsyncCommand CommandRecepcionarSolicitud => new AsyncCommand(RecepcionarSolicitud);

	public PopupRecepcionarModeloVista(long? idSolicitud, Func<Task> funcRecargarListaSolicitudes = null, Action<Solicitud> funcRecargarFichaSolicitud = null)
	{
		IdSolicitud = idSolicitud;
		FuncRecargarListaMisSolicitudes = funcRecargarListaSolicitudes;
		FuncRecargarFichaSolicitud = funcRecargarFichaSolicitud;
	}

	public override async Task LoadDataAsync()
	{
		await base.LoadDataAsync();
	}

	private void CerrarPopup()
	{
		// DisableClick returns false while another click is being handled, and the popup then
		// stays open.
		if (!DisableClick())
		{
			return;
		}
		try
		{
			BasePopup.PopPopup();
		}
		catch (Exception ex)
		{
			Log.e("Error al cerrar el Popup.", ex);
			UtilidadesDialogos.Toast(Traductor.Traducir("general.errorInterno"));
		}
		finally
		{
			EnableClick();
		}
	}

	private async Task<Solicitud> RecepcionarSolicitud()
	{
		ServicioSolicitud servicio = new ServicioSolicitud();
		Solicitud solicitudRecepcionada = null;
		// When a click is already in progress, the method returns null without calling either
		// callback.
		if (DisableClick())
		{
			try
			{
				// Returns true when the required fields are filled. Otherwise it highlights them
				// and shows a toast, and no request is sent.
				if (ComprobarCamposObligatoriosVacios())
				{
					UserDialogs.Instance.ShowLoading(Traductor.Traducir("popupRecepcionar.recepcionandoSolicitud"));
					solicitudRecepcionada = await servicio.RecepcionarSolicitud(IdSolicitud, RecepcionAceptada, Observaciones);
					UserDialogs.Instance.HideHud();
					// A null result leaves the popup open and shows no alert.
					if (solicitudRecepcionada != null)
					{
						BasePopup.PopPopup();
						if (RecepcionAceptada)
						{
							await UtilidadesDialogos.AlertaAsync(Traductor.Traducir("popupRecepcionar.solicitudRecepcionadaConforme"), Traductor.Traducir("popupRecepcionar.tituloSolicitudRecepcionada"));
						}
						else
						{
							await UtilidadesDialogos.AlertaAsync(Traductor.Traducir("popupRecepcionar.solicitudRecepcionadaDisconforme"), Traductor.Traducir("popupRecepcionar.tituloSolicitudRecepcionada"));
						}
					}
				}
			}
			catch (Exception ex)
			{
				UserDialogs.Instance.HideHud();
				TratarExcepcion(ex, "Error al cerrar el Popup.");
			}
			finally
			{
				EnableClick();
				// Also runs after failed validation or an exception, so the form receives null in
				// those cases.
				FuncRecargarFichaSolicitud?.Invoke(solicitudRecepcionada);
				FuncRecargarListaMisSolicitudes?.Invoke().SafeFireAndForget(false);
			}
		}
		return solicitudRecepcionada;
	}

	private bool ComprobarCamposObligatoriosVacios()
	{
		if (CampoObligatorioNoInformado())
		{
			UtilidadesPresentacion.NotificarCamposObligatorios(this);
			UtilidadesDialogos.Toast(Traductor.Traducir("formularioSolicitud.camposObligatoriosNoInformados"));
			return false;
		}
		return true;
	}

	private bool CampoObligatorioNoInformado()
	{
		// Whitespace-only observations count as empty, and they are only required when the
		// reception is rejected.
		if (!RecepcionAceptada && string.IsNullOrWhiteSpace(Observaciones))
		{
			return true;
		}
		return false;
	}
}
