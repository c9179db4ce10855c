/*
 * Loads notifications into a bindable list for a view, from either a local store or a server
 * depending on Ajustes.BDActivada. LoadDataAsync runs the full load, which resets the page index
 * and list before fetching, and CommandCargarMasListaNotificaciones appends further pages, only in
 * the local mode. CargandoListaNotificaciones is shared by both paths: it drives the loading
 * indicator and also stops a second page request while one is running. Pagina and
 * NumeroTotalNotificaciones, set by the full load, decide whether another page may be requested.
 */
using RenleZa.Negocio.Servicio;
using RenleZa.Nucleo;
using RenleZa.Nucleo.Elementos;
using RenleZa.Nucleo.Modelo;
using RenleZa.Nucleo.Utilidades;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Storage;
using MoreLinq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Input;

namespace RenleZa.Presentacion.ModeloVista
{
    public class NotificacionesModeloVista : BaseModeloVista
    {
        /// <summary>
        /// Zero-based index of the last page appended; the full load resets it to 0 and a
        /// successful extra page advances it.
        /// </summary>
        private int Pagina = 0;

        /// <summary>
        /// In local mode this is the store's total count. In server mode it is the number of unread
        /// notifications returned.
        /// </summary>
        public int NumeroTotalNotificaciones = 0;

        private readonly int NumeroElementosPorPagina = 50;

        private bool _ListaNotificacionesVacia = false;
        public bool ListaNotificacionesVacia
        {
            get => _ListaNotificacionesVacia;
            set => SetValue(ref _ListaNotificacionesVacia, value);
        }

        /// <summary>
        /// Starts true so the view shows loading before the first LoadDataAsync completes.
        /// </summary>
        private bool _cargandoListaNotificaciones = true;
        public bool CargandoListaNotificaciones
        {
            get => _cargandoListaNotificaciones;
            set => SetValue(ref _cargandoListaNotificaciones, value);
        }

        private ObservableCollectionFast<Notificacion> _ListaNotificaciones;
        public ObservableCollectionFast<Notificacion> ListaNotificaciones
        {
            get => _ListaNotificaciones;
            set => SetValue(ref _ListaNotificaciones, value);
        }

        /// <summary>
        /// The getter builds a new Command on every read.
        /// </summary>
        public ICommand CommandSeleccionarNotificacion => new Command<Notificacion>(AbrirPopupNotificacion);

        public NotificacionesModeloVista()
        {
        }

        public override async Task LoadDataAsync()
        {
            await base.LoadDataAsync();
            await CargarListaNotificacionesAsync();
        }

        private void AbrirPopupNotificacion(Notificacion notificacion)
        {
        }

        public IAsyncCommand CommandCargarMasListaNotificaciones => new AsyncCommand(CargarMasListaNotificaciones);

        /// <summary>
        /// The mode is read once per load, so a change of Ajustes.BDActivada takes effect on the
        /// next call.
        /// </summary>
        private async Task CargarListaNotificacionesAsync()
        {
            if (Ajustes.BDActivada)
            {
                await CargarListaNotificacionesAsyncOffline();
            }
            else
            {
                await CargarListaNotificacionesAsyncOnline();
            }
        }

        private async Task CargarListaNotificacionesAsyncOffline()
        {
            ServicioNotificacion servicioNotificacion = new ServicioNotificacion();
            Pagina = 0;
            ListaNotificaciones = new ObservableCollectionFast<Notificacion>();
            CargandoListaNotificaciones = true;
            try
            {
                // Both service calls are started before either is awaited, so the count and the
                // first page are fetched concurrently.
                var getNumNotifciaciones = servicioNotificacion.ObtenerNumeroNotificaciones();
                var listaNotificacionesTask = servicioNotificacion.ObtenerPaginaNotificaciones(Pagina, NumeroElementosPorPagina);
                NumeroTotalNotificaciones = await getNumNotifciaciones;
                IEnumerable<Notificacion> listaNotificaciones = await listaNotificacionesTask;
                if (listaNotificaciones != null && listaNotificaciones.Any())
                {
                    // Items are shown in ascending FechaRecibida order. They are marked read only
                    // after they have been put in the list.
                    ListaNotificaciones = new ObservableCollectionFast<Notificacion>(listaNotificaciones.OrderBy(notificacion => notificacion.FechaRecibida));
                    await servicioNotificacion.MarcarNotificacionesComoLeidas();
                }
            }
            catch (Exception ex)
            {

                TratarExcepcion(ex, "Error al cargar la lista de Notificaciones");

            }
            finally
            {
                // Runs after a failure too. The list was reset to empty at the start, so a failed
                // load leaves ListaNotificacionesVacia true.
                ListaNotificacionesVacia = ListaNotificaciones == null || ListaNotificaciones.Count < 1;
            }

            CargandoListaNotificaciones = false;
        }

