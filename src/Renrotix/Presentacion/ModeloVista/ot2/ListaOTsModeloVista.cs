/*
 * View model for a paged list of work orders, called OTs here, fetched from the server with
 * persisted filters and sort order, plus bulk assignment of the selected orders. Changing Filtros
 * or Ordenacion saves the value to Ajustes and restarts the load at page 0. Scrolling appends
 * later pages. Each order is wrapped in an InterfazOT that is given ListaOTsOTSeleccionada, the
 * callback that recounts the selection and refreshes the counter text. Assignment asks for
 * confirmation, checks connectivity and applies the single-order-in-execution rule, then assigns
 * the orders with bounded concurrency.
 */
using RenleZa.Nucleo;
using RenleZa.Nucleo.Elementos;
using RenleZa.Nucleo.Modelo.ot2;
using RenleZa.Nucleo.Utilidades;
using RenleZa.Negocio.Servicio.ot2;
using RenleZa.Presentacion.Vista.Elemento;
using RenleZa.Presentacion.Vista.ot2;
using RenleZa.Presentacion.Interfaz.ot2;
using System.Diagnostics;
using System.Windows.Input;
using Controls.UserDialogs.Maui;
using Microsoft.Maui.Controls;
using MoreLinq;
using Application = Microsoft.Maui.Controls.Application;
using RenleZa.Recursos.Diccionario;
using Utilidades = RenleZa.Nucleo.Utilidades;

namespace RenleZa.Presentacion.ModeloVista.ot2;

public class ListaOTsModeloVista : BaseModeloVista
{
    /// <summary>
    /// Page size for both the first load and each later page.
    /// </summary>
    private readonly int NumeroElementosPorPagina = 20;

    /// <summary>
    /// Zero-based index of the last page loaded; reset to 0 on every full load and increased only
    /// when a later page returns items.
    /// </summary>
    private int Pagina = 0;

    /// <summary>
    /// Shared switch that makes ListaOTsOTSeleccionada skip its recount while code changes several
    /// selections and recounts once at the end.
    /// </summary>
    private bool ActualizarContadorOTsSeleccionadas = true;

    private bool _MostrarFiltroAlerta = true;
    private Dictionary<string, object> _Filtros;
    private List<OrdenListaOT>?_Ordenacion;

    /// <summary>
    /// Total matching orders reported by the server count call, not the number loaded so far.
    /// </summary>
    public int ElementosEncontrados = 0;
    public int ElementosSeleccionados = 0;
    private string _TextoContadorElementos;
    private bool _ListaOTsVacia;
    private bool _cargandoListaOTs;
    private bool _RecargandoListaOTs;
    private int _OTsPendientesAsignar;
    private int _OTsAsignadas;
    private ObservableCollectionFast<InterfazOT> _ListaOTs;
    private bool _ModoSeleccion;

    /// <summary>
    /// Assigning this persists the filters to Ajustes and starts a fresh load without awaiting it,
    /// so any filter change, including one from the filter popup, reloads the list.
    /// </summary>
    public Dictionary<string, object>Filtros
    {
        get => _Filtros;
        set
        {
            SetValue(ref _Filtros, value);
            Ajustes.FiltrosListaOTs = value;
            CargarListaOTsAsync().SafeFireAndForget(false);
        }
    }
    public List<OrdenListaOT>Ordenacion
    {
        get => _Ordenacion;
        set
        {
            SetValue(ref _Ordenacion, value);
            Ajustes.OrdenListaOTs = value;
            CargarListaOTsAsync().SafeFireAndForget(false);
        }
    }
    public string TextoContadorElementos
    {
        get => _TextoContadorElementos;
        set => SetValue(ref _TextoContadorElementos, value);
    }
    public bool ListaOTsVacia
    {
        get => _ListaOTsVacia;
        set => SetValue(ref _ListaOTsVacia, value);
    }

    public bool CargandoListaOTs
    {
        get => _cargandoListaOTs;
        set => SetValue(ref _cargandoListaOTs, value);
    }

