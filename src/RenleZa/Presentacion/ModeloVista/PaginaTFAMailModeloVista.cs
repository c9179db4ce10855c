/*
 * Handles the email one-time code. Loading the page asks ServicioSesion to email a code and shows
 * an alert when it is sent, and CommandEnviarMailOTP sends another one on request. Aceptar checks
 * that a code was typed and, when ValidarTFA is set, validates it with the email OTP constant
 * before popping the modal. MostrarCargando disables CommandAceptar during validation, and the
 * back button result comes from the constructor flag.
 */
using RenleZa.Negocio.Servicio;
using RenleZa.Nucleo;
using RenleZa.Nucleo.Elementos;
using RenleZa.Nucleo.Utilidades;
using RenleZa.Presentacion.Vista;
using RenleZa.Recursos.Diccionario;
using Microsoft.Maui.ApplicationModel.Communication;
using Microsoft.Maui.Controls;
using RestSharp;
using System;
using System.Threading.Tasks;

namespace RenleZa.Presentacion.ModeloVista
{
    public class PaginaTFAMailModeloVista : BaseModeloVista
    {
	#region Propiedades y Commands
	#region Propiedades

	private bool PuedeIrAtras;
	private bool ValidarTFA;

	private bool _MostrarCargando;
	public bool MostrarCargando
	{
	    get => _MostrarCargando;
	    set
	    {
		SetValue(ref _MostrarCargando, value);
		OnPropertyChanged(nameof(CommandAceptar));
	    }
	}

	private string _CodigoTFA;
	public string CodigoTFA
	{
	    get => _CodigoTFA;
	    set => SetValue(ref _CodigoTFA, value);
	}
	#endregion
	#region Commands

	/// <summary>
	/// Has no can-execute, so a resend can be asked for at any time.
	/// </summary>
	public IAsyncCommand CommandEnviarMailOTP => new AsyncCommand(EnviarMailOTP);
	public IAsyncCommand CommandAceptar => new AsyncCommand(Aceptar, () => !MostrarCargando);
	#endregion
	#endregion

	#region Constructores
	public PaginaTFAMailModeloVista(bool puedeIrAtras, bool validarTFA)
	{
	    PuedeIrAtras = puedeIrAtras;
	    ValidarTFA = validarTFA;
	}
	#endregion

	#region Métodos vinculantes
	public override bool OnBackButtonPressed()
	{
	    return PuedeIrAtras;
	}

	/// <summary>
	/// Every load of the page sends a fresh code email.
	/// </summary>
	public override async Task LoadDataAsync()
	{
	    await EnviarMailOTP();
	}

	private async Task Aceptar()
	{
	    ServicioSesion servicioSesion = new ServicioSesion();

	    // Returns true only for a non-blank code; otherwise the required fields are notified and
	    // nothing is sent.
	    if (!ComprobarCamposObligatoriosVacios())
	    {
		return;
	    }

	    try
	    {
		if (ValidarTFA)
		{
		    MostrarCargando = true;
		    await servicioSesion.ValidarTFA(CodigoTFA, Constantes.OTP_BY_EMAIL);
		    MostrarCargando = false;
		}

		// Reached after a successful validation, or directly when ValidarTFA is false.
		await Application.Current.MainPage.Navigation.PopModalAsync(true);
		
	    }
	    catch (Exception ex)
	    {
		// The modal stays open with the button enabled again so the user can retry or request a
		// new code.
		MostrarCargando = false;

		await TratarExcepcionAsync(ex, "Error al validar el TFA.");
	    }
	}

	private async Task EnviarMailOTP()
	{
	    ServicioSesion servicioSesion = new ServicioSesion();

	    try
	    {
		await servicioSesion.EnviarMailOTP();
		// The alert is shown only after the send call completes without an exception.
		UtilidadesDialogos.Alerta(Traductor.Traducir("pagina2FA.codigoEnviado"));
	    }
	    catch (Exception ex)
	    {
		// Failures are handled here, so neither LoadDataAsync nor the resend command throws.
		await TratarExcepcionAsync(ex, "Error al intentar enviar el mail OTP.");
	    }
	}
	#endregion

	#region Métodos auxiliares
	private bool ComprobarCamposObligatoriosVacios()
	{
	    if (string.IsNullOrWhiteSpace(CodigoTFA))
	    {
		UtilidadesPresentacion.NotificarCamposObligatorios(this);
		return false;
	    }

	    return true;
	}
	#endregion
    }
}
