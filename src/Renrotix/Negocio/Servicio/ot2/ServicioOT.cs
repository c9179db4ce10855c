/*
 * Coordinates work orders (OT) between a remote web service and a local database: it assigns,
 * locks, fetches, updates, stops and deletes orders, keeping each in-memory OT object in step with
 * what it writes. State changes (Iniciar, Parar, Finalizar, Cerrar) only edit the object, add a
 * trace and set PendienteSinc. Separate batch methods later push flagged orders to the server,
 * fetch assigned ones, or delete and unlock them. Each batch runs one task per order, limited by
 * Ajustes.NumeroConcurrenciaOTs, and afterwards logs and flags every failure. Open technician hour
 * records are opened and closed around these transitions, at a time that may be replaced by the
 * server's clock.
 */
using RenleZa.Recursos.Diccionario;
using RenleZa.Persistencia.BaseDatos.ot2;
using RenleZa.Nucleo.Elementos;
using RenleZa.Nucleo.Modelo.ot2;
using RenleZa.Nucleo.Modelo;
using RenleZa.Nucleo.Utilidades;
using System.Net.Http;
using RenleZa.ServicioWeb.Servicio.ot2;
using Newtonsoft.Json.Linq;
using RenleZa.ServicioWeb.Servicio;
using RenleZa.Nucleo;
using System.Diagnostics;

namespace RenleZa.Negocio.Servicio.ot2
{
    /// <summary>
    /// Has no fields. Each method creates its own ServicioWebOT or BaseDatosOT, so calls share
    /// state only through the OT objects passed in, the local database and Ajustes.
    /// </summary>
    public class ServicioOT
    {
        /// <summary>
        /// Returns the server's count for the given filters and ordering. ObtenerPaginaOTsServidor
        /// takes the same two arguments plus the page position.
        /// </summary>
        public async Task<int> ObtenerNumeroOTsServidor(Dictionary<string, object> filtros, List<OrdenListaOT> ordenacion)
        {
            ServicioWebOT servicioWeb = new();
            return await servicioWeb.ObtenerNumeroOTs(filtros, ordenacion);
        }

        /// <summary>
        /// Null pagina or numeroElementosPorPagina values are passed to
        /// ServicioWebOT.ObtenerPaginaOTs unchanged.
        /// </summary>
        public async Task<List<OT>> ObtenerPaginaOTsServidor(int? pagina, int? numeroElementosPorPagina, Dictionary<string, object> filtros, List<OrdenListaOT> ordenacion)
        {
            ServicioWebOT servicioWeb = new();
            return await servicioWeb.ObtenerPaginaOTs(pagina, numeroElementosPorPagina, filtros, ordenacion);
        }

        /// <summary>
        /// Reads orders from the local database. Filter keys are database-level names such as
        /// "pendiente_sinc" and "id_ots", built by the helpers below, and simplificado is forwarded
        /// as given.
        /// </summary>
        public async Task<List<OT>> ObtenerOTsLocal(Dictionary<string, object> filtros, bool simplificado)
        {
            BaseDatosOT servicioBD = new();
            return await servicioBD.ObtenerAsync(filtros, simplificado);
        }
        /// <summary>
        /// Answers from the local database only; no server call is made.
        /// </summary>
        public async Task<bool> ExistenOTsPendientesDeSincronizarLocal()
        {
            var servicioBD = new BaseDatosOT();
            return await servicioBD.ExistenOTsPendientesDeSincronizarAsync();
        }
        /// <summary>
        /// Fetches one order by id from the server. Callers such as ObtenerOTServidorYGuardarLocal
        /// then decide whether to lock it, complete its hour records and store it.
        /// </summary>
        public async Task<OT> ObtenerOTServidor(long idOT)
        {
            ServicioWebOT servicioWeb = new();
            return await servicioWeb.ObtenerOT(idOT);
        }
        /// <summary>
        /// Loads the full, non-simplified local copy of one order.
        /// </summary>
        public async Task<OT> ObtenerOTLocal(long idOT)
        {
            BaseDatosOT servicioBD = new();
            return await servicioBD.ObtenerAsync(idOT, false);
        }

        /// <summary>
        /// Requires ot.Id to have a value. The server call runs first, so if it throws the order
        /// object is left untouched. Only after it succeeds is any open hour record closed at fecha
        /// and the timestamp and responsible-technician fields copied from the server result.
        /// IdAppSesionBloq is cleared, so the returned object shows no session lock until
        /// BloquearOT is called.
        /// </summary>
        public async Task<OT> AsignarOTServidor(OT ot, DateTime fecha, long? idTecnico)
        {
            var servicioWeb = new ServicioWebOT();
            var result = await servicioWeb.AsignarOT(ot.Id.Value, idTecnico);
            CumplimentarRegistroHorasTecnicosSinFechaFin(ot, fecha);
            ot.Timestamp = result.Timestamp;
            ot.IdTecnicoResponsable = result.IdTecnicoResponsable;
            ot.NombreTecnicoResponsable = result.NombreTecnicoResponsable;
            ot.IdUsuarioTecnicoResponsable = result.IdUsuarioTecnicoResponsable;
            ot.NombreUsuarioTecnicoResponsable = result.NombreUsuarioTecnicoResponsable;
            ot.SiglasUsuarioTecnicoResponsable = result.SiglasUsuarioTecnicoResponsable;
            ot.IdAppSesionBloq = null;
            return ot;
        }

        public async Task<OT> AsignarYBloquearOTServidorYGuardarLocal(OT ot, DateTime fecha, bool generarRegistroHoraOTEnEjecucion)
        {
            var servicioWebOT = new ServicioWebOT();

            // Steps run in a fixed order: assign, lock, reload. Assignment passes null as the
            // technician id.
            ot = await AsignarOTServidor(ot, fecha, null);

            // The lock call returns a new timestamp, which is stored on the object before the
            // reload.
            ot.Timestamp = await servicioWebOT.BloquearOT(ot.Id.Value);

            // The object is replaced by the server copy, so the returned order reflects the server
            // state after assigning and locking, not the local edits made by AsignarOTServidor.
            ot = await ObtenerOTServidor(ot.Id.Value);

            if (generarRegistroHoraOTEnEjecucion)
            {
                // An open hour record is started only when the reloaded order is in state 2, the
                // state Iniciar moves an order into. Adding a record also sets PendienteSinc.
                if (2L.Equals(ot.EstadoOT?.Id))
                {
                    GenerarRegistroHorasTecnicoSinFechaFin(fecha, ot);
                }
            }

            // Saved locally last, after every server call has succeeded. A failure in any earlier
            // step throws before anything is stored.
            GuardarLocal(ot);

            return ot;
        }

        /// <summary>
        /// Clears every responsible-technician field and the lock session, and resets PendienteSinc
        /// to false. The open hour record is closed afterwards.
        /// CumplimentarRegistroHorasTecnicosSinFechaFin sets PendienteSinc back to true whenever it
        /// finds an open record, so in that case the flag ends true.
        /// </summary>
        public async Task<OT> DesasignarOTServidor(OT ot, DateTime fecha)
        {
            var servicioWeb = new ServicioWebOT();
            ot.Timestamp = await servicioWeb.DesasignarOT(ot.Id.Value);
            ot.IdTecnicoResponsable = null;
            ot.NombreTecnicoResponsable = null;
            ot.IdUsuarioTecnicoResponsable = null;
            ot.NombreUsuarioTecnicoResponsable = null;
            ot.SiglasUsuarioTecnicoResponsable = null;
            ot.IdAppSesionBloq = null;
            ot.PendienteSinc = false;

            CumplimentarRegistroHorasTecnicosSinFechaFin(ot, fecha);

            return ot;
        }