    public bool RecargandoListaOTs
    {
        get => _RecargandoListaOTs;
        set => SetValue(ref _RecargandoListaOTs, value);
    }

    public ObservableCollectionFast<InterfazOT> ListaOTs
    {
        get => _ListaOTs;
        set => SetValue(ref _ListaOTs, value);
    }

    public bool ModoSeleccion
    {
        get => _ModoSeleccion;
        set => SetValue(ref _ModoSeleccion, value);
    }

    public bool MostrarFiltroAlerta
    {
        get => _MostrarFiltroAlerta;
        set => SetValue(ref _MostrarFiltroAlerta, value);
    }

    /// <summary>
    /// Defaults are built only when no filters are persisted yet. A predefined date preference
    /// takes precedence over explicit from/to dates, so the two are never added together.
    /// </summary>
    public ListaOTsModeloVista()
    {
        if (Ajustes.FiltrosListaOTs == null)
        {
            Ajustes.FiltrosListaOTs = new Dictionary<string, object>
            {
                // Añadir filtro de estado por defecto.
                { "estado_ot", PopupFiltrosModeloVista.valor_estado_agrupado_en_curso },
                { "asignable", true },
            };
            //Añadimos el inmueble por defecto si existe
            if (Ajustes.Preferencias.InmuebleFiltroPorDefecto != null)
            {
                Ajustes.FiltrosListaOTs.Add("id_espacio_zona", Ajustes.Preferencias.InmuebleFiltroPorDefecto.Id);
                Ajustes.FiltrosListaOTs.Add("nombre_referencia_espacio_zona", Ajustes.Preferencias.InmuebleFiltroPorDefecto.NombreIdentificador);
            }
            //Añadimos la fecha por defecto si existe
            if (Ajustes.Preferencias.FechaVisualizacion != null)
            {
                Ajustes.FiltrosListaOTs.Add("fecha_predefinida", Ajustes.Preferencias.FechaVisualizacion.Id);
            }
            else
            {
                // Añadimos filtros de las fechas si no hay preferencia
                if (Ajustes.Preferencias.FechaVisualizacionDesde != null)
                    Ajustes.FiltrosListaOTs.Add("fecha_prevista_desde", Ajustes.Preferencias.FechaVisualizacionDesde);
                if (Ajustes.Preferencias.FechaVisualizacionHasta != null)
                    Ajustes.FiltrosListaOTs.Add("fecha_prevista_hasta", Ajustes.Preferencias.FechaVisualizacionHasta);
            }
        }
        if (Ajustes.OrdenListaOTs == null)
        {
            Ajustes.OrdenListaOTs = new List<OrdenListaOT>();
        }
        // Goes through the property setter, so constructing the view model already starts a load;
        // the sort order is written to the backing field so a second load is not started.
        Filtros = Ajustes.FiltrosListaOTs;
        _Ordenacion = Ajustes.OrdenListaOTs;

        // The alert marker shows only when filters exist and they are not the default set.
        MostrarFiltroAlerta = Ajustes.FiltrosListaOTs.Count > 0 && ! PopupFiltrosModeloVista.filtrosPorDefecto(Ajustes.FiltrosListaOTs);
    }

    public override async Task LoadDataAsync()
    {
        // The load is tied to the view's cancellation token, so leaving the view cancels the
        // pending calls.
        await CargarListaOTsAsync().CheckFire(VistaCancellationToken);
    }

    private void MarcarFiltroAlerta(bool value)
    {
        this.MostrarFiltroAlerta = value;
    }
    /// <summary>
    /// Each getter builds a new command instance on every read.
    /// </summary>
    public ICommand CommandAbrirVistaPopupFiltros => new Command(AbrirPopupFiltros);
    public ICommand CommandAbrirVistaPopupOrden => new Command(AbrirPopupOrden);
    public IAsyncCommand<InterfazOT> CommandAbrirFichaOT => new AsyncCommand<InterfazOT>(AbrirFichaOT);
    public IAsyncCommand CommandRecargarListaOTs => new AsyncCommand(() => CargarListaOTsAsync(true));
    public IAsyncCommand CommandCargarMasListaOTs => new AsyncCommand(CargarMasListaOTs);
    public IAsyncCommand CommandAsignarOTsSeleccionada => new AsyncCommand(AsignarOTsSeleccionadas);
    public ICommand CommandSeleccionarTodasLasOTs => new Command(SeleccionarTodasLasOTs);

