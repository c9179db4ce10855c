/*
 * Drives the main page. It runs the app data refresh, which downloads reference catalogs and
 * synchronizes assigned OTs, and it shows progress through a loading flag and text. It also keeps
 * the unread notification count and the pending-sync flag current, and turns scanned QR codes into
 * object, space or zone popups. CargarDatosApp is the central path, reached from LoadDataAsync or
 * the refresh command: PreActualizarDatosApp, push setup, catalog downloads chosen by server
 * version, and AsignacionOTs run in that order. A failure in any of these stops the refresh.
 * Progress reaches the UI through counter properties whose setters rebuild TextoCargando, and
 * writes to TextoCargando go one at a time through a one-slot semaphore. MostrarCargando gates the
 * refresh command, so CargarDatosApp clears it before each of its returns.
 */
using ContextoAjustesUtilidad = Renrotix.Nucleo.Ajustes;
using Renrotix.Presentacion.Vista;
using Renrotix.Recursos.Diccionario;
using Renrotix.ServicioWeb.ModeloJson.ot2;
using Renrotix.Nucleo;
using Renrotix.Nucleo.Utilidades;
using Renrotix.Negocio.Servicio;
using System.Diagnostics;
using Renrotix.Nucleo.Elementos;
using Renrotix.Presentacion.Vista.ot2;
using Renrotix.Presentacion.Vista.ot2.FichaOT;
using Renrotix.Nucleo.Modelo;
using Renrotix.Nucleo.Modelo.ot2;
using Renrotix.Negocio.Servicio.ot2;
using Renrotix.Nucleo.Componentes;
using Renrotix.Presentacion.Vista.Elemento;
using Newtonsoft.Json;

namespace Renrotix.Presentacion.ModeloVista
{
    /// <summary>
    /// Lifecycle hooks (OnStart, OnResume, LoadDataAsync) start the background refreshes. The
    /// command properties are the page's entry points for navigation, refresh, notifications and QR
    /// reading.
    /// </summary>
    public class PaginaPrincipalModeloVista : BaseModeloVista
    {
        #region PROPIEDADES GENERALES

        private bool _MostrarCargando;
        /// <summary>
        /// Also raises a change for CommandActualizarDatosApp, because that command's can-execute
        /// delegate reads this flag and the property builds a new command on each read. Re-reading
        /// it lets a binding pick up the new enabled state. Turning the flag off also clears the
        /// loading text.
        /// </summary>
        public bool MostrarCargando
        {
            get { return _MostrarCargando; }
            set
            {
                SetValue(ref _MostrarCargando, value);
                OnPropertyChanged("CommandActualizarDatosApp");

                if (!MostrarCargando)
                {
                    // Goes through the TextoCargando setter, so the clear waits its turn on the
                    // semaphore like any other text update.
                    TextoCargando = null;
                }
            }
        }

        /// <summary>
        /// Set during CargarDatosApp from the advanced QR reading functionality token. It stays
        /// false until the refresh reaches that step, and also if the refresh stops earlier.
        /// </summary>
        private bool _MostrarToolbarItemQR;
        public bool MostrarToolbarItemQR
        {
            get { return _MostrarToolbarItemQR; }
            set { SetValue(ref _MostrarToolbarItemQR, value); }
        }

        private string _TextoCargando;

        /// <summary>
        /// Allows only one ActualizarTextoCargando write at a time. Each write holds the slot for
        /// 100 ms, so a text stays visible at least that long before the next waiting write lands.
        /// </summary>
        private SemaphoreSlim SemaforoActualizarTextoCargando = new(1, 1);

        /// <summary>
        /// The setter does not store the value itself. It starts ActualizarTextoCargando without
        /// awaiting it, so a read right after a set can still return the previous text until the
        /// queued write gets the semaphore.
        /// </summary>
        public string TextoCargando
        {
            get { return _TextoCargando; }
            set
            {
                _ = ActualizarTextoCargando(value).SafeFireAndForget();
            }
        }

        /// <summary>
        /// Writes through SetValue inside the semaphore, then waits 100 ms before releasing. The
        /// release is in finally, so an exception during the write still frees the slot for later
        /// updates.
        /// </summary>
        private async Task ActualizarTextoCargando(string texto)
        {
            await SemaforoActualizarTextoCargando.WaitAsync();

            try
            {
                SetValue(ref _TextoCargando, texto);
                await Task.Delay(100);
            }
            finally
            {
                SemaforoActualizarTextoCargando.Release();
            }
        }

        /// <summary>
        /// Filled first from the cache in PreActualizarDatosApp and later handed again to
        /// CargarImagenCacheServidor during the catalog step. Both calls reach it through getter
        /// and setter lambdas rather than the field.
        /// </summary>
        private ImageSource _ImagenCabecera;

        public ImageSource ImagenCabecera
        {
            get { return _ImagenCabecera; }
            set { SetValue(ref _ImagenCabecera, value); }
        }

        /// <summary>
        /// Refreshed by CargarOTsPendientesSincronizar on start, on resume, inside AsignacionOTs
        /// and in the finally after the assignment step. AsignacionOTs reads it to decide whether
        /// to upload pending changes before fetching the assignment.
        /// </summary>
        private bool _OTsPendientesDeSincronizar;

        public bool OTsPendientesDeSincronizar
        {
            get { return _OTsPendientesDeSincronizar; }
            set { SetValue(ref _OTsPendientesDeSincronizar, value); }
        }

        /// <summary>
        /// Set by ContarNotificacionesNoLeidas, either from the local database count or from the
        /// size of the server's unread list.
        /// </summary>
        private int _NumeroNotificaciones;

