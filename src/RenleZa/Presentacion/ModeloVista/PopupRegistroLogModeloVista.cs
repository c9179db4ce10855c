/*
 * Shows one RegistroLog in a popup. LoadDataAsync runs the base load and then copies the record's
 * reason, date, observations and error into bindable properties. The close command pops the popup
 * behind a DisableClick/EnableClick guard and turns failures into a log entry and a toast. The
 * copy command puts the observations and the error on the clipboard.
 */
using RenleZa.Negocio.Servicio;
using RenleZa.Nucleo;
using RenleZa.Nucleo.Elementos;
using RenleZa.Nucleo.Modelo;
using RenleZa.Nucleo.Utilidades;
using RenleZa.Presentacion.Vista;
using RenleZa.Presentacion.Vista.Elemento;
using RenleZa.Recursos.Diccionario;
using Microsoft.Maui;
using Microsoft.Maui.ApplicationModel.DataTransfer;
using Microsoft.Maui.Controls;
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace RenleZa.Presentacion.ModeloVista
{
    public class PopupRegistroLogModeloVista : BaseModeloVista
    {
	#region Propiedades y Commands

	#region Propiedades

	/// <summary>
	/// Kept as passed in; the bound properties are copies taken at load time.
	/// </summary>
	private readonly RegistroLog RegistroLog;

	private string _Motivo;
	public string Motivo
	{
	    get => _Motivo;
	    set => SetValue(ref _Motivo, value);
	}

	private DateTime? _Fecha;
	public DateTime? Fecha
	{
	    get => _Fecha;
	    set => SetValue(ref _Fecha, value);
	}

	private string _Observaciones;
	public string Observaciones
	{
	    get => _Observaciones;
	    set => SetValue(ref _Observaciones, value);
	}

	private string _Error;
	public string Error
	{
	    get => _Error;
	    set => SetValue(ref _Error, value);
	}
	#endregion

	#region Commands
	public ICommand CommandCerrarPopup
	{
	    get
	    {
		return new Command(CerrarPopup);
	    }
	}

	public IAsyncCommand CommandCopiarError => new AsyncCommand(CopiarError);
	#endregion
	#endregion

	#region Constructor
	public PopupRegistroLogModeloVista(RegistroLog registroLog)
	{
	    RegistroLog = registroLog;
	}

	public override async Task LoadDataAsync()
	{
	    // The base load runs first, then the record's fields are copied.
	    await base.LoadDataAsync();

	    CargarInformacionRegistroLog();
	}
	#endregion

	#region Métodos vinculantes
	private void CerrarPopup()
	{
	    // The popup is popped only when DisableClick returns true; finally re-enables clicks even
	    // if popping throws.
	    if (DisableClick())
	    {
		try
		{
		    BasePopup.PopPopup();
		}
		catch (Exception ex)
		{
		    // A failure to close is logged and shown as a generic translated toast instead of
		    // being thrown.
		    Log.e("Error al cerrar el Popup.", ex);

		    UtilidadesDialogos.Toast(Traductor.Traducir("general.errorInterno"));
		}
		finally
		{
		    EnableClick();
		}
	    }
	}

	private async Task CopiarError()
	{
	    // The two parts are joined by a blank line, e.g. "Timeout" and "Stack" become
	    // "Timeout\n\nStack"; a null part is joined as an empty string.
	    await Clipboard.SetTextAsync(Observaciones + "\n\n" + Error);

	    UtilidadesDialogos.Toast(Traductor.Traducir("general.textoCopiado"));
	}
	#endregion

	#region Métodos

	private void CargarInformacionRegistroLog()
	{
	    // With a null record every property becomes null instead of throwing.
	    Motivo = RegistroLog?.Motivo;
	    Fecha = RegistroLog?.Fecha;
	    Observaciones = RegistroLog?.Observaciones;
	    Error = RegistroLog?.Error;
	}
	#endregion
    }
}