    private void AbrirPopupFiltros()
    {
        // CanClick/DisableClick/EnableClick block repeated taps, and the check on the modal stack
        // stops the same popup being opened twice.
        if (CanClick() && ! UtilidadesPresentacion.PaginaModalEstaEnTop(typeof(PopupFiltrosVista)))
        {
            try
            {
                DisableClick();

                // The popup reads and writes through the Filtros property, so applying filters
                // there persists them and triggers a reload; MarcarFiltroAlerta lets it update the
                // alert marker.
                BasePopup.PushPopup(
                    new PopupFiltrosVista(
                        true,
                        new Interfaz<Dictionary<string, object>>(
                            get: () => Filtros,
                            set: (value) => Filtros = value
                        ),
                        MarcarEmbudoAlerta: MarcarFiltroAlerta,
                        esOnline: true
                    )
                );
            }
            catch (Exception e)
            {
                TratarExcepcion(e, "Error al abrir PopupFiltrosVista.");
            }
            finally
            {
                EnableClick();
            }
        }
    }

    private void AbrirPopupOrden()
    {
        if (CanClick() && ! UtilidadesPresentacion.PaginaModalEstaEnTop(typeof(PopupOrdenVista)))
        {
            try
            {
                DisableClick();

                // Same pattern as the filter popup: writing through Ordenacion persists the order
                // and reloads.
                BasePopup.PushPopup(new PopupOrdenVista(
                    true,
                    new Interfaz<List<OrdenListaOT>>(
                        get: () => Ordenacion,
                        set: (value) => Ordenacion = value
                    )));
            }
            catch (Exception e)
            {
                TratarExcepcion(e, "Error al abrir PopupOrdenVista.");
            }
            finally
            {
                EnableClick();
            }
        }
    }

    private async Task AbrirFichaOT(InterfazOT interfazOT)
    {

        // Skipped when an order detail page is already on top, so the same page is not pushed
        // twice.
        if (CanClick() && !UtilidadesPresentacion.PaginaEstaEnTop(typeof(FichaOTVista)))
        {
            try
            {
                DisableClick();
                await Application.Current.MainPage.Navigation.PushAsync(new FichaOTVista(interfazOT));

            }
            catch (Exception e)
            {
                TratarExcepcion(e, "Error al abrir FichaOTVista.");
            }
            finally
            {
                EnableClick();
            }
        }
    }