        public int NumeroNotificaciones
        {
            get { return _NumeroNotificaciones; }
            set { SetValue(ref _NumeroNotificaciones, value); }
        }

        /// <summary>
        /// Counters for uploading pending changes, exposed to ServicioOT through
        /// Interfaz&lt;int&gt; pairs in AsignacionOTs. Unlike the download, update and delete
        /// counters, their setters do not touch TextoCargando.
        /// </summary>
        private int _OTsPendientesActualizar;
        public int OTsPendientesActualizar
        {
            get { return _OTsPendientesActualizar; }
            set { SetValue(ref _OTsPendientesActualizar, value); }
        }

        private int _OTsActualizadas;
        public int OTsActualizadas
        {
            get { return _OTsActualizadas; }
            set { SetValue(ref _OTsActualizadas, value); }
        }

        /// <summary>
        /// The download, update and delete counters come in pending/done pairs. Each setter
        /// rebuilds the same progress text from both values of its pair, done first and pending
        /// second. Example: with OTsPendientesObtenerNuevas at 10, setting OTsObtenidasNuevas to 3
        /// formats descargandoContador with "3" and "10".
        /// </summary>
        private int _OTsPendientesObtenerNuevas;
        public int OTsPendientesObtenerNuevas
        {
            get { return _OTsPendientesObtenerNuevas; }
            set
            {
                SetValue(ref _OTsPendientesObtenerNuevas, value);
                // Reads the partner counter's current value, so the text always shows the latest
                // value of both members, whichever was set last.
                TextoCargando = Traductor.Traducir("paginaPrincipal.procesoAsignacionOTs.descargandoContador", OTsObtenidasNuevas.ToString(), value.ToString());
            }
        }

        private int _OTsObtenidasNuevas;
        public int OTsObtenidasNuevas
        {
            get { return _OTsObtenidasNuevas; }
            set
            {
                SetValue(ref _OTsObtenidasNuevas, value);
                TextoCargando = Traductor.Traducir("paginaPrincipal.procesoAsignacionOTs.descargandoContador", value.ToString(), OTsPendientesObtenerNuevas.ToString());
            }
        }

        /// <summary>
        /// Pair used while fetching the OTs the assignment lists as updated, formatted with
        /// actualizandoContador.
        /// </summary>
        private int _OTsPendientesObtener;
        public int OTsPendientesObtener
        {
            get { return _OTsPendientesObtener; }
            set
            {
                SetValue(ref _OTsPendientesObtener, value);
                TextoCargando = Traductor.Traducir("paginaPrincipal.procesoAsignacionOTs.actualizandoContador", OTsObtenidas.ToString(), value.ToString());
            }
        }

        private int _OTsObtenidas;
        public int OTsObtenidas
        {
            get { return _OTsObtenidas; }
            set
            {
                SetValue(ref _OTsObtenidas, value);
                TextoCargando = Traductor.Traducir("paginaPrincipal.procesoAsignacionOTs.actualizandoContador", value.ToString(), OTsPendientesObtener.ToString());
            }
        }

        /// <summary>
        /// Pair used while removing the local OTs the assignment lists for deletion, formatted with
        /// eliminandoContador.
        /// </summary>
        private int _OTsPendientesEliminar;
        public int OTsPendientesEliminar
        {
            get { return _OTsPendientesEliminar; }
            set
            {
                SetValue(ref _OTsPendientesEliminar, value);
                TextoCargando = Traductor.Traducir("paginaPrincipal.procesoAsignacionOTs.eliminandoContador", OTsEliminadas.ToString(), value.ToString());
            }
        }

        private int _OTsEliminadas;
        public int OTsEliminadas
        {
            get { return _OTsEliminadas; }
            set
            {
                SetValue(ref _OTsEliminadas, value);
                TextoCargando = Traductor.Traducir("paginaPrincipal.procesoAsignacionOTs.eliminandoContador", value.ToString(), OTsPendientesEliminar.ToString());
            }
        }

        /// <summary>
        /// Uses a fresh ServicioOT each call. It is called after every phase that can change local
        /// pending state, so the flag follows the local data.
        /// </summary>
        private async Task CargarOTsPendientesSincronizar()
        {
            OTsPendientesDeSincronizar = await new ServicioOT().ExistenOTsPendientesDeSincronizarLocal();
        }

        #endregion

        #region COMANDOS

        /// <summary>
        /// Each command property returns a new AsyncCommand on every read, not a cached instance.
        /// </summary>
        public IAsyncCommand CommandAbrirVistaBuscar => new AsyncCommand(AbrirVistaBuscar);

        public IAsyncCommand CommandAbrirVistaMisOts => new AsyncCommand(AbrirVistaMisOts);

        /// <summary>
        /// Runs CargarDatosApp with actualizar true. It stays disabled while MostrarCargando is
        /// true, which, with the extra change notification raised by MostrarCargando, keeps a
        /// second refresh from starting while one is running.
        /// </summary>
        public IAsyncCommand CommandActualizarDatosApp => new AsyncCommand(() => CargarDatosApp(true), () => !MostrarCargando);

        public IAsyncCommand CommandNotificaciones => new AsyncCommand(AbrirPaginaNotificaciones);

        public IAsyncCommand CommandLeerQR => new AsyncCommand(LeerQR);

        #endregion
        #region CICLO DE VIDA

        /// <summary>
        /// Starts the pending-sync check and the unread count without awaiting them, so page
        /// startup does not wait on either.
        /// </summary>
        public override void OnStart()
        {
            base.OnStart();
            CargarOTsPendientesSincronizar()
              .SafeFireAndForget()
              .CheckFire(VistaCancellationToken);

            ContarNotificacionesNoLeidas()
              .SafeFireAndForget()
              .CheckFire(VistaCancellationToken);

        }

