/*
 * Loads the current user's requests from ServicioSolicitud, sorts them by Id from highest to
 * lowest and groups them into month sections for a grouped list. The view's first load and its
 * pull-to-refresh command both go through CargarListaSolicitudes and then DescargarSolicitudes,
 * which set the loading, refreshing and empty flags the view binds to. Each load also keeps a
 * separate unfiltered copy of the sections. The toolbar filter can then prune ListaSolicitudes in
 * place and later rebuild it from that copy. Tapping a request pushes the form page and hands it
 * LoadDataAsync so that page can reload this list.
 */
using RenleZa.Negocio.Servicio;
using RenleZa.Nucleo;
using RenleZa.Nucleo.Modelo;
using RenleZa.Nucleo.Utilidades;
using RenleZa.Recursos.Diccionario;
using RenleZa.Presentacion.Vista;
using RenleZa.Presentacion.Vista.Elemento;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace RenleZa.Presentacion.ModeloVista;

/// <summary>
/// Holds the requests of one calendar month; Fecha is the date of the first request placed in it,
/// and Nombre formats it by month name and year in the current culture.
/// </summary>
public class SeccionSolicitudes : ObservableCollection<Solicitud>
{
	public string Nombre => Fecha.ToString("MMMM yyyy");

	public DateTime Fecha { get; set; }

	public SeccionSolicitudes(DateTime fechaSeccion)
	{
		Fecha = fechaSeccion.Date;
	}
}
public class MisSolicitudesModeloVista : BaseModeloVista
{
	private bool _listaSolicitudesVacia;

	private bool _isRefreshingListaSolicitudes;

	private bool _cargandoListaSolicitudes;

	private ObservableCollection<SeccionSolicitudes> _listaSolicitudes;

	private ObservableCollection<SeccionSolicitudes> _ListaSolicitudesNoFiltrada;

	private bool _MostrarToolbarItemFiltroRequiereRecepcionar;

	private bool _FiltradoRequiereRecepcionar;

	private string _TituloPagina = Traductor.Traducir("vistaMisSolicitudes.titulo");

	public bool ListaSolicitudesVacia
	{
		get { return _listaSolicitudesVacia; }
		set { SetValue(ref _listaSolicitudesVacia, value); }
	}

	public bool IsRefreshingListaSolicitudes
	{
		get { return _isRefreshingListaSolicitudes; }
		set { SetValue(ref _isRefreshingListaSolicitudes, value); }
	}

	public bool CargandoListaSolicitudes
	{
		get { return _cargandoListaSolicitudes; }
		set { SetValue(ref _cargandoListaSolicitudes, value); }
	}

	public ObservableCollection<SeccionSolicitudes> ListaSolicitudes
	{
		get { return _listaSolicitudes; }
		set { SetValue(ref _listaSolicitudes, value); }
	}

	public ObservableCollection<SeccionSolicitudes> ListaSolicitudesNoFiltrada
	{
		get { return _ListaSolicitudesNoFiltrada; }
		set { SetValue(ref _ListaSolicitudesNoFiltrada, value); }
	}

	public bool MostrarToolbarItemFiltroRequiereRecepcionar
	{
		get => _MostrarToolbarItemFiltroRequiereRecepcionar;
		set => SetValue(ref _MostrarToolbarItemFiltroRequiereRecepcionar, value);
	}

	public bool FiltradoRequiereRecepcionar
	{
		get => _FiltradoRequiereRecepcionar;
		set => SetValue(ref _FiltradoRequiereRecepcionar, value);
	}

	public string TituloPagina
	{
		get => _TituloPagina;
		set => SetValue(ref _TituloPagina, value);
	}

	/// <summary>
	/// A new Command is built on every read. The load runs on a worker thread without being
	/// awaited, and its errors are handled inside CargarListaSolicitudes.
	/// </summary>
	public ICommand CommandRefreshListaSolicitudes => new Command(delegate ()
	{
		Task.Run(() => CargarListaSolicitudes(esRecarga: true)).ConfigureAwait(continueOnCapturedContext: false);
	});

	public ICommand Solicitud_TappedCommand => new Command<Solicitud>(delegate(Solicitud solicitud)
	{
		Solicitud_Tapped(solicitud);
	});

	public ICommand CommandFiltrarRequiereRecepcionar => new Command(FiltrarRequiereRecepcionar);

	public override async Task LoadDataAsync()
	{
		await CargarListaSolicitudes(esRecarga: false).ConfigureAwait(continueOnCapturedContext: false);
	}