        private async Task CargarListaNotificacionesAsyncOnline()
        {
            ServicioNotificacion servicioNotificacion = new ServicioNotificacion();
            Pagina = 0;
            ListaNotificaciones = new ObservableCollectionFast<Notificacion>();
            CargandoListaNotificaciones = true;
            try
            {
                DateTime fecha = UtilidadesFecha.ObtenerFechaActual();
                List<Notificacion> listaNotificaciones = await servicioNotificacion.ObtenerNotificacionesNoLeidasServidor(null);
                NumeroTotalNotificaciones = listaNotificaciones.Count;
                if (listaNotificaciones != null && listaNotificaciones.Any())
                {
                    ListaNotificaciones = new ObservableCollectionFast<Notificacion>(listaNotificaciones.OrderBy(notificacion => notificacion.FechaRecibida));
                    if (Ajustes.BDActivada)
                    {
                        await servicioNotificacion.MarcarNotificacionesComoLeidas();
                    }
                    else
                    {
                        // Each item's FechaRecibida is set to a normalized current date for the
                        // call to NotificacionAppRecibida. It is then overwritten with the plain
                        // current time for display.
                        foreach (var notificacion in ListaNotificaciones)
                        {
                            notificacion.FechaRecibida = UtilidadesPersistencia.NormalizarFecha(UtilidadesFecha.ObtenerFechaActual());
                            await servicioNotificacion.NotificacionAppRecibida(notificacion);
                            notificacion.FechaRecibida = UtilidadesFecha.ObtenerFechaActual();
                        }


                    }
                }
            }
            catch (Exception ex)
            {

                TratarExcepcion(ex, "Error al cargar la lista de Notificaciones");

            }
            finally
            {
                ListaNotificacionesVacia = ListaNotificaciones == null || ListaNotificaciones.Count < 1;
            }

            CargandoListaNotificaciones = false;
        }

        /// <summary>
        /// Extra pages are loaded only in local mode; in server mode the command does nothing.
        /// </summary>
        private async Task CargarMasListaNotificaciones()
        {
            if (Ajustes.BDActivada)
            {
                await CargarMasListaNotificacionesOffline();
            }
        }

        private async Task CargarMasListaNotificacionesOffline()
        {
            // Paging continues only after at least one full page has loaded and fewer items are
            // held than the total. For example, with 50 per page and a total of 120, page 1 loads
            // when 50 are held and page 2 when 100 are held, after which 120 stops further
            // requests.
            if (ListaNotificaciones.Count >= NumeroElementosPorPagina && ListaNotificaciones.Count < NumeroTotalNotificaciones)
            {
                ServicioNotificacion servicioNotificacion = new ServicioNotificacion();

                // Repeated scroll triggers while a page is loading are ignored rather than queued.
                if (!CargandoListaNotificaciones)
                {
                    CargandoListaNotificaciones = true;
                    try
                    {
                        List<Notificacion> listaNotificacionesTask = await servicioNotificacion.ObtenerPaginaNotificaciones(Pagina + 1, NumeroElementosPorPagina);


                        if (listaNotificacionesTask.Count > 0)
                        {
                            // The index advances only when the page returned items, so an empty
                            // page is requested again next time. New items are appended as
                            // returned, without re-sorting.
                            Pagina++;
                            ListaNotificaciones.AddRange(listaNotificacionesTask);
                        }
                    }
                    catch (Exception ex)
                    {
                        TratarExcepcion(ex, "Error al cargar más la lista de Notificaciones");
                    }

                    CargandoListaNotificaciones = false;
                }
            }
        }
    }
}