        /// <summary>
        /// Local deletion passes desbloquear false, so no unlock request is sent. If the unassign
        /// call throws, the local copy is not deleted.
        /// </summary>
        public async Task<OT> DesasignarOTYEliminarLocal(OT ot, DateTime fecha)
        {
            // Desasignar OT en servidor
            ot = await DesasignarOTServidor(ot, fecha);

            // Eliminar OT en local
            await EliminarOTLocal(ot, false);

            return ot;
        }

        /// <summary>
        /// Sends the whole order with the technician id and returns the object the server responds
        /// with; callers reassign their variable to it.
        /// </summary>
        public async Task<OT> ActualizarOTServidor(OT ot, long? idTecnico)
        {
            var servicioWeb = new ServicioWebOT();
            ot = await servicioWeb.ActualizarOT(ot, idTecnico);
            return ot;
        }
        /// <summary>
        /// Synchronous write of the whole order through BaseDatosOT.Guardar. It is called after
        /// server round trips and after the state rollback in the push batch.
        /// </summary>
        public void GuardarLocal(OT ot)
        {
            var servicioBD = new BaseDatosOT();
            servicioBD.Guardar(ot);
        }
        /// <summary>
        /// This and the local setters below write the database first and only then copy the value
        /// onto the object, so if the write throws the object keeps its old value.
        /// </summary>
        public async Task ActualizarFechaSincronziacionLocal(OT ot, DateTime timestampronizacion)
        {
            var servicioBD = new BaseDatosOT();
            await servicioBD.ActualizarFechaSincronizacionAsync(ot.Id.Value, timestampronizacion);
            ot.Timestamp = timestampronizacion;
        }
        public async Task ActualizarPendienteSincLocal(OT ot, bool pendienteSinc)
        {
            var servicioBD = new BaseDatosOT();
            await servicioBD.ActualizarPendienteSincAsync(ot.Id.Value, pendienteSinc);
            ot.PendienteSinc = pendienteSinc;
        }
        public async Task ActualizarIdAppSesionBloqLocal(OT ot, long idAppSesion)
        {
            var servicioBD = new BaseDatosOT();
            await servicioBD.ActualizarIdAppSesionBloqAsync(ot.Id.Value, idAppSesion);
            ot.IdAppSesionBloq = idAppSesion;
        }

        /// <summary>
        /// Public overload that also copies the flag onto the object. The message is stored only in
        /// the database.
        /// </summary>
        public async Task ActualizarErrorSincLocal(OT ot, bool errorSinc, string mensaje)
        {
            await ActualizarErrorSincLocal(ot.Id.Value, errorSinc, mensaje);
            ot.ErrorSinc = errorSinc;
        }

        /// <summary>
        /// Id-only variant used by the download batch, where a failed id has no order object;
        /// mensaje defaults to null.
        /// </summary>
        private async Task ActualizarErrorSincLocal(long idOT, bool errorSinc, string? mensaje = null)
        {
            var servicioBD = new BaseDatosOT();
            await servicioBD.ActualizarErrorSincAsync(idOT, errorSinc, mensaje);
        }
        /// <summary>
        /// The server receives every local id with its last sync date and returns a
        /// ResultadoAsignacionOTs built from them. The local database is only read here.
        /// </summary>
        public async Task<ResultadoAsignacionOTs> ObtenerAsignacionDeOTsServidor()
        {
            BaseDatosOT servicioBD = new();
            var servicioWebOT = new ServicioWebOT();

            var listaIdsLocal = await servicioBD.ObtenerListaIdentificadoresYUltimaFechaSyncOTsAsync();

            return await servicioWebOT.ObtenerAsignacionDeOTs(listaIdsLocal);
        }
        /// <summary>
        /// Filters on the local pendiente_sinc flag and returns full records, not simplified ones.
        /// </summary>
        public async Task<List<OT>> ObtenerOTsPendientesDeSincronizarLocal()
        {
            var filtros = new Dictionary<string, object>()
            {
                { "pendiente_sinc", true }
            };

            return await ObtenerOTsLocal(filtros, false);
        }

        /// <summary>
        /// Joins the ids into one filter string, so [5, 9] becomes "5, 9", and loads the full local
        /// records for them.
        /// </summary>
        public async Task<List<OT>> ObtenerOTs(List<long> listaIdsIn)
        {
            var filtros = new Dictionary<string, object>()
            {
                { "id_ots", string.Join(", ", listaIdsIn.ToArray()) }
            };

            return await ObtenerOTsLocal(filtros, false);
        }

        /// <summary>
        /// Pushes every locally flagged order to the server. Both counters are reset first: pending
        /// to the flagged count and done to 0. Each successful task then increases the done
        /// counter. A failure does not stop the batch, because each task's exception is examined
        /// only after all tasks have finished.
        /// </summary>
        public async Task ActualizarOTsPendientesSincronizarServidor(Interfaz<int> iOTsPendientesActualizar, Interfaz<int> iOTsActualizadas)
        {
            ServicioRegistroLog servicioRegistroLog = new ServicioRegistroLog();
            Log.i("**************************************************************************************************************************");
            Log.i($"Inicio proceso de actualizar OTs pendientes de sincronizar.");

            Stopwatch timer = new Stopwatch();
            timer.Start();

            // These two lists only feed the success and failure counts logged at the end.
            List<OT> otsActualizadasCorrectamente = new();
            List<(OT OT, Exception Exception)> otsNoActualizadasConErrores = new();

            // 1. Obtiene las OTs marcadas con la propiedad PendienteSinc como true.
            List<OT> otsPendientesSinc = await ObtenerOTsPendientesDeSincronizarLocal();

            // 2. Contador del número de OTs a actualizar.
            iOTsPendientesActualizar.Set(otsPendientesSinc.Count());
            iOTsActualizadas.Set(0);
            var otsConError = 0;
            var iOTsConError = new Interfaz<int>(() => otsConError, v => otsConError = v);
            Log.i($"Número de OTs a actualizar = {iOTsPendientesActualizar.Get()}.");

            // The concurrency limit comes from settings and is read once per batch.
            int concurrencia = Ajustes.NumeroConcurrenciaOTs;

            // 3. Crea una lista de tareas para obtener las OTs de forma simultánea.
            var asignarOTsTasks = new List<Task>();
            // tasks holds the tasks counted against the concurrency limit, while asignarOTsTasks
            // keeps every task created.
            var tasks = new List<Task>();
            for (int index = 0; index < otsPendientesSinc.Count(); index++)
            {
                var ot = otsPendientesSinc[index];

                // Each call starts running immediately. asignarOTsTasks keeps the tasks in the
                // same order as otsPendientesSinc, and the error loop relies on that order to pair
                // each task with its order.
                var task = ActualizarOTPendienteSincronizarServidor(ot, iOTsActualizadas);
                // 4. Ejecutar la tarea en un hilo en segundo plano
                tasks.Add(task);

                asignarOTsTasks.Add(task);

                if (tasks.Count == concurrencia)
                {
                    // Esperar a que al menos una tarea se complete antes de agregar más tareas
                    Task completedTask = await Task.WhenAny([task]);
                    tasks.Remove(completedTask);
                }
            }

            // Esperar a que todas las tareas se completen.
            try
            {
                // WhenAll rethrows a failure once all tasks have finished. It is swallowed here
                // because every task is examined individually below.
                await Task.WhenAll(asignarOTsTasks);
            }
            catch (Exception)
            {
                // Error ya gestionado por task
            }

            // Gestión de errores.
            for (int index = 0; index < asignarOTsTasks.Count(); index++)
            {
                var task = asignarOTsTasks.ElementAt(index);
                var ot = otsPendientesSinc.ElementAt(index);

                if (task.IsFaulted)
                {
                    // task.Exception is an AggregateException wrapping the real error, so
                    // InnerException is the one logged and shown.
                    Exception e = task.Exception!.InnerException!;
                    try
                    {
                        // 4. Actualizar como ot incorrecta.
                        if (ot.EstadoOT.Id.Equals(4L) || ot.EstadoOT.Id.Equals(6L))
                        {
                            // For orders in state 4 or 6, the states Finalizar and Cerrar set, the
                            // failed push is undone locally: the trailing traces of that state are
                            // dropped and the earlier state is saved.
                            DevolverOTPenultimoEstado(ot);
                            GuardarLocal(ot);
                        }

                        // Logs.
                        await servicioRegistroLog.GuardarRegistroLog("Ha ocurrido un error en el proceso de actualizar OTs pendientes de sincronizar.", e.Message, e.StackTrace);

                        // Flag "!" en OT.
                        string mensaje = Traductor.Traducir("general.errorInterno");
                        // The message of an ElneTia exception is shown as it is when it is not
                        // blank. Any other exception gets the generic translated internal-error
                        // text.
                        if (e is ElneTia && !string.IsNullOrWhiteSpace(e.Message))
                        {
                            mensaje = e.Message;
                        }
                        // Started without awaiting, so the loop does not wait for the error flag
                        // to be written.
                        ActualizarErrorSincLocal(ot.Id.Value, true, mensaje).SafeFireAndForget(false);
                    }
                    finally
                    {
                        // The finally block logs and records the failure even when writing the log
                        // or reverting the state throws, although such an exception still leaves
                        // the method afterwards.
                        Log.e("Ha ocurrido un error al actualizar una ot en servidor.", e);
                        otsNoActualizadasConErrores.Add((ot, e));
                    }
                }
                else
                {
                    otsActualizadasCorrectamente.Add(ot);
                }
            }

            Log.i($"Número de OTs actualizadas correctamente {otsActualizadasCorrectamente.Count()}.");
            Log.i($"Número de OTs actualizadas con errores {otsNoActualizadasConErrores.Count()}.");

            timer.Stop();
            Log.i($"Proceso de actualizar OTs pendientes de sincronizar terminado en {timer.Elapsed.TotalSeconds}s.");
            Log.i("**************************************************************************************************************************");
        }
        /// <summary>
        /// Pushes one order, then stores the server's returned copy locally. If the server call
        /// throws, nothing is saved and the counter is not advanced; the caller sees the fault on
        /// the task.
        /// </summary>
        public async Task ActualizarOTPendienteSincronizarServidor(OT ot, Interfaz<int>? iOTsActualizadas = null)
        {
            ServicioRegistroLog servicioRegistroLog = new ServicioRegistroLog();

            Stopwatch taskTimer = new Stopwatch();
            taskTimer.Start();

            // Actualiza OT en servidor.
            ot = await ActualizarOTServidor(ot, ot.IdTecnicoResponsable);

            // Actualiza OT en local (y quita la marca de pendiente sinc).
            GuardarLocal(ot);

            // Actualiza el número de OTs actualizadas.
            iOTsActualizadas?.Set(iOTsActualizadas.Get() + 1);

            taskTimer.Stop();
            Log.i($"OT {ot.Id} actualizada correctamente en {taskTimer.Elapsed.TotalSeconds}s.");
        }