	public void Solicitud_Tapped(Solicitud solicitud)
	{
		if (solicitud != null)
		{
			// Not awaited; navigation errors are caught inside AbrirFichaSolicitud.
			AbrirFichaSolicitud(solicitud).ConfigureAwait(continueOnCapturedContext: false);
		}
	}

	private async Task CargarListaSolicitudes(bool esRecarga)
	{
		TituloPagina = Traductor.Traducir("vistaMisSolicitudes.titulo");
        // The filter toolbar item is shown only to users holding the reception functionality
        // token.
        if (UtilidadesSeguridad.UsuarioTieneTokenFuncionalidad(Constantes.TOKEN_FUNCIONALIDAD_RECEPCIONAR_SOLICITUD))
        {
			MostrarToolbarItemFiltroRequiereRecepcionar = true;
        }
        else
        {
			MostrarToolbarItemFiltroRequiereRecepcionar = false;
		}
        List<Task> list = new List<Task> { DescargarSolicitudes(esRecarga) };
		try
		{
			// Exceptions thrown by DescargarSolicitudes, including service failures, arrive here
			// and go to TratarExcepcion.
			await Task.WhenAll(list);
		}
		catch (Exception ex)
		{
			TratarExcepcion(ex, "Error al recargar los datos de la página.");
		}
	}

	private async Task DescargarSolicitudes(bool esRecarga)
	{
		ServicioSolicitud servicio = new ServicioSolicitud();
		try
		{
			// Only the first load hides the empty message while loading. A refresh keeps the
			// previous empty state until the finally block recomputes it.
			if (!esRecarga)
			{
				ListaSolicitudesVacia = false;
			}
			if (esRecarga)
			{
				IsRefreshingListaSolicitudes = true;
			}
			else
			{
				CargandoListaSolicitudes = true;
			}
			List<Solicitud> listaSolicitudes = await servicio.ObtenerSolicitudesUsuario();
			// Highest Id comes first, so sections appear in the order their month is first met in
			// this sequence.
			listaSolicitudes = listaSolicitudes.OrderByDescending((Solicitud s) => s.Id).ToList();
			ListaSolicitudes = ObtenerListaSeccionesSolicitudes(listaSolicitudes);
			// The copy has its own sections, so removing items from ListaSolicitudes while
			// filtering leaves this full set intact.
			ListaSolicitudesNoFiltrada = CopiarSolicitudesEnObservableCollection(ListaSolicitudes);
			// Keeps an active filter across reloads. The flag is cleared so the toggle takes its
			// "apply" branch on the new data, and the toggle then sets it back to true.
			if (FiltradoRequiereRecepcionar)
			{
				FiltradoRequiereRecepcionar = false;
				FiltrarRequiereRecepcionar();
			}
			if (esRecarga)
			{
				IsRefreshingListaSolicitudes = false;
			}
			else
			{
				CargandoListaSolicitudes = false;
			}
			ListaSolicitudesVacia = ListaSolicitudes == null || ListaSolicitudes.Count < 1;
		}
		finally
		{
			// Runs even when the service throws, so the spinner always stops before the exception
			// reaches CargarListaSolicitudes.
			if (esRecarga)
			{
				IsRefreshingListaSolicitudes = false;
			}
			else
			{
				CargandoListaSolicitudes = false;
			}
			ListaSolicitudesVacia = ListaSolicitudes == null || ListaSolicitudes.Count < 1;
		}
	}

	private async Task AbrirFichaSolicitud(Solicitud solicitud)
	{
		if (CanClick() && !UtilidadesPresentacion.PaginaEstaEnTop(typeof(FormularioSolicitudVista)))
		{
			DisableClick();
			try
			{
				await Application.Current.MainPage.Navigation.PushAsync(new FormularioSolicitudVista(solicitud, LoadDataAsync));
			}
			catch (Exception ex)
			{
				TratarExcepcion(ex, "Error al recargar los datos de la página.");
			}
			finally
			{
				EnableClick();
			}
		}
	}

	/// <summary>
	/// Toggles the filter. Turning it on prunes the live sections in place, and turning it off
	/// rebuilds them from the unfiltered copy.
	/// </summary>
	private void FiltrarRequiereRecepcionar()
	{
		if (!FiltradoRequiereRecepcionar)
		{
			foreach (SeccionSolicitudes seccionSolicitud in ListaSolicitudes)
			{
				EliminarSolicitudesDeSeccion(seccionSolicitud);
			}
			BorrarSeccionesVacias(ListaSolicitudes);
            TituloPagina = Traductor.Traducir("vistaMisSolicitudes.tituloSolicitudesRequierenRecepcionar");
		}
		else
		{
			ListaSolicitudes = CopiarSolicitudesEnObservableCollection(ListaSolicitudesNoFiltrada);
			TituloPagina = Traductor.Traducir("vistaMisSolicitudes.titulo");
		}
		FiltradoRequiereRecepcionar = !FiltradoRequiereRecepcionar;
		ListaSolicitudesVacia = ListaSolicitudes == null || ListaSolicitudes.Count < 1;
	}