        /// <summary>
        /// Repeats the same two refreshes, so both indicators are brought up to date whenever the
        /// page resumes.
        /// </summary>
        public override void OnResume()
        {
            base.OnResume();

            CargarOTsPendientesSincronizar()
            .SafeFireAndForget()
            .CheckFire(VistaCancellationToken);

            ContarNotificacionesNoLeidas()
            .SafeFireAndForget()
            .CheckFire(VistaCancellationToken);

        }

        #endregion

        #region METODOS GENERALES

        /// <summary>
        /// Initial load path: the same full refresh as the command, with actualizar false.
        /// </summary>
        public override async Task LoadDataAsync()
        {
            await CargarDatosApp(false);
        }

        /// <summary>
        /// Returns true only when the server is reachable and both ObtenerDatosServidor and
        /// ValidarInformacionServidor finish without throwing. With no connection it shows a toast
        /// and returns false. An exception is passed to TratarExcepcionAsync and also returns
        /// false. In all three cases finally starts the side menu reload.
        /// </summary>
        private async Task<bool> PreActualizarDatosApp(bool actualizar)
        {
            ServicioGenericos servicioGeneral = new();
            ServicioDocumento servicioDocumento = new();
            ServicioSesion servicioSesion = new();

            ServicioUsuario servicioUsuario = new();

            //Obtenemos la imagen de la cabecera
            await Task.WhenAll(new List<Task>()
      {
        servicioDocumento.CargarImagenCache(() => ContextoAjustesUtilidad.IdImagenCabecera, () => ImagenCabecera, (imagen) => ImagenCabecera = imagen).CheckFire(VistaCancellationToken)
      }
            .ToList())
            .CheckFire(VistaCancellationToken);

            // The cached header image is loaded before the connectivity check and outside this
            // try. It is therefore shown even when offline, but an exception from it is not caught
            // here.
            try
            {

                // The server data call and the session validation run one after the other, and
                // only after reachability is confirmed.
                if (await UtilidadesServicioWeb.HayConexionServidor().CheckFire(VistaCancellationToken))
                {
                    await servicioGeneral.ObtenerDatosServidor();
                    await servicioSesion.ValidarInformacionServidor();
                    return true;
                }
                else
                {
                    UtilidadesDialogos.Toast(Traductor.Traducir("paginaPrincipal.error.actualizarSinConexion"));
                    return false;
                }
            }
            catch (Exception e)
            {
                await TratarExcepcionAsync(e, "Error en el las tareas previas al actualizar datos de App.");
                return false;
            }
            finally
            {
                // Fire-and-forget, so reloading the side menu never delays the result returned to
                // CargarDatosApp.
                UtilidadesPresentacion.RecargarMenuLateral().SafeFireAndForget().CheckFire(VistaCancellationToken);
            }
        }