        /// <summary>
        /// Fetches each listed id from the server, optionally locks it, and stores it locally,
        /// using the same counters, concurrency limit and per-task error handling as the push
        /// batch. Errors are flagged by id through the private ActualizarErrorSincLocal overload,
        /// since no order object exists for an id that failed to download.
        /// </summary>
        public async Task ObtenerOTsServidorYGuardarLocal(List<long> listaIdsOTsObtener, bool bloquear, Interfaz<int> otsPendientesObtener, Interfaz<int> otsObtenidas)
        {
            ServicioRegistroLog servicioRegistroLog = new ServicioRegistroLog();

            Log.i("**************************************************************************************************************************");
            Log.i($"Inicio proceso de obtener OTs de servidor y guardar en local.");

            Stopwatch timer = new Stopwatch();
            timer.Start();

            List<long> otsObtenidasCorrectamente = new();
            List<(long ot, Exception Exception)> otsNoObtenidasConErrores = new();

            // 1. Contador del número de OTs a obtener.
            otsPendientesObtener.Set(listaIdsOTsObtener.Count());
            otsObtenidas.Set(0);
            Log.i($"Número de OTs a obtener = {otsPendientesObtener.Get()}.");

            int concurrencia = Ajustes.NumeroConcurrenciaOTs;

            // 3. Crea una lista de tareas para obtener las OTs de forma simultánea.
            var obtenerOTsTasks = new List<Task<OT?>>();
            var tasks = new List<Task<OT?>>();
            for (int index = 0; index < listaIdsOTsObtener.Count(); index++)
            {
                var idOT = listaIdsOTsObtener[index];

                // obtenerOTsTasks keeps the tasks in the same order as listaIdsOTsObtener, so
                // index i in the error loop pairs a task with its id.
                var task = ObtenerOTServidorYGuardarLocal(idOT, bloquear, otsObtenidas);
                // 4. Ejecutar la tarea en un hilo en segundo plano
                tasks.Add(task);

                obtenerOTsTasks.Add(task);

                if (tasks.Count == concurrencia)
                {
                    // Esperar a que al menos una tarea se complete antes de agregar más tareas
                    Task<OT?> completedTask = await Task.WhenAny(tasks);
                    tasks.Remove(completedTask);
                }
            }

            // Esperar a que todas las tareas se completen.
            try
            {
                await Task.WhenAll(tasks);
            }
            catch (Exception)
            {
                // Error ya gestionado por task
            }

            // Gestión de errores
            for (int index = 0; index < obtenerOTsTasks.Count(); index++)
            {
                var task = obtenerOTsTasks.ElementAt(index);
                var idOT = listaIdsOTsObtener.ElementAt(index);

                if (task.IsFaulted)
                {
                    Exception e = task.Exception!.InnerException!;
                    try
                    {
                        // Logs.
                        await servicioRegistroLog.GuardarRegistroLog("Ha ocurrido un error en el proceso de obtener OTs de servidor y guardar en local.", e.Message, e.StackTrace);

                        // Flag "!" en OT.
                        string mensaje = Traductor.Traducir("general.errorInterno");
                        if (e is ElneTia && !string.IsNullOrWhiteSpace(e.Message))
                        {
                            mensaje = e.Message;
                        }
                        // Not awaited, so the error flag is written in the background.
                        ActualizarErrorSincLocal(idOT, true, mensaje).SafeFireAndForget(false);
                    }
                    finally
                    {
                        Log.e("Ha ocurrido un error al obtener una ot de servidor y guardarla en local.", e);
                        otsNoObtenidasConErrores.Add((idOT, e));
                    }
                }
                else
                {
                    otsObtenidasCorrectamente.Add(idOT);
                }
            }

            Log.i($"Número de OTs obtenidas correctamente {otsObtenidasCorrectamente.Count()}.");
            Log.i($"Número de OTs obtenidas con errores {otsNoObtenidasConErrores.Count()}.");

            timer.Stop();
            Log.i($"Proceso de obtener OTs de servidor y guardar en local terminado en {timer.Elapsed.TotalSeconds}s.");
            Log.i("**************************************************************************************************************************");
        }