    private async Task CargarListaOTsAsync(bool recargando = false)
    {
        Utilidades.Log.i("Inicio proceso de cargar lista de OTs.");
        var timer = new Stopwatch();
        timer.Start();

        var servicioOT = new ServicioOT();;


        // A full load always restarts paging from the first page.
        Pagina = 0;

        // A refresh keeps the current items on screen and clears the selection state. A normal
        // load empties the list at once and shows the loading indicator.
        if (recargando)
        {
            RecargandoListaOTs = true;
            
            //Vaciamos la lista de seleccionados
            ElementosSeleccionados = 0;
            ModoSeleccion = false;
            ActualizarTextoContadorOTs();
        }
        else
        {
            ListaOTs = new ObservableCollectionFast<InterfazOT>();
            CargandoListaOTs = true;
        }

        try
        {
            // Both server calls are started before either is awaited, so the total count and the
            // first page are requested at the same time.
            var numeroOTsTotalTask = servicioOT.ObtenerNumeroOTsServidor(
                Filtros,
                Ordenacion?.ToList()
            );
            var listaOTsTask = servicioOT.ObtenerPaginaOTsServidor(
                pagina: Pagina,
                numeroElementosPorPagina: NumeroElementosPorPagina,
                Filtros,
                Ordenacion?.ToList()
            );
            int numeroOTsTotal = await numeroOTsTotalTask.CheckFire(VistaCancellationToken);
            var listaOTs = await listaOTsTask.CheckFire(VistaCancellationToken);

            // Assigned orders are checked against local storage only when the server version is at
            // least the one in VERSION_RENROTIX_12_6.
            if (UtilidadesSeguridad.ComprobarVersionRenrotixMayorIgual(Ajustes.VersionRenrotix,Constantes.VERSION_RENROTIX_12_6))
            {
                await servicioOT.ComprobarOTsAsignadasYEliminarOGuardarLocal(listaOTs).CheckFire(VistaCancellationToken);
            }

            ElementosEncontrados = numeroOTsTotal;
            // Each order is wrapped with ListaOTsOTSeleccionada as its selection callback, which
            // keeps the selected counter in step with the items.
            ListaOTs = new ObservableCollectionFast<InterfazOT>(
                listaOTs.Select(ot => new InterfazOT(ot, ListaOTsOTSeleccionada)));

            ModoSeleccion = false;
            ActualizarTextoContadorOTs();

            ListaOTsVacia = ListaOTs == null || ListaOTs.Count < 1;
        }
        catch (Exception e) when (e is not OperationCanceledException)
        {
            TratarExcepcion(e, "Error al cargar la lista de OTs");
        }
        finally
        {
            // Recomputed in finally so the empty-state view is right even after a failed load.
            ListaOTsVacia = ListaOTs == null || ListaOTs.Count < 1;
            RecargandoListaOTs = CargandoListaOTs = false;
            timer.Stop();
            Utilidades.Log.i("Proceso de cargar lista de OTs terminado en " + timer.Elapsed.TotalSeconds + "s.");
        }
    }

    private async Task CargarMasListaOTs()
    {

        // Ignored while any load is running, so scroll events during a load do not request
        // overlapping pages.
        if (RecargandoListaOTs || CargandoListaOTs) return;

        Utilidades.Log.i("Inicio proceso de cargar más lista de OTs.");
        var timer = new Stopwatch();
        timer.Start();

        var servicioOT = new ServicioOT();

        try
        {
            // More pages are requested only when at least one full page is loaded and fewer items
            // are held than the server total. Example with 20 per page and 45 found: 20 loads page
            // 1 (40), then page 2 (45), and then no further requests are made.
            if (ListaOTs.Count >= NumeroElementosPorPagina && ListaOTs.Count < ElementosEncontrados && !RecargandoListaOTs && !CargandoListaOTs)
            {
                CargandoListaOTs = true;

                List<OT> listaOTs = await servicioOT.ObtenerPaginaOTsServidor(
                    pagina: Pagina + 1,
                    numeroElementosPorPagina: NumeroElementosPorPagina,
                    Filtros,
                    Ordenacion)
                    .CheckFire(VistaCancellationToken);

                if (listaOTs.Count > 0)
                {
                    if (UtilidadesSeguridad.ComprobarVersionRenrotixMayorIgual(Ajustes.VersionRenrotix, Constantes.VERSION_RENROTIX_12_6))
                    {
                        await servicioOT.ComprobarOTsAsignadasYEliminarOGuardarLocal(listaOTs).CheckFire(VistaCancellationToken);
                    }
                    
                    // Pagina advances only after a non-empty page, so an empty reply leaves the
                    // index as it was.
                    Pagina++;
                    ListaOTs.AddRange(listaOTs.Select(ot => new InterfazOT(ot, ListaOTsOTSeleccionada))); //Añadimos las OTs al final de la Lista.
                }
            }
        }
        catch (Exception e)
        {
            TratarExcepcion(e, "Error al cargar mas la lista de OTs");
            // After the shared handling the exception is thrown again to the command that called
            // this.
            throw;
        }
        finally
        {
            CargandoListaOTs = false;
            timer.Stop();
            Utilidades.Log.i("Proceso de cargar más lista de OTs terminado en " + timer.Elapsed.TotalSeconds + "s.");
        }
    }


