/*
 * Backs the contact screen, which shows a contact text, phone number and email address. Each value
 * starts from its cached copy in Ajustes and is refreshed through ServicioGenericos when
 * LoadDataAsync runs. The three loads run at the same time, and each one writes its result both
 * back to Ajustes and to the bound property. Espacio is set from MostrarEspacio, which needs a
 * non-blank text plus at least one non-blank contact channel. Tapping the number or the email
 * opens the dialer or the mail composer, and copies the value to the clipboard with a toast if
 * that fails.
 */
using RenleZa.Negocio.Servicio;
using RenleZa.Nucleo;
using RenleZa.Nucleo.Utilidades;
using RenleZa.Presentacion.Vista.Elemento;
using RenleZa.Recursos.Diccionario;
using Microsoft.Maui.ApplicationModel.Communication;
using Microsoft.Maui.ApplicationModel.DataTransfer;
using Microsoft.Maui.Controls;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;

namespace RenleZa.Presentacion.ModeloVista
{
    public class ContactoModeloVista : BaseModeloVista
    {
	#region Propiedades y Commands
	#region Propiedades

	private bool _Espacio;

	/// <summary>
	/// Starting from the Ajustes values lets the screen show the last cached contact data before
	/// the service answers.
	/// </summary>
	private string _textoContacto = Ajustes.TextoContacto;
	public string TextoContacto
	{
	    get => _textoContacto;
	    set => SetValue(ref _textoContacto, value);
	}

	private string _numeroContacto = Ajustes.NumeroContacto;
	public string NumeroContacto
	{
	    get => _numeroContacto;
	    set => SetValue(ref _numeroContacto, value);
	}

	private string _correoContacto = Ajustes.CorreoContacto;
	public string CorreoContacto
	{
	    get => _correoContacto;
	    set => SetValue(ref _correoContacto, value);
	}

	public bool Espacio
	{
	    get => _Espacio;
	    set => SetValue(ref _Espacio, value);
	}
	#endregion
	#region Commands
	public ICommand NumeroContacto_TappedCommand
	{
	    get
	    {
		return new Command(AbrirNumeroDeContacto);
	    }
	}

	public ICommand CorreoContacto_TappedCommand
	{
	    get
	    {
		// The command starts AbrirCorreoDeContacto without awaiting it; failures are handled by
		// that method's own catch.
		return new Command(() => { AbrirCorreoDeContacto().ConfigureAwait(false); });
	    }
	}
	#endregion
	#endregion

	#region Constructores
	public ContactoModeloVista()
	{
	    Espacio = MostrarEspacio();
	}

	public override async Task LoadDataAsync()
	{
	    // Building the list calls all three methods, so the three loads are already running before
	    // the try. Their exceptions stay inside the tasks and surface at WhenAll, where the catch
	    // handles them.
	    List<Task> TareasAEjecutar = new List<Task>()
	    {
		CargarTextContactoAsync(),
		CargarCorreoContactoAsync(),
		CargarNumeroContactoAsync()
	    };
	    try
	    {
		// Checked before awaiting so the cached values, already assigned by the synchronous start
		// of the loads, can show the space straight away.
		if (MostrarEspacio())
		{
		    Espacio = true;
		}

		await Task.WhenAll(TareasAEjecutar);

		if (MostrarEspacio())
		{
		    Espacio = true;
		}

	    }
	    catch (Exception ex)
	    {
		// On any load failure the text is replaced by the translated "not loaded" message and the
		// space is hidden.
		TextoContacto = Traductor.Traducir("vistaContacto.informacionNoCargada");
		Espacio = false;

		TratarExcepcion(ex, "Error al recargar los datos de la página.");
	    }
	}
	#endregion

	#region Métodos
	private async Task CargarTextContactoAsync()
	{
	    ServicioGenericos servicioGenericos = new ServicioGenericos();

	    TextoContacto = Ajustes.TextoContacto;

	    // A null answer falls back to the translated "not loaded" message, and that message is
	    // also written to Ajustes.
	    string texto = await servicioGenericos.ObtenerTraduccionConstante(Constantes.NOMBRE_CONSTANTE_TEXTO_CONTACTO) ?? Traductor.Traducir("vistaContacto.informacionNoCargada");

	    Ajustes.TextoContacto = texto;
	    TextoContacto = texto;
	}

	private async Task CargarCorreoContactoAsync()
	{
	    ServicioGenericos servicioGenericos = new ServicioGenericos();

	    // A null result is stored as is, and MostrarEspacio then treats the email as blank.
	    string correo = await servicioGenericos.ObtenerValorConstante(Constantes.NOMBRE_CONSTANTE_CORREO_CONTACTO);

	    Ajustes.CorreoContacto = correo;
	    CorreoContacto = correo;
	}

	private async Task CargarNumeroContactoAsync()
	{
	    ServicioGenericos servicioGenericos = new ServicioGenericos();

	    string numero = await servicioGenericos.ObtenerValorConstante(Constantes.NOMBRE_CONSTANTE_NUMERO_CONTACTO);

	    Ajustes.NumeroContacto = numero;
	    NumeroContacto = numero;
	}
	#endregion

	#region Métodos auxiliares
	private bool MostrarEspacio()
	{
	    // Example: text "Hola", email null, number "600 11 22" gives true; a blank text gives
	    // false whatever the email and number are.
	    return !string.IsNullOrWhiteSpace(TextoContacto) && (!string.IsNullOrWhiteSpace(CorreoContacto) || !string.IsNullOrWhiteSpace(NumeroContacto));
	}

	public void AbrirNumeroDeContacto()
	{
	    try
	    {
		// Spaces are removed, so "600 11 22" is dialled as "6001122". Any exception from the
		// dialer falls back to copying the number.
		PhoneDialer.Open(NumeroContacto?.Replace(" ", string.Empty));
	    }
	    catch (Exception)
	    {
		CopiarNumeroDeContacto();
	    }
	}

	public void CopiarNumeroDeContacto()
	{
	    // SetTextAsync is not awaited, so the toast is shown without waiting for the copy to
	    // finish.
	    Clipboard.SetTextAsync(NumeroContacto?.Replace(" ", string.Empty));

	    UtilidadesDialogos.Toast(Traductor.Traducir("vistaContacto.numeroCopiadoPortapapeles"));
	}

	public async Task AbrirCorreoDeContacto()
	{
	    List<string> listaPara = new List<string>()
	    {
		CorreoContacto
	    };

	    try
	    {
		await Email.ComposeAsync(new EmailMessage
		{
		    Subject = "",
		    Body = "",
		    To = listaPara
		});
	    }
	    catch (Exception)
	    {
		// Any failure to open the mail composer copies the address instead.
		CopiarCorreoDeContacto();
	    }
	}

	public void CopiarCorreoDeContacto()
	{
	    Clipboard.SetTextAsync(CorreoContacto);

	    UtilidadesDialogos.Toast(Traductor.Traducir("vistaContacto.coreoCopiadoPortapapeles"));
	}
	#endregion
    }
}