        /// <summary>
        /// Runs the full refresh in phases: pre-checks, push setup, feature flags and catalog
        /// downloads, then OT assignment. Each phase catches its own exception, clears
        /// MostrarCargando and returns, so later phases run only when earlier ones succeeded. On
        /// success it logs the elapsed time, pauses one second, sends the push identifier without
        /// awaiting, and clears the loading flag.
        /// </summary>
        private async Task CargarDatosApp(bool actualizar)
        {
            // Set first, so the refresh command is disabled for the whole run.
            MostrarCargando = true;

            Log.i("Inicio proceso de actualizar Datos de APP.");
            Stopwatch timer = new();
            timer.Start();

            if (!await PreActualizarDatosApp(actualizar))
            {
                MostrarCargando = false;
                return;
            }

            ServicioGenericos servicioGeneral = new();
            ServicioUsuario servicioUsuario = new();
            ServicioTipoDocumento servicioTipoDocumento = new();
            ServicioTipoHora servicioTipoHora = new();
            ServicioDocumento servicioDocumento = new();
            ServicioNotificacion servicioNotificacion = new();
            ServicioRegistroLog servicioRegistroLog = new();
            ServicioEntidad servicioEntidad = new();
            ServicioTipoDatoSencillo servicioTipoDatoSencillo = new();
            ServicioTipoDato servicioTipoDato = new();
            ServicioValorTipoDato servicioValorTipoDato = new();

            ServicioPrioridad servicioPrioridad = new();
            ServicioSolicitudTipo servicioSolicitudTipo = new();
            ServicioTareaRealizacion servicioTareaRealizacion = new();
            ServicioOT servicioOT = new();
            ServicioEstadoFinalizacionOT servicioEstadoFinalizacionOT = new();
            ServicioOperario servicioOperario = new();
            ServicioOtSubestado servicioOtSubestado = new();

            // Progress text for the catalog phase. AsignacionOTs and the counter setters overwrite
            // it later.
            TextoCargando = Traductor.Traducir("paginaPrincipal.actualizarDatosApp.descargandoDatosApp");

            try
            {
                // A failed push setup stops the refresh before any catalog is downloaded.
                await NotificacionesPush.InicializarOneSignal();
            }
            catch (Exception ex)
            {
                MostrarCargando = false;
                await TratarExcepcionAsync(ex, "Error al inicializar OneSignal.");
                return;
            }

            try
            {

                if (UtilidadesSeguridad.UsuarioTieneTokenFuncionalidad(Constantes.TOKEN_FUNCIONALIDAD_LECTURA_QR_OBJETOS_AVANZADA))
                {
                    MostrarToolbarItemQR = true;
                }
                else
                {
                    MostrarToolbarItemQR = false;
                }

                // Uploading the log requires the local database to be enabled, the functionality
                // token, and EnviarLog set to true. A null EnviarLog counts as false.
                if (ContextoAjustesUtilidad.BDActivada && UtilidadesSeguridad.UsuarioTieneTokenFuncionalidad(Constantes.TOKEN_FUNCIONALIDAD_ENVIAR_LOG_SERVIDOR))
                {
                    if (ContextoAjustesUtilidad.EnviarLog ?? false)
                        await servicioRegistroLog.EnviarRegistroLogServidor();
                }


                // Servers at or above VERSION_RENROTIX_12_6 take the selective path, where a
                // catalog downloads only when SeTieneQueActualizar says so for its table. Older
                // servers take the else branch, which downloads a fixed set every time.
                if (UtilidadesSeguridad.ComprobarVersionRenrotixMayorIgual(ContextoAjustesUtilidad.VersionRenrotix, Constantes.VERSION_RENROTIX_12_6))
                {
                    // Fetched once, so every SeTieneQueActualizar check below compares against the
                    // same table data.
                    var datosTablas = await servicioEntidad.ObtenerDatosTablas().CheckFire(VistaCancellationToken);

                    // These tasks start as soon as they are created, so they already run while the
                    // table checks below are awaited one by one. Each check appends its download
                    // to the same list. EliminarAnteriores receives the current date minus 30 days
                    // as its cutoff.
                    List<Task> tasks = new()
          {
            servicioOT.ObtenerMargenErrorHoraServidor().CheckFire(VistaCancellationToken),
            ObtenerConstanteServicioTipoSolicitudDeOT().CheckFire(VistaCancellationToken),
            ObtenerConstanteTipoDocumentoPorDefecto().CheckFire(VistaCancellationToken),
            servicioUsuario.ObtenerInformacionUsuario().CheckFire(VistaCancellationToken),
            servicioDocumento.ObtenerTamanoMaximoFicheroServidor().CheckFire(VistaCancellationToken),
            servicioRegistroLog.EliminarAnteriores(UtilidadesFecha.ObtenerFechaActual().AddDays(-30))
              .CheckFire(VistaCancellationToken),
            servicioDocumento.CargarImagenCacheServidor(Constantes.NOMBRE_CONSTANTE_IMAGEN_CABECERA, () => ContextoAjustesUtilidad.IdImagenCabecera, (valorConsante) => ContextoAjustesUtilidad.IdImagenCabecera = valorConsante, () => ImagenCabecera, (imagen) => ImagenCabecera = imagen)
              .CheckFire(VistaCancellationToken)
          };

                    //Lo llamamos condicionalmente dependiendo de si requiere o no de Base de datos local
                    if (ContextoAjustesUtilidad.BDActivada)
                        tasks.Add(servicioNotificacion.DescargarNotificacionesServidor().CheckFire(VistaCancellationToken));

                    // The string passed is the table key looked up in datosTablas. A table that is
                    // not flagged gets no download task on this run.
                    if (await servicioEntidad.SeTieneQueActualizar("ESTADOFINALIZACIONOT", datosTablas))
                        tasks.Add(servicioEstadoFinalizacionOT.DescargarEstadoFinalizacionOT().CheckFire(VistaCancellationToken));

                    if (await servicioEntidad.SeTieneQueActualizar("TIPOPRIORIDADANS", datosTablas))
                        tasks.Add(servicioPrioridad.DescargarPrioridad().CheckFire(VistaCancellationToken));

                    if (await servicioEntidad.SeTieneQueActualizar("TIPOHORA", datosTablas))
                        tasks.Add(servicioTipoHora.DescargarTiposHora().CheckFire(VistaCancellationToken));

                    if (await servicioEntidad.SeTieneQueActualizar("TIPODOCUMENTO", datosTablas))
                        tasks.Add(servicioTipoDocumento.DescargarTiposDocumento().CheckFire(VistaCancellationToken));

                    if (await servicioEntidad.SeTieneQueActualizar("SOLICITUDTIPO", datosTablas))
                        tasks.Add(servicioSolicitudTipo.DescargarSolicitudTipos().CheckFire(VistaCancellationToken));

                    if (await servicioEntidad.SeTieneQueActualizar("OTTAREAREALIZACION", datosTablas))
                        tasks.Add(servicioTareaRealizacion.DescargarTareasRealizacion().CheckFire(VistaCancellationToken));

                    if (await servicioEntidad.SeTieneQueActualizar("OPERARIO", datosTablas))
                        tasks.Add(servicioOperario.DescargarOperarios().CheckFire(VistaCancellationToken));

                    // Subestados and the three data-type catalogs also need a functionality token.
                    // The token test comes first, so SeTieneQueActualizar is not even awaited
                    // without it.
                    if (UtilidadesSeguridad.UsuarioTieneTokenFuncionalidad(Constantes.TOKEN_FUNCIONALIDAD_SUBESTADO) &&
                        await servicioEntidad.SeTieneQueActualizar("OTSUBESTADO", datosTablas))
                        tasks.Add(servicioOtSubestado.DescargarOtSubestados().CheckFire(VistaCancellationToken));

                    if (UtilidadesSeguridad.UsuarioTieneTokenFuncionalidad(Constantes.TOKEN_FUNCIONALIDAD_TIPOS_DATO_TAREAS)
                        && await servicioEntidad.SeTieneQueActualizar("TIPODATOSENCILLO", datosTablas))
                        tasks.Add(servicioTipoDatoSencillo.DescargarTiposDatoSencillos().CheckFire(VistaCancellationToken));

                    if (UtilidadesSeguridad.UsuarioTieneTokenFuncionalidad(Constantes.TOKEN_FUNCIONALIDAD_TIPOS_DATO_TAREAS)
                        && await servicioEntidad.SeTieneQueActualizar("TIPODATO", datosTablas))
                        tasks.Add(servicioTipoDato.DescargarTiposDatoEnumerados().CheckFire(VistaCancellationToken));

                    if (UtilidadesSeguridad.UsuarioTieneTokenFuncionalidad(Constantes.TOKEN_FUNCIONALIDAD_TIPOS_DATO_TAREAS)
                        && await servicioEntidad.SeTieneQueActualizar("VALORTIPODATO", datosTablas))
                        tasks.Add(servicioValorTipoDato.DescargarValoresTipoDato().CheckFire(VistaCancellationToken));

                    // Waits for every task in the list. If any throws, the exception reaches the
                    // catch below and the refresh stops before AsignacionOTs.
                    await Task.WhenAll(tasks.ToList());

                    //Hay que controlar que esto se haga una vez se han descargado los datos
                    await ContarNotificacionesNoLeidas()
            .CheckFire(VistaCancellationToken);

                    // Runs only on this branch. Under the single-running-OT rule, if more than one
                    // OT is running after the downloads, all of them are stopped.
                    await ComprobarOTsEnEjecucionPostDescargarAccionesYReglas()
            .CheckFire(VistaCancellationToken);

                }
                else
                {
                    // Older-server path. Catalogs download unconditionally, but user information,
                    // server notifications, subestados, data types, the unread recount and the
                    // running-OT check are not part of it.
                    await Task.WhenAll([
            servicioPrioridad.DescargarPrioridad().CheckFire(VistaCancellationToken),
            servicioSolicitudTipo.DescargarSolicitudTipos().CheckFire(VistaCancellationToken),
            servicioTareaRealizacion.DescargarTareasRealizacion().CheckFire(VistaCancellationToken),
            servicioTipoDocumento.DescargarTiposDocumento().CheckFire(VistaCancellationToken),
            servicioTipoHora.DescargarTiposHora().CheckFire(VistaCancellationToken),
            servicioEstadoFinalizacionOT.DescargarEstadoFinalizacionOT().CheckFire(VistaCancellationToken),
            servicioOT.ObtenerMargenErrorHoraServidor().CheckFire(VistaCancellationToken),
            ObtenerConstanteServicioTipoSolicitudDeOT().CheckFire(VistaCancellationToken),
            ObtenerConstanteTipoDocumentoPorDefecto().CheckFire(VistaCancellationToken),
            servicioDocumento.ObtenerTamanoMaximoFicheroServidor().CheckFire(VistaCancellationToken),
            servicioRegistroLog.EliminarAnteriores(UtilidadesFecha.ObtenerFechaActual().AddDays(-30)).CheckFire(VistaCancellationToken),
            servicioDocumento.CargarImagenCacheServidor(Constantes.NOMBRE_CONSTANTE_IMAGEN_CABECERA, () => ContextoAjustesUtilidad.IdImagenCabecera, (valorConsante) => ContextoAjustesUtilidad.IdImagenCabecera = valorConsante, () => ImagenCabecera, (imagen) => ImagenCabecera = imagen).CheckFire(VistaCancellationToken)
        ]);
                }

                Log.i("Datos de Tablas descargados.");
            }
            catch (Exception e)
            {
                MostrarCargando = false;
                await TratarExcepcionAsync(e, "Error al descargar datos de Tablas.");
                return;
            }

            try
            {
                // An assignment error stops the refresh like the other phases, but the finally
                // below still reloads the pending-sync flag before the return takes effect.
                await AsignacionOTs().CheckFire(VistaCancellationToken);
            }
            catch (Exception e)
            {
                MostrarCargando = false;
                await TratarExcepcionAsync(e, "Ha ocurrido un error al actualizar la asignación de OTs.");
                return;
            }
            finally
            {
                //Hacemos este paso en el finally para que siempre compruebe si hay OTs pendientes de sincronizar 
                //porque puede que al finalizar el proceso de actualizar datos de la aplicación haya dado algún error que haya provocado que queden pendientes 
                //y asi volver a reintentarlo y que no hay que esperar a reiniciar la aplicación para reintentarlo.
                await CargarOTsPendientesSincronizar();
            }

            // Timing is logged only for runs that got this far, since every failing branch has
            // already returned.
            timer.Stop();
            Log.i("El proceso de actualizar Datos de APP ha terminado en "
              + timer.Elapsed.TotalSeconds + "s.");


            // Keeps the loading state, and its last text, on screen for one more second before it
            // is cleared.
            await Task.Delay(1000);

            //Enviamos el id de push al servidor
            NotificacionesPush.EnviarIdentificadorPush(0).SafeFireAndForget();

            MostrarCargando = false;
            return;
        }