    public int OTsPendientesAsignar
    {
        get => _OTsPendientesAsignar;
        set => SetValue(ref _OTsPendientesAsignar, value);
    }

    public int OTsAsignadas
    {
        get => _OTsAsignadas;
        set => SetValue(ref _OTsAsignadas, value);
    }
    private async Task AsignarOTsSeleccionadas()
    {
        var servicioOT = new ServicioOT();
        // The confirmation text includes the current number of selected orders.
        if (await UtilidadesDialogos.Pregunta(Traductor.Traducir("listaOTs.asignarOTs", [$"{ElementosSeleccionados}"])))
        {
            if (!await UtilidadesServicioWeb.HayConexionServidor())
            {
                await UtilidadesDialogos.AlertaAsync(Traductor.Traducir("listaOTs.error.asignarSinConexion"));
                return;
            }
            Utilidades.Log.v("Asignar OTs.");

            // The blocking loading dialog stays up for the whole assignment and is closed in
            // finally.
            var dialog = UserDialogs.Instance.Loading(
                        Traductor.Traducir("fichaOT.asignando"),
                        maskType: MaskType.Black,
                        show: true
            );


            try
            {
                var listaOTsSeleccionadas = ListaOTs.Where(interfazOT => interfazOT.Seleccionada).ToList();
                var pararOTsNuevas = false;

                var idsOTsEnEjecucionLocales = new List<long>();
                var idsOTsEnEjecucionNuevas = new List<long>();

                // Applies only to users with the rule for one order in execution. Selected orders
                // whose state id is 2 are counted with the locally held orders in execution.
                if(UtilidadesSeguridad.UsuarioTieneRegla(Constantes.REGLA_APP_OT_2_SOLO_UNA_OT_EN_EJECUCION)) {

                    idsOTsEnEjecucionLocales = await servicioOT.ObtenerIdsOTsEnEjecucion();

                    idsOTsEnEjecucionNuevas = listaOTsSeleccionadas
                        .Where(ot => ot.EstadoOT.Id.Equals(2L))
                        .Select(iOT => iOT.Id.Value)
                        .ToList();

                    // Triggers when at least one such order is selected and the combined total
                    // exceeds one. Example: 1 local and 1 selected gives 2, so the single-order
                    // message is shown; 0 local and 2 selected shows the plural message; 0 local
                    // and 1 selected passes.
                    if(idsOTsEnEjecucionNuevas.Count > 0 && idsOTsEnEjecucionLocales.Count + idsOTsEnEjecucionNuevas.Count > 1)
                    {
                        if(idsOTsEnEjecucionNuevas.Count == 1)
                        {
                            await UtilidadesDialogos.AlertaAsync(Traductor.Traducir("mensajes.ot.OTEnEjecucionSeleccionadaConOTEnEjecucionLocal"));
                        } else
                        {
                            await UtilidadesDialogos.AlertaAsync(Traductor.Traducir("mensajes.ot.masDeUnaOTEnEjecucionSeleccionada"));
                        }
                        pararOTsNuevas = true;
                    }
                }
                // When the rule triggered, orders are assigned without generating the in-execution
                // time record.
                await AsignarObtenerOTsServidorYGuardarLocal(listaOTsSeleccionadas, !pararOTsNuevas);

                if(pararOTsNuevas)
                {
                    // Those orders are then stopped and read back from local storage, and each
                    // matching list item is refreshed with its stored state.
                    await servicioOT.PararYActualizarOTs(idsOTsEnEjecucionNuevas);
                    // Each order is read back and its item refreshed before the loading dialog
                    // ends.
                    foreach (long idOT in idsOTsEnEjecucionNuevas)
                    {
                        OT? ot = await servicioOT.ObtenerOTLocal(idOT);
                        if (ot != null)
                            listaOTsSeleccionadas.Find(iOT => iOT.Id.Equals(ot.Id))?.SetOT(ot);
                    }
                }
            }
            catch (Exception ex)
            {
                await TratarExcepcionAsync(ex, "Ha ocurrido un error al actualizar la asignación de OTs.");              
            }
            finally
            {
                dialog.Dispose();
            }
        }
    }