        /// <summary>
        /// Returns the stored order. It fetches the order, optionally locks it (keeping the new
        /// timestamp) and closes any open hour record at the checked time. If that left changes
        /// pending it pushes them back, then saves the order locally and advances the counter.
        /// </summary>
        public async Task<OT?> ObtenerOTServidorYGuardarLocal(long idOT, bool bloquear, Interfaz<int>? iOTsObtenidas = null)
        {
            ServicioRegistroLog servicioRegistroLog = new ServicioRegistroLog();

            var servicioWebOT = new ServicioWebOT();
            Stopwatch taskTimer = new Stopwatch();
            taskTimer.Start();

            // Obtiene la OT del servidor.
            var ot = await ObtenerOTServidor(idOT);

            if (bloquear)
            {
                ot.Timestamp = await servicioWebOT.BloquearOT(idOT);
            }

            // ObtenerFechaActualServidor never shows the wrong-clock alert, but it may substitute
            // the server's time.
            var fechaActual = await ObtenerFechaActualServidor();
            CumplimentarRegistroHorasTecnicosSinFechaFin(ot, fechaActual);

            // CumplimentarRegistroHorasTecnicosSinFechaFin sets PendienteSinc whenever it finds an
            // open record, so closing one makes this branch push the completed records at once.
            // The flag is then cleared on the returned copy before it is saved.
            if (ot.PendienteSinc)
            {
                ot = await ActualizarOTServidor(ot, ot.IdTecnicoResponsable);
                ot.PendienteSinc = false;
            }

            // Guarda la OT en local.
            GuardarLocal(ot);

            // Actualiza el número de OTs obtenidas.
            iOTsObtenidas?.Set(iOTsObtenidas.Get() + 1);

            taskTimer.Stop();
            Log.i($"OT {idOT} obtenida correctamente en {taskTimer.Elapsed.TotalSeconds}s.");
            return ot;
        }

        /// <summary>
        /// Loads the local copies of the ids, then deletes each one and asks the server to unlock
        /// it, using the same batching and per-order error flagging as the other batch methods.
        /// </summary>
        public async Task EliminarOTsLocalEliminadasEnServidor(List<long> listaIdsOTsEliminar, Interfaz<int> otsPendientesEliminar, Interfaz<int> otsEliminadas)
        {
            ServicioRegistroLog servicioRegistroLog = new ServicioRegistroLog();

            Log.i("**************************************************************************************************************************");
            Log.i($"Inicio proceso de desbloquear y eliminar OTs de local.");

            Stopwatch timer = new Stopwatch();
            timer.Start();

            List<OT> otsEliminadasCorrectamente = new();
            List<(OT OT, Exception Exception)> otsNoEliminadasConErrores = new();

            var OTsEliminar = await ObtenerOTs(listaIdsOTsEliminar);

            // 2. Contador del número de OTs a eliminar.
            otsPendientesEliminar.Set(listaIdsOTsEliminar.Count());
            otsEliminadas.Set(0);
            Log.i($"Número de OTs a eliminar = {otsPendientesEliminar.Get()}.");

            int concurrencia = Ajustes.NumeroConcurrenciaOTs;

            // 3. Crea una lista de tareas para eliminar las OTs de forma simultánea.
            var eliminarOTsTasks = new List<Task>();
            var tasks = new List<Task>();
            for (int index = 0; index < OTsEliminar.Count(); index++)
            {
                var ot = OTsEliminar[index];

                // Each task deletes locally and then unlocks on the server. eliminarOTsTasks stays
                // in the same order as OTsEliminar for the error loop.
                var task = EliminarOTLocal(ot, true, otsEliminadas);
                // 4. Ejecutar la tarea en un hilo en segundo plano
                tasks.Add(task);

                eliminarOTsTasks.Add(task);

                if (tasks.Count == concurrencia)
                {
                    // Esperar a que al menos una tarea se complete antes de agregar más tareas
                    Task completedTask = await Task.WhenAny([task]);
                    tasks.Remove(completedTask);
                }
            }

            // Esperar a que todas las tareas se completen.
            try
            {
                await Task.WhenAll(tasks);
            }
            catch (Exception)
            {
                // Error ya gestionado por task
            }

            // Gestión de errores
            for (int index = 0; index < eliminarOTsTasks.Count(); index++)
            {
                var task = eliminarOTsTasks.ElementAt(index);
                var ot = OTsEliminar.ElementAt(index);

                if (task.IsFaulted)
                {
                    Exception e = task.Exception!.InnerException!;
                    try
                    {
                        // Logs.
                        await servicioRegistroLog.GuardarRegistroLog("Ha ocurrido un error en el proceso de desbloquear y eliminar OTs de local.", e.Message, e.StackTrace);

                        // Flag "!" en OT.
                        string mensaje = Traductor.Traducir("general.errorInterno");
                        if (e is ElneTia && !string.IsNullOrWhiteSpace(e.Message))
                        {
                            mensaje = e.Message;
                        }
                        // Uses the public overload, so the in-memory order also gets ErrorSinc
                        // set.
                        ActualizarErrorSincLocal(ot, true, mensaje).SafeFireAndForget(false);
                    }
                    finally
                    {
                        Log.e("Ha ocurrido un error al eliminar una ot en local.", e);
                        otsNoEliminadasConErrores.Add((ot, e));
                    }
                }
                else
                {
                    otsEliminadasCorrectamente.Add(ot);
                }
            }

            Log.i($"Número de OTs eliminadas correctamente {otsEliminadasCorrectamente.Count()}.");
            Log.i($"Número de OTs eliminadas con errores {otsNoEliminadasConErrores.Count()}.");

            timer.Stop();
            Log.i($"Proceso de desbloquear y eliminar OTs de local terminado en {timer.Elapsed.TotalSeconds}s.");
            Log.i("**************************************************************************************************************************");
        }

        /// <summary>
        /// Deletes the local row before the optional server unlock, so a failed unlock leaves the
        /// order already removed locally while the task faults. PendienteSinc is cleared on the
        /// object only, since the row is gone.
        /// </summary>
        public async Task EliminarOTLocal(OT ot, bool desbloquear, Interfaz<int>? iOTsEliminadas = null)
        {
            var servicioBD = new BaseDatosOT();

            ServicioRegistroLog servicioRegistroLog = new ServicioRegistroLog();

            // Desbloquea la OT en servidor
            var servicioWebOT = new ServicioWebOT();
            Stopwatch taskTimer = new Stopwatch();
            taskTimer.Start();

            // Elimina la OT en local
            servicioBD.Eliminar(ot);

            ot.PendienteSinc = false;
            if (desbloquear)
            {
                await servicioWebOT.DesbloquearOT(ot.Id.Value);
            }

            // Actualiza el número de OTs eliminadas.
            iOTsEliminadas?.Set(iOTsEliminadas.Get() + 1);

            taskTimer.Stop();
            Log.i($"OT {ot.Id} desbloqueada y eliminada correctamente en {taskTimer.Elapsed.TotalSeconds}s.");
        }

        /// <summary>
        /// Reads the margin constant from the server and stores it in Ajustes only when it parses
        /// as a whole number. On a failed parse, TryParse leaves valor at 0; that 0 is returned
        /// while the setting keeps its previous value.
        /// </summary>
        public async Task<long?> ObtenerMargenErrorHoraServidor()
        {
            Log.i($"Descargando Valor Constante {Constantes.NOMBRE_CONSTANTE_MARGEN_ERROR_HORA_SERVIDOR}.");
            var servicioWebGenericos = new ServicioWebGenericos();
            var margenErrorHoraServidor = await servicioWebGenericos.ObtenerValorConstante(Constantes.NOMBRE_CONSTANTE_MARGEN_ERROR_HORA_SERVIDOR);
            long valor;
            if (long.TryParse(margenErrorHoraServidor, out valor))
            {
                Ajustes.MargenErrorHoraServidor = valor;
            }
            return valor;
        }

        /// <summary>
        /// Returns false for a null order instead of reading its SolicitudTipo.
        /// </summary>
        public static bool EsProgramada(OT ot)
        {
            // El parámetro debe ser diferente de null para poder recuperar el valor de la propiedad SolicitudTipo.
            if (ot != null)
            {
                return EsProgramada(ot.SolicitudTipo);
            }
            return false;
        }
        /// <summary>
        /// True only when the request type is present, has a category id, and that id equals
        /// Categoria.Preventivo.Id. A missing type or category gives false.
        /// </summary>
        public static bool EsProgramada(SolicitudTipo solicitudTipo)
        {
            if (solicitudTipo != null && solicitudTipo.IdCategoriaSolicitudOT.HasValue)
            {
                return Categoria.Preventivo.Id.Equals(solicitudTipo.IdCategoriaSolicitudOT.Value);
            }
            return false;
        }