        /// <summary>
        /// Proceeds only when DisableClick returns true. EnableClick in finally re-enables clicks
        /// whether or not the navigation push succeeds.
        /// </summary>
        private async Task AbrirPaginaNotificaciones()
        {
            if (DisableClick())
            {
                try
                {
                    await Application.Current!.MainPage!.Navigation.PushAsync(new NotificacionesVista());
                }
                catch (Exception e)
                {
                    await TratarExcepcionAsync(e, "Error al abrir NotificacionesVista.");
                }
                finally
                {
                    EnableClick();
                }

            }
        }

        /// <summary>
        /// Hands CodigoQRLeido to the reader as its callback. A LectorCodigoException message is
        /// shown as it is; any other error is logged and replaced by a translated generic message.
        /// The click guard is released in finally.
        /// </summary>
        private async Task LeerQR()
        {
            if (DisableClick())
            {
                LectorCodigo lectorCodigo = new LectorCodigo
                {
                    CodigoLeido = CodigoQRLeido
                };

                try
                {
                    await lectorCodigo.AbrirLectorAsync();
                }
                catch (LectorCodigoException e)
                {
                    UtilidadesDialogos.Alerta(e.Message);
                }
                catch (Exception e)
                {
                    Log.e("Error al abrir el lector de QRs", e);
                    UtilidadesDialogos.Alerta(Traductor.Traducir("lectorCodigo.error.errorAbrirLector"));
                }
                finally
                {
                    EnableClick();
                }
            }
        }