    /// <summary>
    /// Assigns every selected order with at most NumeroConcurrenciaOTs calls in flight, then
    /// collects success or failure per order by its index in the input list. One failing order does
    /// not stop the others.
    /// </summary>
    private async Task AsignarObtenerOTsServidorYGuardarLocal(List<InterfazOT> listaOTsSeleccionadas, bool generarRegistroHoraOTEnEjecucion)
    {
        var servicioOT = new ServicioOT();

        Utilidades.Log.i("**************************************************************************************************************************");
        Utilidades.Log.i("Inicio proceso de asignar OTs.");
        var timer = new Stopwatch();
        timer.Start();

        //Listado de Ids de las OTs que se han asignado correctamente
        List<long> otsAsignadaCorrectamente = new ();

        //Listado de Ids y las OTs que se han asignado con errores con su error
        List<(long Id, Exception Exception)> otsNoAsignadasConErrores = new ();

        // Progress counters for the run, reset before any call starts.
        OTsPendientesAsignar = listaOTsSeleccionadas.Count();
        OTsAsignadas = 0;

        // A single server date is fetched once and shared by every assignment in the run.
        DateTime fecha = await servicioOT.ObtenerYComprobarFechaActualServidor();

        Utilidades.Log.i("Número de OTs para asignar = " + listaOTsSeleccionadas.Count() + ".");

        int concurrencia = RenleZa.Nucleo.Ajustes.NumeroConcurrenciaOTs;

        // asignarOTsTasks keeps every task in input order for the result pass. tasks holds only
        // those still running, for throttling.
        var asignarOTsTasks = new List<Task>();
        var tasks = new List<Task>();
        for (int index = 0; index < listaOTsSeleccionadas.Count(); index++)
        {
            var ot = listaOTsSeleccionadas[index];
            var task = AsignarOT(ot, fecha, generarRegistroHoraOTEnEjecucion);
            tasks.Add(task);
            asignarOTsTasks.Add(task);
            // When the in-flight set reaches the limit, the loop waits for any one to finish and
            // removes it before starting the next. Example with a limit of 3 and 5 orders: orders
            // 4 and 5 each start only after an earlier one ends.
            if (tasks.Count == concurrencia)
            {
                var finishedTask = await Task.WhenAny(tasks);
                tasks.Remove(finishedTask);
            }

        }

        try
        {
            // Waits for the remaining tasks. Failures are read afterwards from each task's state,
            // not from this await.
            await Task.WhenAll(tasks);
        } catch (Exception e)
        {
        }

        // Index jot lines up each task with its order because both lists were filled in the same
        // order.
        for (int jot =0; jot< listaOTsSeleccionadas.Count(); jot++)
        {
            var task = asignarOTsTasks.ElementAt(jot);
            var idOT = listaOTsSeleccionadas.ElementAt(jot).Id.Value;
            if (task.IsFaulted)
            {
                try
                {
                    if (task.Exception.InnerException is ElneTia)
                    {
                        var mensaje = task.Exception.InnerException.Message;
                    }
                    else
                    {
                        var mensaje = Traductor.Traducir("general.errorInterno");
                    }
                } finally
                {
                    Log.e("Ha ocurrido un error al asignar y guardar una ot en local.", task.Exception.InnerException);
                    // Every failure is logged and recorded with its order id.
                    otsNoAsignadasConErrores.Add(new (idOT, task.Exception.InnerException));
                }
            }
            else
            {
                otsAsignadaCorrectamente.Add(
                    idOT
                );
            }
        }

        Utilidades.Log.i("Número de OTs asignadas correctamente " + otsAsignadaCorrectamente.Count() + ".");

        Utilidades.Log.i("Número de OTs asignadas con errores " + otsNoAsignadasConErrores.Count() + ".");

        // Only the first failed task's exception is shown to the user.
        if(asignarOTsTasks.Any(task => task.IsFaulted))
        {
            var task = asignarOTsTasks.FirstOrDefault(task => task.IsFaulted);
            await TratarExcepcionAsync(task.Exception.InnerException, "Error al cargar mas la lista de OTs");
        }

        timer.Stop();
        Utilidades.Log.i("Proceso de asignar OTs terminado en " + timer.Elapsed.TotalSeconds + "s.");
        Utilidades.Log.i("**************************************************************************************************************************");

        // AsignarOT deselects the orders that succeeded, so the recount leaves only the failed
        // ones selected, and selection mode stays on when any failed.
        ElementosSeleccionados = ListaOTs.Count(ot => ot.Seleccionada);
        ModoSeleccion = ElementosSeleccionados > 0;
        ActualizarTextoContadorOTs();
    }
    /// <summary>
    /// Assigns one order on the server and stores it locally. If that call throws, nothing below
    /// runs, so the item stays selected and keeps its old data.
    /// </summary>
    private async Task AsignarOT(InterfazOT interfazOT, DateTime fecha, bool generarRegistroHoraOTEnEjecucion)
    {
        var servicioOT = new ServicioOT();
        var servicioGenerico = new Negocio.Servicio.ServicioGenericos();

        OT ot = interfazOT.GetOT();

        ot = await servicioOT.AsignarYBloquearOTServidorYGuardarLocal(ot, fecha, generarRegistroHoraOTEnEjecucion);

        // The per-item callback is suppressed while the item is deselected. The recount below
        // updates the counter without leaving selection mode during the run.
        ActualizarContadorOTsSeleccionadas = false;
        interfazOT.Seleccionada = false;
        ActualizarContadorOTsSeleccionadas = true;

        ElementosSeleccionados = ListaOTs.Count(ot => ot.Seleccionada);
        ActualizarTextoContadorOTs();

        // The item takes the order returned by the server after the counters are updated.
        interfazOT.SetOT(ot);
    }