        /// <summary>
        /// Rewinds the order to the state before its current one. Trailing traces whose state
        /// equals the current state are removed, then the order takes the state of the new last
        /// trace. Example: trace states 2, 4, 4 with current state 4 drop both 4s and leave state
        /// 2. If every trace has the current state, the list empties and Last throws
        /// InvalidOperationException.
        /// </summary>
        public void DevolverOTPenultimoEstado(OT ot)
        {
            while (ot.EstadoOT.Id.Equals(ot.OTTrazas.Last().EstadoOT.Id))
            {
                ot.OTTrazas.Remove(ot.OTTrazas.Last());
            }
            ot.EstadoOT = ot.OTTrazas.Last().EstadoOT;
        }

        /// <summary>
        /// Removes traces from the end until the last one has state 1, then takes that state. State
        /// 1 must appear among the traces; otherwise the list empties and Last throws.
        /// </summary>
        public void DevolverOTEstadoPendiente(OT ot)
        {
            while (!1L.Equals(ot.OTTrazas.Last().EstadoOT.Id))
            {
                ot.OTTrazas.Remove(ot.OTTrazas.Last());
            }
            ot.EstadoOT = ot.OTTrazas.Last().EstadoOT;
        }

        /// <summary>
        /// Needs ot.Id and ot.IdTecnicoResponsable set, since reading .Value on a null id throws.
        /// PendienteSinc is set only when a new record was actually added, not when one was already
        /// open.
        /// </summary>
        public void GenerarRegistroHorasTecnicoSinFechaFin(DateTime fecha, OT ot)
        {
            if (GenerarRegistroHorasTecnicoSinFechaFin(ot.Id.Value, fecha, ot.IdTecnicoResponsable.Value, ot.NombreTecnicoResponsable, ot.OTRegistrosHorasTecnicos))
            {
                ot.PendienteSinc = true;
            }
        }

        /// <summary>
        /// Opens a record for the responsible technician, starting at fecha, unless one is already
        /// open. A record counts as open when it is not flagged for server deletion, has a start
        /// time and has no end time. The list is changed in place, and true is returned only when a
        /// record was appended.
        /// </summary>
        public bool GenerarRegistroHorasTecnicoSinFechaFin(long idOT, DateTime fecha, long idTecnicoResponsable, string nombreTecnicoResponsable, List<OTRegistroHorasTecnico> OTRegistrosHorasTecnicos)
        {
            bool registroAniadido = false;
            var servicio = new ServicioOT();
            var servicioOTRegistroHorasTecnicos = new ServicioOTRegistroHorasTecnico();

            var tecnico = new Operario()
            {
                Id = idTecnicoResponsable,
                Nombre = nombreTecnicoResponsable,
            };

            var registroSinFechaFin = OTRegistrosHorasTecnicos.Where(registro => !registro.EliminarDeServidor.GetValueOrDefault()).FirstOrDefault(registro => !registro.HoraFin.HasValue && registro.HoraInicio.HasValue); // Si existen, solo puede haber uno

            // Crea un nuevo registro si NO existe o NO está abierto.
            if (registroSinFechaFin == null)
            {
                // Example: a fecha of 14:05:30 on some day gives Fecha that day at midnight,
                // HoraInicio 14:05:30, TotalMinutos 0 and no end time.
                registroSinFechaFin = new OTRegistroHorasTecnico()
                {
                    IdOt = idOT,
                    Tecnico = tecnico,
                    Fecha = fecha.Date,
                    HoraInicio = fecha.TimeOfDay,
                    HoraFin = null,
                    TotalMinutos = 0,
                    PendienteSinc = true,
                };
                OTRegistrosHorasTecnicos.Add(registroSinFechaFin);
                registroAniadido = true;
            }

            return registroAniadido;
        }

        /// <summary>
        /// Closes the first open record (not flagged for deletion, start set, end missing) at fecha
        /// and returns every record it completed or created. If fecha is the record's day, the
        /// record is closed at fecha. If fecha is a later day, the record is closed at 23:59:59 and
        /// full-day and partial-day records are added up to fecha. If fecha is an earlier day, no
        /// record changes. With no open record or a null list, it returns an empty list and changes
        /// nothing.
        /// </summary>
        public List<OTRegistroHorasTecnico> CumplimentarRegistroHorasTecnicosSinFechaFin(OT ot, DateTime fecha)
        {
            var servicioOTRegistroHorasTecnicos = new ServicioOTRegistroHorasTecnico();
            OTRegistroHorasTecnico? registroSinFechaFin = null;
            var OTRegistrosHorasTecnicos = ot.OTRegistrosHorasTecnicos;
            var registrosCompletados = new List<OTRegistroHorasTecnico>();

            if (OTRegistrosHorasTecnicos != null)
            {
                registroSinFechaFin = OTRegistrosHorasTecnicos.FirstOrDefault(registro => !registro.EliminarDeServidor.GetValueOrDefault() && !registro.HoraFin.HasValue && registro.HoraInicio.HasValue);
            }

            if (registroSinFechaFin != null)
            {
                // Only the date parts are compared. Fecha must have a value here, or .Value
                // throws.
                if (fecha.Date.Equals(registroSinFechaFin.Fecha.Value.Date)) // Es mismo día
                {
                    var horaFinNueva = fecha.TimeOfDay;

                    // Caso en el que los registros son muy próximos (el diferencial de horas se calcula en minutos, con lo que
                    // si en menos de 60 segundos hay más de un registro, siendo el cambio en al menos un segundo, la diferencia
                    // no se calcularía correctamente).
                    if (horaFinNueva.Hours == registroSinFechaFin.HoraInicio.Value.Hours)
                    {
                        var diferencia = horaFinNueva - (registroSinFechaFin.HoraInicio.Value);
                        if (diferencia.TotalSeconds < 60)
                        {
                            // Example: a start of 10:15:30 and a fecha of 10:15:50 (20 s apart,
                            // same hour) give an end of 10:16:30. Minutes + 1 may reach 60, and
                            // the TimeSpan constructor carries it over, so a 10:59:30 start ends
                            // at 11:00:30. Gaps that cross an hour boundary skip this adjustment.
                            horaFinNueva = new TimeSpan(horaFinNueva.Hours, registroSinFechaFin.HoraInicio.Value.Minutes + 1, registroSinFechaFin.HoraInicio.Value.Seconds);
                        }
                    }

                    registroSinFechaFin.HoraFin = horaFinNueva;
                    // The minute total comes from CalcularDiferenciaHorasEnMinutos, using the end
                    // time after any adjustment.
                    registroSinFechaFin.TotalMinutos = servicioOTRegistroHorasTecnicos.CalcularDiferenciaHorasEnMinutos(registroSinFechaFin.HoraInicio, horaFinNueva);
                    registroSinFechaFin.PendienteSinc = true;
                    registrosCompletados.Add(registroSinFechaFin);
                }
                else if (fecha.Date > registroSinFechaFin.Fecha.Value.Date) // Es día posterior
                {
                    // Example: a record opened on day D at 22:00 and closed with a fecha of D+2 at
                    // 09:30 ends at 23:59:59 on D. The loop then adds D+1 from 00:00:00 to
                    // 23:59:59, and the final record covers D+2 from 00:00:00 to 09:30.
                    registroSinFechaFin.HoraFin = new TimeSpan(23, 59, 59);
                    registroSinFechaFin.TotalMinutos = servicioOTRegistroHorasTecnicos.CalcularDiferenciaHorasEnMinutos(registroSinFechaFin.HoraInicio, registroSinFechaFin.HoraFin);
                    registroSinFechaFin.PendienteSinc = true;
                    registrosCompletados.Add(registroSinFechaFin);

                    var fechaSiguiente = registroSinFechaFin.Fecha.Value.AddDays(1);
                    // Runs once for each whole day strictly between the record's date and fecha.
                    // For consecutive days it does not run.
                    while (fechaSiguiente.Date < fecha.Date)
                    {
                        var registroDiaSiguiente = new OTRegistroHorasTecnico()
                        {
                            IdOt = ot.Id,
                            Tecnico = registroSinFechaFin.Tecnico,
                            Fecha = fechaSiguiente.Date,
                            HoraInicio = new TimeSpan(0, 0, 0),
                            HoraFin = new TimeSpan(23, 59, 59),
                            PendienteSinc = true,
                        };
                        registroDiaSiguiente.TotalMinutos = servicioOTRegistroHorasTecnicos.CalcularDiferenciaHorasEnMinutos(registroDiaSiguiente.HoraInicio, registroDiaSiguiente.HoraFin);
                        OTRegistrosHorasTecnicos.Add(registroDiaSiguiente);
                        registrosCompletados.Add(registroDiaSiguiente);
                        fechaSiguiente = fechaSiguiente.Date.AddDays(1);
                    }

                    // The final record is closed at fecha, so after this branch none of the
                    // order's records is left open.
                    var registroDiaActual = new OTRegistroHorasTecnico()
                    {
                        IdOt = ot.Id,
                        Tecnico = registroSinFechaFin.Tecnico,
                        Fecha = fecha.Date,
                        HoraInicio = new TimeSpan(0, 0, 0),
                        HoraFin = fecha.TimeOfDay,
                        PendienteSinc = true,
                    };
                    registroDiaActual.TotalMinutos = servicioOTRegistroHorasTecnicos.CalcularDiferenciaHorasEnMinutos(registroDiaActual.HoraInicio, registroDiaActual.HoraFin);
                    OTRegistrosHorasTecnicos.Add(registroDiaActual);
                    registrosCompletados.Add(registroDiaActual);
                }
                // Set whenever an open record was found, including when fecha is before the
                // record's date and nothing was closed.
                ot.PendienteSinc = true;
            }

            return registrosCompletados;
        }