        /// <summary>
        /// Accepts two QR formats. The old one is split by CodificadorQR into ENTIDAD, ID and TOKEN
        /// entries, and its token is checked against the ID text alone. The new one is JSON,
        /// checked against Id, Entidad and Nombre joined together. Example: Id 42, Entidad ZONA and
        /// Nombre Norte give "42ZONANorte" to compare with Token. A popup opens only when the
        /// entity is OBJETO, ESPACIO or ZONA and the check passes; otherwise an invalid-QR alert is
        /// shown.
        /// </summary>
        public async Task CodigoQRLeido(string codigo)
        {
            CodigoQRJson codigoQRJson = new();

            Dictionary<string, string> qrAntiguo;
            string textoValidarToken = null;
            const string CARACTERES = "OBJETO";

            const string CARACTERES_ESPACIO = "ESPACIO";

            const string CARACTERES_ZONA = "ZONA";

            // The only entity values that can open a popup. Any other value fails before the token
            // is examined.
            string[] tiposObjetos = [
              CARACTERES,
        CARACTERES_ESPACIO,
        CARACTERES_ZONA];

            try
            {
                // pasamos a gestionar el QR antiguo
                if (CodificadorQR.EsQRAntiguo(codigo))
                {
                    qrAntiguo = CodificadorQR.ObtenerQRAntiguo(codigo);

                    if (qrAntiguo.TryGetValue("ENTIDAD", out string valorEntidad))
                    {
                        codigoQRJson.Entidad = valorEntidad;
                    }
                    // obtenemos valores del QR antiguo (nuevo deprecado)
                    if (qrAntiguo.TryGetValue("ID", out string valorId))
                    {
                        textoValidarToken = valorId;

                        // Convert.ToInt32 throws on a non-numeric ID, which ends in the outer
                        // catch with the read-error alert. The name is built from a translation
                        // with the id, since no name is read from this format.
                        codigoQRJson.Id = Convert.ToInt32(valorId);
                        codigoQRJson.Nombre = Traductor.Traducir("popupFiltros.nombreQRAntiguo", codigoQRJson.Id.ToString());
                    }

                    if (qrAntiguo.TryGetValue("TOKEN", out string valorToken))
                    {
                        codigoQRJson.Token = valorToken;
                    }
                }
                else
                {
                    //Es el nuevo QR
                    codigoQRJson = JsonConvert.DeserializeObject<CodigoQRJson>(codigo);
                    textoValidarToken = codigoQRJson.Id + codigoQRJson.Entidad + codigoQRJson.Nombre;
                }

                //Los QR deben pasar la validación por token
                bool entidadTieneQueSerObjeto = Array.IndexOf(tiposObjetos, codigoQRJson.Entidad) >= 0;

                // Stays false for an entity outside tiposObjetos, so ValidarConMD5 runs only for
                // the three known entities. Array.IndexOf uses exact string equality, so "zona" in
                // lower case is rejected.
                bool mostrarPopup = false;
                if (entidadTieneQueSerObjeto)
                {
                    mostrarPopup = Encriptador.ValidarConMD5(textoValidarToken, codigoQRJson.Token);

                }

                if (mostrarPopup)
                {

                    // Object cards open in Consulta mode, while the space and zone popups take
                    // only the entity. Each popup is pushed through InvokeOnMainThreadAsync, so it
                    // does not depend on which thread the reader calls back on.
                    if (CARACTERES.Equals(codigoQRJson.Entidad))
                    {
                        Objeto objeto = new()
                        {
                            Id = codigoQRJson.Id,
                            Referencia = codigoQRJson.Nombre
                        };

                        OperacionFicha operacion = OperacionFicha.Consulta;

                        await MainThread.InvokeOnMainThreadAsync(async () =>
                        {
                            await BasePopup.PushPopupAsync(new PopupFichaObjetoVista(objeto, operacion));
                        });
                    }
                    else if (CARACTERES_ESPACIO.Equals(codigoQRJson.Entidad))
                    {

                        Espacio espacio = new()
                        {
                            Id = codigoQRJson.Id,
                            Referencia = codigoQRJson.Nombre
                        };

                        await MainThread.InvokeOnMainThreadAsync(async () =>
                        {
                            await BasePopup.PushPopupAsync(new PopupFichaEspacioVista(espacio));
                        });

                    }
                    else if (CARACTERES_ZONA.Equals(codigoQRJson.Entidad))
                    {

                        Zona zona = new()
                        {
                            Id = codigoQRJson.Id,
                            Referencia = codigoQRJson.Nombre
                        };

                        await MainThread.InvokeOnMainThreadAsync(async () =>
                        {
                            await BasePopup.PushPopupAsync(new PopupFichaZonaVista(zona));
                        });
                    }
                }
                else
                {
                    await UtilidadesDialogos.AlertaAsync(Traductor.Traducir("lectorCodigo.error.QRInvalido"));
                }

            }
            catch (Exception e)
            {
                Log.e("Error al leer el código QR", e);
                await UtilidadesDialogos.AlertaAsync(Traductor.Traducir("lectorCodigo.error.errorLeerQR"));
            }
        }