    /// <summary>
    /// Called by the items; ignores its argument and recounts selected items from the whole list,
    /// unless a bulk change has suppressed it.
    /// </summary>
    public void ListaOTsOTSeleccionada(bool otSeleccionada)
    {
        if (ActualizarContadorOTsSeleccionadas)
        {   
            ElementosSeleccionados = ListaOTs.Count(ot => ot.Seleccionada);
            ModoSeleccion = ElementosSeleccionados > 0;
            ActualizarTextoContadorOTs();
        }
    }

    private void SeleccionarTodasLasOTs()
    {
        ActualizarContadorOTsSeleccionadas = false;

        // Works as a toggle over assignable orders only. If every assignable order is already
        // selected, all of them are deselected; otherwise all are selected. Example: 3 assignable
        // with 2 selected gives false here, so all 3 become selected.
        var todasSeleccionadas = !ListaOTs.ToList().Exists(ot => !ot.Seleccionada && ot.Asignable);

        // Orders that are not assignable keep their current selection.
        ListaOTs?.Where(interfazOT => interfazOT.Asignable).ForEach(interfazOT => interfazOT.Seleccionada = !todasSeleccionadas);

        ElementosSeleccionados = ListaOTs.Count(ot => ot.Seleccionada);
        ModoSeleccion = ElementosSeleccionados > 0;

        // The switch is turned back on before the single text refresh at the end.
        ActualizarContadorOTsSeleccionadas = true;
        ActualizarTextoContadorOTs();
    }

    /// <summary>
    /// In selection mode the text shows selected out of found. Otherwise it shows the found count,
    /// or null when the server reported zero.
    /// </summary>
    private void ActualizarTextoContadorOTs()
    {
        if (ModoSeleccion)
        {
            TextoContadorElementos = Traductor.Traducir("listaOTs.elementosSeleccionados", $"{ElementosSeleccionados}", $"{ElementosEncontrados}");
        }
        else
            TextoContadorElementos = (ElementosEncontrados > 0) ? Traductor.Traducir("listaOTs.elementosEncontrados",$"{ElementosEncontrados}") : null;
    }
}