        /// <summary>
        /// Same as ObtenerYComprobarFechaActualServidor, but the alert is never shown.
        /// </summary>
        public async Task<DateTime> ObtenerFechaActualServidor()
        {
            return await ObtenerYComprobarFechaActualServidor(false);
        }
        /// <summary>
        /// Starts from the device time. The server time is fetched and compared only for users with
        /// REGLA_APP_OT_2_CONTROL_HORA_SERVIDOR, and only when a margin has been loaded into
        /// Ajustes. If the absolute difference in milliseconds exceeds the margin, the server time
        /// is returned instead and an alert may be shown. Without the rule, no server call is made.
        /// </summary>
        public async Task<DateTime> ObtenerYComprobarFechaActualServidor(bool mostrarNotificacionHoraIncorrecta = true)
        {
            var fechaActual = UtilidadesFecha.ObtenerFechaActual();

            if (UtilidadesSeguridad.UsuarioTieneRegla(Constantes.REGLA_APP_OT_2_CONTROL_HORA_SERVIDOR))
            {
                var servicioGenericos = new ServicioGenericos();
                DateTime fechaActualServidor = await servicioGenericos.ObtenerFechaActualServidor();
                if (Ajustes.MargenErrorHoraServidor != null)
                {
                    // Dividing ticks by TicksPerMillisecond gives whole milliseconds, and Math.Abs
                    // makes a clock that is ahead count the same as one that is behind.
                    var diferencia = Math.Abs((fechaActualServidor - fechaActual).Ticks / TimeSpan.TicksPerMillisecond);
                    if (diferencia > Ajustes.MargenErrorHoraServidor)
                    {
                        TimeSpan t = TimeSpan.FromMilliseconds((double)diferencia);
                        string tiempoIncorrecto = "";
                        // Builds a readable gap that starts at the largest non-zero unit and
                        // includes every smaller unit down to seconds. Example: 3,725,400 ms gives
                        // "01h 02m 05s" and 3,600,000 ms gives "01h 00m 00s". A gap under one
                        // second, such as 450 ms, gives only "450ms".
                        if (t.Days > 0)
                        {
                            tiempoIncorrecto += $"{t.Days:D2}d";
                        }
                        if (t.Hours > 0 || !string.IsNullOrWhiteSpace(tiempoIncorrecto))
                        {
                            tiempoIncorrecto += (!string.IsNullOrEmpty(tiempoIncorrecto) ? " " : "") + $"{t.Hours:D2}h";
                        }
                        if (t.Minutes > 0 || !string.IsNullOrWhiteSpace(tiempoIncorrecto))
                        {
                            tiempoIncorrecto += (!string.IsNullOrEmpty(tiempoIncorrecto) ? " " : "") + $"{t.Minutes:D2}m";
                        }
                        if (t.Seconds > 0 || !string.IsNullOrWhiteSpace(tiempoIncorrecto))
                        {
                            tiempoIncorrecto += (!string.IsNullOrEmpty(tiempoIncorrecto) ? " " : "") + $"{t.Seconds:D2}s";
                        }
                        if (string.IsNullOrWhiteSpace(tiempoIncorrecto))
                        {
                            tiempoIncorrecto += $"{t.Milliseconds:D3}ms";
                        }
                        if (mostrarNotificacionHoraIncorrecta)
                        {
                            UtilidadesDialogos.Alerta(Traductor.Traducir("fichaOT.error.horaDispositivoIncorrecto", tiempoIncorrecto));
                        }

                        // The server time is used whether or not the alert was shown.
                        fechaActual = fechaActualServidor;
                    }
                }
            }

            return fechaActual;
        }
        /// <summary>
        /// Reconciles a server list of orders with local data, replacing entries of listaOTs in
        /// place. A locally stored order is deleted if this session does not hold its lock, or
        /// unassigned and deleted if the technician's removal date has passed; otherwise it gets
        /// its local sync and error flags. An order not stored locally is fetched, locked and
        /// stored when it belongs to the current user, is in state 1, 2 or 3, and its technician
        /// has not been removed.
        /// </summary>
        public async Task ComprobarOTsAsignadasYEliminarOGuardarLocal(List<OT> listaOTs)
        {
            var baseDatosOT = new BaseDatosOT();
            var listaIdsOtsActualizadas = new List<long>();
            var ServicioRegistroLogOT = new ServicioRegistroLog();
            // Read before any change, to compare against the orders newly fetched in this run.
            var idsOTsEnEjecucionAntiguas = await ObtenerIdsOTsEnEjecucion();

            var numeroOts = listaOTs.Count();
            var contador = 0;
            // The checked time is fetched lazily, at most once per call, and only when a branch
            // needs it.
            DateTime? fechaActual = null;

            // One query finds which ids already exist locally, instead of one query per order.
            var otsEnLocal = await baseDatosOT.ObtenerIdsOTsExistenLocal(listaOTs.Select(ot => ot.Id.Value).ToList());

            while (contador < numeroOts)
            {
                if (otsEnLocal.Contains(listaOTs[contador].Id.Value)) // La OT existe en local
                {
                    if (!fechaActual.HasValue)
                    {
                        fechaActual = await ObtenerFechaActualServidor();
                    }

                    if (listaOTs[contador].IdAppSesionBloq != Ajustes.IdSesion)
                    {
                        // Si el usuario no es el que tiene bloqueada la OT, eliminamos la OT de local si es que la tiene.
                        var ot = await ObtenerOTLocal(listaOTs[contador].Id.Value);
                        // Deleted with desbloquear false, so no unlock request is sent to the
                        // server.
                        await EliminarOTLocal(ot, false);
                        // La ot no vendrá en la lista, así que nos aseguramos que pase desapercibida en la UI (no saldrán botones).
                        listaOTs[contador] = ot;
                    }
                    else if (listaOTs[contador].FechaBajaTecnicoResponsable.HasValue && listaOTs[contador].FechaBajaTecnicoResponsable < fechaActual) // La OT estaba bloqueada por el técnico usuario, pero el técnico ha quedado desasignado
                    {
                        // La OT no vendrá en la lista, así que nos aseguramos que pase desapercibida en la UI (no saldrán botones).
                        var ot = await ObtenerOTLocal(listaOTs[contador].Id.Value);
                        // The entry is replaced by the local copy after unassigning and is marked
                        // not assignable.
                        listaOTs[contador] = await DesasignarOTYEliminarLocal(ot, fechaActual.Value);
                        listaOTs[contador].Asignable = false;
                    }
                    else
                    {
                        // The sync flags and error message shown for this entry are read from the
                        // local row.
                        listaOTs[contador].PendienteSinc = await baseDatosOT.EsPendienteSinc(listaOTs[contador].Id.Value);
                        listaOTs[contador].ErrorSinc = await baseDatosOT.TieneErrorSinc(listaOTs[contador].Id.Value);
                        if (listaOTs[contador].ErrorSinc)
                        {
                            listaOTs[contador].MensajeErrorSinc = await baseDatosOT.ObtenerMensajeErrorSinc(listaOTs[contador].Id.Value);
                        }
                    }
                }
                else
                {
                    if (listaOTs[contador].IdUsuarioTecnicoResponsable == Ajustes.IdUsuario)
                    {
                        // La OT está asignada y el estado puede modificarse.
                        if (listaOTs[contador].EstadoOT.Id.Equals((long)1) || listaOTs[contador].EstadoOT.Id.Equals((long)2) || listaOTs[contador].EstadoOT.Id.Equals((long)3))
                        {
                            if (!fechaActual.HasValue)
                            {
                                fechaActual = await ObtenerFechaActualServidor();
                            }

                            // Proceeds when there is no removal date or when it lies after the
                            // current time; a removal date equal to the current time does not
                            // proceed.
                            if (!listaOTs[contador].FechaBajaTecnicoResponsable.HasValue || (listaOTs[contador].FechaBajaTecnicoResponsable.HasValue && listaOTs[contador].FechaBajaTecnicoResponsable > fechaActual))
                            {
                                // Fetches with locking. A failure here throws out of this method
                                // and ends the loop for the remaining orders.
                                listaOTs[contador] = await ObtenerOTServidorYGuardarLocal((long)(listaOTs[contador].Id), true);
                                // Only ids fetched in this call are recorded, for the in-execution
                                // check below.
                                listaIdsOtsActualizadas.Add((long)(listaOTs[contador].Id));
                            }
                        }
                    }
                }

                contador++;
            }

            // Ajusta el estado de las OTs en ejecución si es necesario
            var idsOTsEnEjecucionNuevas = await ObtenerIdsOTsEnEjecucion(null, listaIdsOtsActualizadas);
            // Checks only when at least one newly fetched order is in execution and, counting
            // those found before, more than one is. Example: 1 old and 1 new passes; 0 old and 1
            // new does not; 2 old and 0 new does not.
            if (idsOTsEnEjecucionNuevas.Count > 0 && idsOTsEnEjecucionAntiguas.Count + idsOTsEnEjecucionNuevas.Count > 1)
            {
                await ComprobarOTsEnEjecucion(idsOTsEnEjecucionNuevas);
            }
        }