        /// <summary>
        /// Stores the constant only when it parses as a long. A missing or non-numeric value leaves
        /// IdTipoDocumentoPorDefecto unchanged.
        /// </summary>
        private async Task ObtenerConstanteTipoDocumentoPorDefecto()
        {
            Log.i("Descargandos valor constante "
              + Constantes.NOMBRE_CONSTANTE_TIPO_DOCUMENTO_POR_DEFECTO + ".");
            ServicioGenericos servicio = new();
            if (long.TryParse(
              await servicio.ObtenerValorConstante(
                Constantes.NOMBRE_CONSTANTE_TIPO_DOCUMENTO_POR_DEFECTO),
              out long idTipoDocumentoPorDefecto))
            {
                ContextoAjustesUtilidad.IdTipoDocumentoPorDefecto = idTipoDocumentoPorDefecto;
            }
        }
        /// <summary>
        /// Same pattern as the default document type: only a value that parses as a long replaces
        /// IdServicioTipoSolicitudDeOT.
        /// </summary>
        private async Task ObtenerConstanteServicioTipoSolicitudDeOT()
        {
            Log.i("Descargando Valor Constante "
              + Constantes.NOMBRE_CONSTANTE_ID_TIPO_SERVICIO_SOL_DE_OT + ".");
            ServicioGenericos servicio = new();
            if (long.TryParse(
              await servicio.ObtenerValorConstante(
                Constantes.NOMBRE_CONSTANTE_ID_TIPO_SERVICIO_SOL_DE_OT),
              out long idTipoServicioSolOT))
            {
                ContextoAjustesUtilidad.IdServicioTipoSolicitudDeOT = idTipoServicioSolOT;
            }
        }

        /// <summary>
        /// Works in this order: store the server time difference, upload pending local changes when
        /// the flag says there are any, fetch the assignment, then apply new, deleted and updated
        /// OTs, and finally check running OTs. Each list step is skipped when its list is null or
        /// empty.
        /// </summary>
        private async Task AsignacionOTs()
        {
            ServicioOT servicioOT = new();

            //Guardamos el dif horario con el servidor.
            await servicioOT.ObtenerYComprobarFechaActualServidor(true).CheckFire(VistaCancellationToken);

            // Re-read here, so the upload decision uses the current local state rather than the
            // value loaded on start.
            await CargarOTsPendientesSincronizar();
            Log.i("Comprobando si hay OTs pendientes de sincronizar.");

            if (OTsPendientesDeSincronizar)
            {
                TextoCargando = Traductor.Traducir("paginaPrincipal.procesoAsignacionOTs.subiendoCambios");

                // The Interfaz<int> wrappers give ServicioOT get and set access to the counter
                // properties, so its progress reaches the page through their setters.
                await servicioOT.ActualizarOTsPendientesSincronizarServidor(
                      new Interfaz<int>(() => OTsPendientesActualizar, (value) => OTsPendientesActualizar = value),
                      new Interfaz<int>(() => OTsActualizadas, (value) => OTsActualizadas = value)
            ).CheckFire(VistaCancellationToken);
            }

            Log.i("Obteniendo asignación de OTs.");
            TextoCargando = Traductor.Traducir("paginaPrincipal.procesoAsignacionOTs.obtenerAsignacion");

            ResultadoAsignacionOTs resultadoAsignacionOTs = await servicioOT.ObtenerAsignacionDeOTsServidor().CheckFire(VistaCancellationToken);

            if (resultadoAsignacionOTs.ListaOTsNuevas != null && resultadoAsignacionOTs.ListaOTsNuevas.Count() > 0)
            {
                TextoCargando = Traductor.Traducir("paginaPrincipal.procesoAsignacionOTs.descargando");

                // Passes true for new OTs; the updated-OT call below passes false to the same
                // method.
                await servicioOT.ObtenerOTsServidorYGuardarLocal(
                    resultadoAsignacionOTs.ListaOTsNuevas,
                    true, 
                    new Interfaz<int>(() => OTsPendientesObtenerNuevas, (value) => OTsPendientesObtenerNuevas = value),
                    new Interfaz<int>(() => OTsObtenidasNuevas, (value) => OTsObtenidasNuevas = value)
                ).CheckFire(VistaCancellationToken);
            }

            if (resultadoAsignacionOTs.ListaOTsEliminar != null && resultadoAsignacionOTs.ListaOTsEliminar.Count() > 0)
            {
                TextoCargando = Traductor.Traducir("paginaPrincipal.procesoAsignacionOTs.eliminando");
                
                await servicioOT.EliminarOTsLocalEliminadasEnServidor(
            resultadoAsignacionOTs.ListaOTsEliminar,
                    new Interfaz<int>(() => OTsPendientesEliminar, (value) => OTsPendientesEliminar = value),
          new Interfaz<int>(() => OTsEliminadas, (value) => OTsEliminadas = value)
        ).CheckFire(VistaCancellationToken);
            }

            if (resultadoAsignacionOTs.ListaOTsActualizadas != null && resultadoAsignacionOTs.ListaOTsActualizadas.Count() > 0)
            {
                TextoCargando = Traductor.Traducir("paginaPrincipal.procesoAsignacionOTs.actualizando");

                await servicioOT.ObtenerOTsServidorYGuardarLocal(
                    resultadoAsignacionOTs.ListaOTsActualizadas,
                    false,
                    new Interfaz<int>(() => OTsPendientesObtener, (value) => OTsPendientesObtener = value),
                    new Interfaz<int>(() => OTsObtenidas, (value) => OTsObtenidas = value)
                ).CheckFire(VistaCancellationToken);
            }

            // Ids of both new and updated OTs. The two queries below split the running OTs into
            // those inside this list and those outside it.
            List<long> listaIdsOTsNuevasYActualizadas = new();

            if (resultadoAsignacionOTs.ListaOTsNuevas != null)
                listaIdsOTsNuevasYActualizadas.AddRange(resultadoAsignacionOTs.ListaOTsNuevas);

            if (resultadoAsignacionOTs.ListaOTsActualizadas != null)
                listaIdsOTsNuevasYActualizadas.AddRange(resultadoAsignacionOTs.ListaOTsActualizadas);

            List<long> idsOTsEnEjecucionAntiguas = await servicioOT.ObtenerIdsOTsEnEjecucion(idsOTs: listaIdsOTsNuevasYActualizadas);

            List<long> idsOTsEnEjecucionNuevas = await servicioOT.ObtenerIdsOTsEnEjecucion(idsOT_Excluir: listaIdsOTsNuevasYActualizadas);

            // The check runs only when at least one running OT is outside the list and the running
            // total exceeds one. Example: one inside and one outside gives 2 > 1, so the outside
            // id is passed on. None inside and one outside gives 1, so nothing happens.
            if (idsOTsEnEjecucionNuevas.Count > 0)
            {
                if (idsOTsEnEjecucionAntiguas.Count + idsOTsEnEjecucionNuevas.Count > 1)
                {
                    await ComprobarOTsEnEjecucionPostAsignacionOTs(idsOTsEnEjecucionNuevas).CheckFire(VistaCancellationToken);
                }
            }
        }