    private void EliminarSolicitudesDeSeccion(SeccionSolicitudes seccionSolicitud)
    {
        int contador = seccionSolicitud.Count;
        for (int i = 0; i < contador;)
        {
            Solicitud solicitudABorrar = null;
			// Only an explicit false removes a request; a null RequiereRecepcionar keeps it
			// visible.
			if (seccionSolicitud[i].RequiereRecepcionar != null && seccionSolicitud[i].RequiereRecepcionar == false)
			{
				solicitudABorrar = seccionSolicitud[i];
			}
			if (solicitudABorrar != null)
            {
                seccionSolicitud.Remove(seccionSolicitud[i]);
                contador--;
            }
            else
            {
                i++;
            }
        }
    }

	private void BorrarSeccionesVacias(ObservableCollection<SeccionSolicitudes> listaSolicitudes)
	{
        if (listaSolicitudes != null)
        {
            if(listaSolicitudes.Count > 0)
            {
				int contador = listaSolicitudes.Count;
				// Same index pattern as EliminarSolicitudesDeSeccion: after a removal the next
				// section occupies slot i, so i stays put.
				for (int i = 0; i < contador;)
				{
					if (listaSolicitudes[i].Count == 0)
					{
						listaSolicitudes.Remove(listaSolicitudes[i]);
						contador--;
					}
					else
					{
						i++;
					}
				}
			}
        }
	}

	private static ObservableCollection<SeccionSolicitudes> ObtenerListaSeccionesSolicitudes(List<Solicitud> listaSolicitudes)
	{
		// A null input yields null sections, which the callers count as an empty list.
		if (listaSolicitudes == null)
		{
			return null;
		}
		ObservableCollection<SeccionSolicitudes> listaSeccionesSolicitudes = new ObservableCollection<SeccionSolicitudes>();
		foreach (Solicitud solicitud in listaSolicitudes)
		{
			DateTime? fecha = solicitud?.FechaRegistro;
			// Null requests and requests without FechaRegistro are dropped from every section.
			if (fecha.HasValue)
			{
				SeccionSolicitudes seccionSolicitudes = ObtenerSeccionConFecha(listaSeccionesSolicitudes, fecha.Value.Date);
				if (seccionSolicitudes == null)
				{
					// Two requests from different days of the same month and year share one
					// section, and its Fecha is the day of the first one met.
					listaSeccionesSolicitudes.Add(new SeccionSolicitudes(fecha.Value.Date) { solicitud });
				}
				else
				{
					seccionSolicitudes.Add(solicitud);
				}
			}
		}
		return listaSeccionesSolicitudes;
	}

	/// <summary>
	/// Builds new sections holding the same Solicitud instances. Last() is the section added just
	/// above.
	/// </summary>
	private ObservableCollection<SeccionSolicitudes> CopiarSolicitudesEnObservableCollection(ObservableCollection<SeccionSolicitudes> listaSolicitudes)
	{
		ObservableCollection<SeccionSolicitudes> listaSeccionesSolicitudesCopiada = new ObservableCollection<SeccionSolicitudes>();
		foreach (SeccionSolicitudes seccion in listaSolicitudes)
		{
			listaSeccionesSolicitudesCopiada.Add(new SeccionSolicitudes(seccion.Fecha));
			foreach (Solicitud solicitud in seccion)
			{
				listaSeccionesSolicitudesCopiada.Last().Add(solicitud);
			}
		}
		return listaSeccionesSolicitudesCopiada;
	}

	/// <summary>
	/// Matches on month alone; the year is not compared.
	/// </summary>
	private static bool ExisteSeccionConFecha(ObservableCollection<SeccionSolicitudes> listaSeccionesSolicitudes, DateTime fecha)
	{
		return listaSeccionesSolicitudes.Any((SeccionSolicitudes Seccion) => Seccion.Fecha.Month.Equals(fecha.Month));
	}

	private static SeccionSolicitudes ObtenerSeccionConFecha(ObservableCollection<SeccionSolicitudes> listaSeccionesSolicitudes, DateTime? fecha)
	{
		// Matches year and month and ignores the day. With a null fecha both comparisons are
		// false, so the result is null.
		return listaSeccionesSolicitudes.FirstOrDefault((SeccionSolicitudes Seccion) => Seccion.Fecha.Year == fecha?.Year && Seccion.Fecha.Month.Equals(fecha?.Month));
	}
}