        /// <summary>
        /// Without the REGLA_APP_OT_2_SOLO_UNA_OT_EN_EJECUCION rule nothing happens. With it, the
        /// user is alerted and then the newly fetched in-execution orders are stopped and pushed.
        /// </summary>
        private async Task ComprobarOTsEnEjecucion(List<long> idsOTsEnEjecucionNuevas)
        {
            bool pararOTsNuevas = false;

            if (UtilidadesSeguridad.UsuarioTieneRegla(Constantes.REGLA_APP_OT_2_SOLO_UNA_OT_EN_EJECUCION))
            {
                pararOTsNuevas = true;
                await UtilidadesDialogos.AlertaAsync(Traductor.Traducir("mensajes.ot.pararOTsNuevas"));
            }

            if (pararOTsNuevas)
            {
                await PararYActualizarOTs(idsOTsEnEjecucionNuevas);
            }
        }

        /// <summary>
        /// Returns whatever the server call yields for the created order, which may be null;
        /// nothing is stored locally.
        /// </summary>
        public async Task<long?> CrearOTCorrectiva(long? idOT, string asunto, string observaciones)
        {
            var servicioOT = new ServicioWebOT();
            var result = await servicioOT.CrearOTCorrectiva(idOT, asunto, observaciones);
            return result;
        }

        /// <summary>
        /// Moves the order to state 2 with a trace of type 19, opens an hour record at fecha, and
        /// sets FechaInicioReal only the first time. Nothing is sent to the server; PendienteSinc
        /// marks the order for the next push.
        /// </summary>
        public async Task Iniciar(OT ot, DateTime fecha, string? observacionesTraza = null)
        {
            var servicioEstadoOT = new ServicioEstadoOT();
            var servicioOTTraza = new ServicioOTTraza();

            var estado = await servicioEstadoOT.ObtenerEstadoOT(2L);

            var ot_traza = await servicioOTTraza.GenerarTraza(ot.Id.Value, 19L, estado.Id.Value, fecha, "", observacionesTraza);

            GenerarRegistroHorasTecnicoSinFechaFin(fecha, ot);

            ot.EstadoOT = estado;
            ot.OTTrazas.Add(ot_traza);
            if (!ot.FechaInicioReal.HasValue)
            {
                ot.FechaInicioReal = fecha;
            }
            ot.PendienteSinc = true;
        }
        /// <summary>
        /// Moves the order to state 3, closes the open hour record at fecha and marks the order
        /// pending. The actual start and end dates are left as they are.
        /// </summary>
        public async Task Parar(OT ot, DateTime fecha, string? observacionesTraza = null)
        {
            var servicioEstadoOT = new ServicioEstadoOT();
            var servicioOTTraza = new ServicioOTTraza();

            var estado = await servicioEstadoOT.ObtenerEstadoOT(3L);

            var ot_traza = await servicioOTTraza.GenerarTraza(ot.Id.Value, 19L, estado.Id.Value, fecha, "", observacionesTraza);

            CumplimentarRegistroHorasTecnicosSinFechaFin(ot, fecha);

            ot.EstadoOT = estado;
            ot.OTTrazas.Add(ot_traza);
            ot.PendienteSinc = true;
        }
        /// <summary>
        /// Moves the order to state 4, closes the open record and always overwrites FechaFinReal
        /// with fecha. Returns the records completed by the closing.
        /// </summary>
        public async Task<List<OTRegistroHorasTecnico>> Finalizar(OT ot, DateTime fecha, string? observacionesTraza = null)
        {
            var servicioEstadoOT = new ServicioEstadoOT();
            var servicioOTTraza = new ServicioOTTraza();

            var estado = await servicioEstadoOT.ObtenerEstadoOT(4L);

            var ot_traza = await servicioOTTraza.GenerarTraza(ot.Id.Value, 19L, estado.Id.Value, fecha, "", observacionesTraza);

            var registrosCompletados = CumplimentarRegistroHorasTecnicosSinFechaFin(ot, fecha);

            ot.EstadoOT = estado;
            ot.OTTrazas.Add(ot_traza);
            ot.FechaFinReal = fecha;
            ot.PendienteSinc = true;

            return registrosCompletados;
        }
        /// <summary>
        /// Like Finalizar but with state 6, and FechaFinReal is set only if not already present, so
        /// a date set by Finalizar is kept.
        /// </summary>
        public async Task<List<OTRegistroHorasTecnico>> Cerrar(OT ot, DateTime fecha, string? observacionesTraza = null)
        {
            var servicioEstadoOT = new ServicioEstadoOT();
            var servicioOTTraza = new ServicioOTTraza();

            var estado = await servicioEstadoOT.ObtenerEstadoOT(6L);

            var ot_traza = await servicioOTTraza.GenerarTraza(ot.Id.Value, 19L, estado.Id.Value, fecha, "", observacionesTraza);

            var registrosCompletados = CumplimentarRegistroHorasTecnicosSinFechaFin(ot, fecha);

            ot.EstadoOT = estado;
            ot.OTTrazas.Add(ot_traza);
            if (!ot.FechaFinReal.HasValue)
            {
                ot.FechaFinReal = fecha;
            }
            ot.PendienteSinc = true;

            return registrosCompletados;
        }