        /// <summary>
        /// Acts only under the single-running-OT rule. The alert is awaited first, so the user
        /// dismisses it before anything is stopped. Only the ids passed in reach
        /// PararYActualizarOTs.
        /// </summary>
        private async Task ComprobarOTsEnEjecucionPostAsignacionOTs(List<long> idsOTsEnEjecucionNuevas)
        {
            ServicioOT servicioOT = new();

            if (UtilidadesSeguridad.UsuarioTieneRegla(Constantes.REGLA_APP_OT_2_SOLO_UNA_OT_EN_EJECUCION))
            {
                await UtilidadesDialogos.AlertaAsync(Traductor.Traducir("mensajes.ot.pararOTsNuevas"));
                TextoCargando = Traductor.Traducir("paginaPrincipal.procesoAsignacionOTs.parandoOTs");
                await servicioOT.PararYActualizarOTs(idsOTsEnEjecucionNuevas).CheckFire(VistaCancellationToken);
            }

        }

        /// <summary>
        /// Unlike the post-assignment check, this one queries every running OT and passes all of
        /// them to PararYActualizarOTs when there are two or more.
        /// </summary>
        private async Task ComprobarOTsEnEjecucionPostDescargarAccionesYReglas()
        {
            ServicioOT servicioOT = new();
            if (UtilidadesSeguridad.UsuarioTieneRegla(Constantes.REGLA_APP_OT_2_SOLO_UNA_OT_EN_EJECUCION))
            {

                List<long> idsOTsEnEjecucion = await servicioOT.ObtenerIdsOTsEnEjecucion()
                .CheckFire(VistaCancellationToken);

                if (idsOTsEnEjecucion.Count > 1)
                {
                    await UtilidadesDialogos.AlertaAsync(Traductor.Traducir("mensajes.ot.pararOTs"));

                    await servicioOT.PararYActualizarOTs(idsOTsEnEjecucion).CheckFire(VistaCancellationToken);
                }
            }
        }

        /// <summary>
        /// Connectivity is checked before the click guard, so an offline tap only shows a toast and
        /// never disables clicks.
        /// </summary>
        private async Task AbrirVistaBuscar()
        {
            if (await UtilidadesServicioWeb.HayConexionServidor())
            {
                if (DisableClick())
                {
                    try
                    {
                        await Application.Current!.MainPage!.Navigation.PushAsync(new ListaOTsVista());
                    }
                    catch (Exception e)
                    {
                        await TratarExcepcionAsync(e, "Error al abrir Buscar.");
                    }
                    finally
                    {
                        EnableClick();
                    }
                }
            }
            else
            {
                UtilidadesDialogos.Toast(Traductor.Traducir("paginaPrincipal.error.consultaOnlineSinConexion"));
            }
        }

        /// <summary>
        /// Same click-guard pattern as AbrirPaginaNotificaciones, with no connectivity check.
        /// </summary>
        private async Task AbrirVistaMisOts()
        {
            if (DisableClick())
            {
                try
                {
                    await Application.Current!.MainPage!.Navigation.PushAsync(new MisOTsVista());
                }
                catch (Exception e)
                {
                    await TratarExcepcionAsync(e, "Error al abrir VistaMisOts.");
                }
                finally
                {
                    EnableClick();
                }
            }
        }

        /// <summary>
        /// With the local database enabled, the count comes from the local query. Otherwise the
        /// server's unread list for the current date is fetched and only its Count is kept.
        /// </summary>
        public async Task ContarNotificacionesNoLeidas()
        {
            ServicioNotificacion servicioNotificacion = new();

            if (ContextoAjustesUtilidad.BDActivada)
            {
                NumeroNotificaciones = await servicioNotificacion.ContarNotificacionesNoLeidas();
            }
            else
            {
                DateTime fechaServidor = UtilidadesFecha.ObtenerFechaActual();
                NumeroNotificaciones = (await servicioNotificacion.ObtenerNotificacionesNoLeidasServidor(fechaServidor)).Count;
            }
        }

        #endregion
    }
}
