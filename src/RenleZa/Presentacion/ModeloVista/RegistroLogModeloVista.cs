/*
 * Lists log entries one page at a time. A full load resets to page 0 and fetches the total count
 * and the first page at the same time. The load-more command appends the next page while the list
 * holds fewer entries than that total. The send command uploads the logs and then runs a full
 * reload. CargandoListaRegistrosLogs serves as a busy flag that stops overlapping page loads.
 * Selecting an entry opens a popup with its details unless that popup is already on top.
 */
using RenleZa.Negocio.Servicio;
using RenleZa.Nucleo;
using RenleZa.Nucleo.Elementos;
using RenleZa.Nucleo.Modelo;
using RenleZa.Nucleo.Utilidades;
using RenleZa.Presentacion.Vista;
using RenleZa.Presentacion.Vista.Elemento;
using RenleZa.Recursos.Diccionario;
using Microsoft.Maui.Controls;
using MoreLinq;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace RenleZa.Presentacion.ModeloVista
{

    public class RegistroLogModeloVista : BaseModeloVista
    {
	#region Propiedades y Commands

	#region Propiedades
	/// <summary>
	/// Page size used both for requests and for deciding whether another page may exist.
	/// </summary>
	private readonly int NumeroElementosPorPagina = 50;
	private int Pagina;
	/// <summary>
	/// Total reported by the service; load-more stops once the list reaches it.
	/// </summary>
	public int NumeroTotalRegistrosLogs;

	/// <summary>
	/// Starts true and stays true until a load fills the list.
	/// </summary>
	private bool _ListaRegistrosLogsVacia = true;
	public bool ListaRegistrosLogsVacia
	{
	    get
	    {
		return _ListaRegistrosLogsVacia;
	    }
	    set
	    {
		SetValue(ref _ListaRegistrosLogsVacia, value);
	    }
	}

	private bool _cargandoListaRegistrosLogs = true;
	public bool CargandoListaRegistrosLogs
	{
	    get => _cargandoListaRegistrosLogs;
	    set => SetValue(ref _cargandoListaRegistrosLogs, value);
	}

	private ObservableCollectionFast<RegistroLog> _ListaRegistrosLogs;
	public ObservableCollectionFast<RegistroLog> ListaRegistrosLogs
	{
	    get => _ListaRegistrosLogs;
	    set => SetValue(ref _ListaRegistrosLogs, value);
	}
	#endregion

	#region Commands

	public ICommand CommandSeleccionarRegistroLog => new Command<RegistroLog>(AbrirPopupRegistroLog);
	public IAsyncCommand CommandCargarMasListaRegistrosLogs => new AsyncCommand(CargarMasListaRegistrosLogs);
	public IAsyncCommand CommandEnviarRegistroLog => new AsyncCommand(EnviarRegistroLog);
	#endregion
	#endregion

	#region Constructores
	public RegistroLogModeloVista()
	{
	}

	public override async Task LoadDataAsync()
	{
	    await base.LoadDataAsync();
	    await CargarListaRegistrosLogsAsync();
	}
	#endregion

	#region Métodos vinculantes

	private void AbrirPopupRegistroLog(RegistroLog registroLog)
	{
	    // Checking CanClick and whether the popup is already on top keeps rapid taps from stacking
	    // two popups.
	    if (CanClick() && !UtilidadesPresentacion.PaginaEstaEnTop(typeof(PopupRegistroLogVista)))
	    {
		try
		{
		    DisableClick();

		    BasePopup.PushPopup(new PopupRegistroLogVista(registroLog));
		}
		catch (Exception ex)
		{
		    TratarExcepcion(ex, "Error al abrir PopupRegistroLog.");
		}
		finally
		{
		    EnableClick();
		}
	    }
	}

	private async Task CargarListaRegistrosLogsAsync()
	{
	    ServicioRegistroLog servicioRegistroLog = new ServicioRegistroLog();

	    // Resetting the page and the list makes a reload after sending start from the first page.
	    Pagina = 0;
	    ListaRegistrosLogs = new ObservableCollectionFast<RegistroLog>();
	    CargandoListaRegistrosLogs = true;
	    try
	    {
		// Both requests start before either is awaited, so the count and the first page are
		// fetched at the same time.
		Task<int> NumeroRegistrosLogsTask = servicioRegistroLog.ObtenerNumeroRegistrosLogs();
		Task<List<RegistroLog>> listaRegistroLogsTask = servicioRegistroLog.ObtenerPaginaRegistroLogs(Pagina, NumeroElementosPorPagina);

		NumeroTotalRegistrosLogs = await NumeroRegistrosLogsTask;
		List<RegistroLog> ListaRegistroLogs = await listaRegistroLogsTask;

		ListaRegistrosLogs = new ObservableCollectionFast<RegistroLog>(ListaRegistroLogs);
		ListaRegistrosLogsVacia = ListaRegistrosLogs == null || ListaRegistrosLogs.Count < 1;
	    }
	    catch (Exception ex)
	    {
		TratarExcepcion(ex, "Error al cargar la lista de RegistroLogs");
	    }
	    finally
	    {
		// Recomputed in finally, so after a failure it reflects the empty list created at the
		// start and reads true.
		ListaRegistrosLogsVacia = ListaRegistrosLogs == null || ListaRegistrosLogs.Count < 1;
	    }

	    CargandoListaRegistrosLogs = false;
	}

	private async Task CargarMasListaRegistrosLogs()
	{
	    // Example with a total of 120: 50 loaded fetches page 1, 100 loaded fetches page 2, and
	    // 120 stops. A first page shorter than 50 means nothing more is requested.
	    if (ListaRegistrosLogs.Count >= NumeroElementosPorPagina && ListaRegistrosLogs.Count < NumeroTotalRegistrosLogs)
	    {
		ServicioRegistroLog servicioRegistroLog = new ServicioRegistroLog();

		// Skips the request while another load is still running.
		if (!CargandoListaRegistrosLogs)
		{
		    CargandoListaRegistrosLogs = true;
		    try
		    {
			List<RegistroLog> ListaRegistroLogs = await servicioRegistroLog.ObtenerPaginaRegistroLogs(Pagina + 1, NumeroElementosPorPagina);

			// Pagina advances only on a non-empty page, so an empty answer retries the same page
			// next time.
			if (ListaRegistroLogs.Count > 0)
			{
			    Pagina++;
			    ListaRegistrosLogs.AddRange(ListaRegistroLogs);
			}
		    }
		    catch (Exception ex)
		    {
			TratarExcepcion(ex, "Error al cargar más la lista de RegistroLogs");
		    }
		}

		CargandoListaRegistrosLogs = false;
	    }
	}

	private async Task EnviarRegistroLog()
	{
	    if (CanClick())
	    {
		ServicioRegistroLog servicioRegistroLog = new ServicioRegistroLog();

		try
		{

		    // Sets the busy flag during the upload; the reload in finally switches it on again and
		    // then off.
		    CargandoListaRegistrosLogs = true;
		    DisableClick();

		    await servicioRegistroLog.EnviarRegistroLogServidor();
		}
		catch (Exception ex)
		{
		    TratarExcepcion(ex, "Error al enviar el registro de logs a servidor.");
		}
		finally
		{
		    // The reload runs whether the upload succeeded or failed, and clicks are re-enabled
		    // only after it finishes.
		    await CargarListaRegistrosLogsAsync();
		    EnableClick();
		    CargandoListaRegistrosLogs = false;
		}
	    }
	}
	#endregion
    }
}
