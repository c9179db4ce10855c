/*
 * Collects a code from an authenticator app and closes the modal page once that code is accepted.
 * When ValidarTFA is set, the code is checked through ServicioSesion with the TOTP constant;
 * otherwise any non-blank code just closes the page. MostrarCargando gates CommandAceptar so it
 * cannot run again while a validation is pending. The back button result comes from the
 * constructor flag.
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
    public class PaginaTFAAuthenticatorModeloVista : BaseModeloVista
    {
	#region Propiedades y Commands
	#region Propiedades

	private bool _MostrarCargando;
	public bool MostrarCargando
	{
	    get => _MostrarCargando;
	    set
	    {
		SetValue(ref _MostrarCargando, value);
		// Raising a change for CommandAceptar makes the binding fetch a new AsyncCommand, whose
		// can-execute reads the updated MostrarCargando.
		OnPropertyChanged(nameof(CommandAceptar));
	    }
	}

	private bool PuedeIrAtras;
	private bool ValidarTFA;

	private string _CodigoTFA;
	public string CodigoTFA
	{
	    get => _CodigoTFA;
	    set => SetValue(ref _CodigoTFA, value);
	}
	#endregion
	#region Commands

	/// <summary>
	/// Can-execute is false while MostrarCargando is true.
	/// </summary>
	public IAsyncCommand CommandAceptar => new AsyncCommand(Aceptar, () => !MostrarCargando);
	#endregion
	#endregion

	#region Constructores
	public PaginaTFAAuthenticatorModeloVista(bool puedeIrAtras, bool validarTFA)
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
	private async Task Aceptar()
	{
	    ServicioSesion servicioSesion = new ServicioSesion();

	    // The check returns true when a code was entered. For a null or whitespace code it
	    // notifies the required fields and Aceptar stops.
	    if (!ComprobarCamposObligatoriosVacios())
	    {
		return;
	    }

	    try
	    {
		// When ValidarTFA is false, no service call is made and the page closes.
		if (ValidarTFA)
		{
		    MostrarCargando = true;
		    await servicioSesion.ValidarTFA(CodigoTFA, Constantes.TOTP_BY_AUTHENTICATOR);
		    MostrarCargando = false;
		}

		await Application.Current.MainPage.Navigation.PopModalAsync(true);
	    }
	    catch (Exception ex)
	    {
		// Resetting the flag re-enables CommandAceptar so the user can retry; the modal stays
		// open.
		MostrarCargando = false;

		await TratarExcepcionAsync(ex, "Error al validar el TFA.");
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
