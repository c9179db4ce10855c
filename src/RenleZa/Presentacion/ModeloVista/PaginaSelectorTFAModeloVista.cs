/*
 * Lets the user choose a second-factor method. Each command stores the matching constant in
 * MetodoTFA and then closes the current modal page, leaving the choice on this view model. The
 * back button override always returns false.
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
    public class PaginaSelectorTFAModeloVista : BaseModeloVista
    {
	#region Propiedades y Commands
	#region Propiedades

	private bool ValidarTFA;

	private string _CodigoTFA;
	public string CodigoTFA
	{
	    get => _CodigoTFA;
	    set => SetValue(ref _CodigoTFA, value);
	}

	private string _MetodoTFA;
	public string MetodoTFA
	{
	    get => _MetodoTFA;
	    set => SetValue(ref _MetodoTFA, value);
	}
	#endregion
	#region Commands

	/// <summary>
	/// Both commands are built anew on every read of the property.
	/// </summary>
	public IAsyncCommand CommandMostrarPantallaTFAMailYEsperar => new AsyncCommand(MostrarPantallaTFAMailYEsperar);
	public IAsyncCommand CommandMostrarPantallaTFAAthenticatorYEsperar => new AsyncCommand(MostrarPantallaTFAAthenticatorYEsperar);
	#endregion
	#endregion

	#region Constructores
	public PaginaSelectorTFAModeloVista(bool validarTFA)
	{
	    ValidarTFA = validarTFA;
	}
	#endregion

	#region Métodos vinculantes
	/// <summary>
	/// Returns false, the same value the TFA code pages return when PuedeIrAtras is false.
	/// </summary>
	public override bool OnBackButtonPressed()
	{
	    return false;
	}
	public async Task MostrarPantallaTFAMailYEsperar()
	{
	    // The method is stored before the modal is popped, so it is in place once the page closes.
	    MetodoTFA = Constantes.OTP_BY_EMAIL;
	    await Application.Current.MainPage.Navigation.PopModalAsync(true);
	}

	public async Task MostrarPantallaTFAAthenticatorYEsperar()
	{
	    MetodoTFA = Constantes.TOTP_BY_AUTHENTICATOR;
	    await Application.Current.MainPage.Navigation.PopModalAsync(true);
	}
	#endregion
    }
}