        /// <summary>
        /// Local query in which either list may be null.
        /// ComprobarOTsAsignadasYEliminarOGuardarLocal passes listaIdsIn to limit it to orders
        /// fetched in that run.
        /// </summary>
        public async Task<List<long>> ObtenerIdsOTsEnEjecucion(List<long>? listaIdsNotIn = null, List<long>? listaIdsIn = null)
        {
            var baseDatosOT = new BaseDatosOT();
            return await baseDatosOT.ObtenerIdsOTsEnEjecucion(listaIdsNotIn, listaIdsIn);
        }

        /// <summary>
        /// Loads the local orders for the ids, then for each one stops it, pushes it to the server
        /// and saves the result. It uses the same concurrency limit and per-order error flagging as
        /// the other batches, but no progress counters.
        /// </summary>
        public async Task PararYActualizarOTs(List<long> listaIdsOTsParar)
        {
            ServicioRegistroLog servicioRegistroLog = new ServicioRegistroLog();

            Log.i("**************************************************************************************************************************");
            Log.i($"Inicio proceso de parar OTs.");

            Stopwatch timer = new Stopwatch();
            timer.Start();

            List<OT> idsOTsParadasCorrectamente = new();
            List<(OT ot, Exception Exception)> idsOTsNoParadasConErrores = new();

            // 1. Obtiene las OTs.
            List<OT> OTsParar = await ObtenerOTs(listaIdsOTsParar);

            // 2. Contador del número de OTs a actualizar.
            Log.i($"Número de OTs a actualizar = {listaIdsOTsParar.Count}.");

            int concurrencia = Ajustes.NumeroConcurrenciaOTs;

            // 3. Crea una lista de tareas para obtener las OTs de forma simultánea.
            var pararOTsTasks = new List<Task<OT?>>();
            var tasks = new List<Task<OT?>>();
            for (int index = 0; index < OTsParar.Count(); index++)
            {
                var ot = OTsParar[index];

                // pararOTsTasks stays in the same order as OTsParar for the error loop.
                var task = PararYActualizarOTservidor(ot);
                // 4. Ejecutar la tarea en un hilo en segundo plano
                tasks.Add(task);

                pararOTsTasks.Add(task);

                if (tasks.Count == concurrencia)
                {
                    // Esperar a que al menos una tarea se complete antes de agregar más tareas
                    Task<OT?> completedTask = await Task.WhenAny([task]);
                    tasks.Remove(completedTask);
                }
            }

            // Esperar a que todas las tareas se completen.
            try
            {
                await Task.WhenAll(pararOTsTasks);
            }
            catch (Exception)
            {
                // Error ya gestionado por task
            }

            // Gestión de errores.
            for (int index = 0; index < pararOTsTasks.Count(); index++)
            {
                var task = pararOTsTasks.ElementAt(index);
                var ot = OTsParar.ElementAt(index);

                if (task.IsFaulted)
                {
                    Exception e = task.Exception!.InnerException!;
                    try
                    {
                        // Logs.
                        await servicioRegistroLog.GuardarRegistroLog("Ha ocurrido un error en el proceso de parar OTs.", e.Message, e.StackTrace);

                        // Flag "!" en OT.
                        string mensaje = Traductor.Traducir("general.errorInterno");
                        if (e is ElneTia && !string.IsNullOrWhiteSpace(e.Message))
                        {
                            mensaje = e.Message;
                        }
                        ActualizarErrorSincLocal(ot, true, mensaje).SafeFireAndForget(false);
                    }
                    finally
                    {
                        Log.e("Ha ocurrido un error al actualizar una ot en servidor.", e);
                        idsOTsNoParadasConErrores.Add((ot, e));
                    }
                }
                else
                {
                    idsOTsParadasCorrectamente.Add(ot);
                }
            }

            Log.i($"Número de OTs actualizadas correctamente {idsOTsParadasCorrectamente.Count()}.");
            Log.i($"Número de OTs actualizadas con errores {idsOTsNoParadasConErrores.Count()}.");

            timer.Stop();
            Log.i($"Proceso de actualizar OTs pendientes de sincronizar terminado en {timer.Elapsed.TotalSeconds}s.");
            Log.i("**************************************************************************************************************************");
        }
        /// <summary>
        /// The stop time comes from ObtenerFechaActualServidor, so it is the device time unless the
        /// clock check substitutes the server's. If the push throws, the stopped state exists only
        /// on the in-memory object and is not saved locally.
        /// </summary>
        public async Task<OT?> PararYActualizarOTservidor(OT? ot)
        {
            DateTime fechaActual = await ObtenerFechaActualServidor();
            await Parar(ot, fechaActual);

            // Actualiza OT en servidor.
            ot = await ActualizarOTServidor(ot, ot.IdTecnicoResponsable);

            // Actualiza OT en local (y quita la marca de pendiente sinc).
            GuardarLocal(ot);

            return ot;
        }

        /// <summary>
        /// Closes the order directly on the server and returns the order it sends back; no local
        /// data is touched here.
        /// </summary>
        public async Task<OT?> CerrarOtOnline(long idOT)
        {
            var servicioOT = new ServicioWebOT();
            var result = await servicioOT.CerrarOTOnline(idOT);
            return result;
        }

        /// <summary>
        /// Only orders that pass EsProgramada and have both EjeOtAntesFechaIni and
        /// FechaInicioPrevista set can be refused. When the flag is true, execution is allowed;
        /// when it is false, execution is allowed once the current date reaches
        /// FechaInicioPrevista. A null order or a missing value means allowed. Example: flag false
        /// and a planned start of tomorrow gives false.
        /// </summary>
        public bool ComprobarPermiteEjecucion(OT? ot)
        {

            var permiteEjecucion = true;

            if (ot != null && EsProgramada(ot))
            {
                if (ot.EjeOtAntesFechaIni.HasValue)
                {
                    if (ot.FechaInicioPrevista.HasValue)
                    {
                        permiteEjecucion = ot.EjeOtAntesFechaIni.Value;

                        if (!permiteEjecucion)
                        {
                            // Uses the device time directly, not the server-checked time.
                            permiteEjecucion = UtilidadesFecha.ObtenerFechaActual() >= ot.FechaInicioPrevista;
                        }
                    }
                }
            }

            return permiteEjecucion;
        }

        /// <summary>
        /// Deletes the stored hour records through the hour-record service when the order has an
        /// id, and rewinds it to state 1 unless it is already there. It then clears the actual
        /// start and end dates and replaces the hour-record list with an empty one. PendienteSinc
        /// is not changed here.
        /// </summary>
        public async Task EliminarRegistrosHorasYVolverEstadoPendiente(OT ot)
        {
            var servicioOTRegistroHorasTecnico = new ServicioOTRegistroHorasTecnico();

            // Eliminar los registros de horas de la OT
            if (ot.Id.HasValue)
            {
                await servicioOTRegistroHorasTecnico.EliminarRegistrosDeOT(ot.Id.Value);
            }

            // Volver el estado de la ot a Pendiente
            if (!1L.Equals(ot.EstadoOT.Id))
            {
                DevolverOTEstadoPendiente(ot);
            }
            ot.FechaInicioReal = null;
            ot.FechaFinReal = null;
            ot.OTRegistrosHorasTecnicos = new List<OTRegistroHorasTecnico>();
        }
    }
}
