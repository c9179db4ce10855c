/*
 * View model for the main page: it loads the app's data, exposes the list of services, and runs a
 * one-line direct request form with a notification badge. Loading starts from LoadDataAsync or the
 * refresh command and always goes through CargarDatosApp. CargarDatosApp first checks the server
 * connection in PreActualizarDatosApp, then downloads tables, services, icons and titles in
 * parallel while MostrarCargando and TextoCargando drive the progress display. OnStart and
 * OnResume only recount unread notifications. Taps on services and on the direct request button go
 * through the CanClick/DisableClick/EnableClick guard, so only one navigation or send runs at a
 * time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Controls.UserDialogs.Maui;
using RenleZa.Nucleo;
using RenleZa.Nucleo.Componentes;
using RenleZa.Nucleo.Elementos;
using RenleZa.Nucleo.Modelo;
using RenleZa.Nucleo.Utilidades;
using RenleZa.Negocio.Servicio;
using RenleZa.Presentacion.Vista;
using RenleZa.Recursos.Diccionario;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Devices;
using RenleZa.ServicioWeb.Servicio;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using static RenleZa.Nucleo.Elementos.TaskExtensions;

namespace RenleZa.Presentacion.ModeloVista
{
    public class PaginaPrincipalModeloVista : BaseModeloVista
    {
        /// <summary>
        /// Backing flag for the loading state; its setter also controls whether the refresh command
        /// can run and clears the loading text.
        /// </summary>
        private bool _MostrarCargando;
        public bool MostrarCargando
        {
            get { return _MostrarCargando; }
            set
            {
                SetValue(ref _MostrarCargando, value);
                // The refresh command's getter builds a new AsyncCommand whose can-execute is
                // !MostrarCargando, so raising this change makes bindings fetch a command that is
                // disabled while loading and enabled afterwards.
                OnPropertyChanged(nameof(CommandActualizarDatosApp));
                if (!MostrarCargando)
                {
                    // Clearing goes through the TextoCargando setter, so the null is queued behind
                    // any pending text update rather than applied at once.
                    TextoCargando = null;
                }
            }
        }

        private string _TextoCargando;
        public string TextoCargando
        {
            get
            {
                return _TextoCargando;
            }
            set
            {
                // The setter does not store the value directly; it queues an asynchronous update,
                // so the getter keeps returning the previous text until ActualizarTextoCargando
                // has run.
                ActualizarTextoCargando(value).SafeFireAndForget(false);
            }
        }

        /// <summary>
        /// Count and maximum of one, so text updates are applied strictly one at a time in arrival
        /// order.
        /// </summary>
        private SemaphoreSlim SemaforoActualizarTextoCargando = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Holds the semaphore for 100 ms after each change, so every text stays visible at least
        /// that long. For example, setting "A" and then null immediately shows "A" and applies null
        /// about 100 ms later.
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

        private ImageSource _ImagenCabecera;
        public ImageSource ImagenCabecera
        {
            get { return _ImagenCabecera; }
            set { SetValue(ref _ImagenCabecera, value); }
        }

        private int _NumeroNotificaciones;
        public int NumeroNotificaciones
        {
            get { return _NumeroNotificaciones; }
            set { SetValue(ref _NumeroNotificaciones, value); }
        }

        private TipoServicio _ServicioPadre;
        public TipoServicio ServicioPadre
        {
            get { return _ServicioPadre; }
            set { SetValue(ref _ServicioPadre, value); }
        }

        private List<TipoServicio> _ListaServicios;
        public List<TipoServicio> ListaServicios
        {
            get { return _ListaServicios; }
            set { SetValue(ref _ListaServicios, value); }
        }

        private ImageSource _IconoAtras;
        public ImageSource IconoAtras
        {
            get { return _IconoAtras; }
            set { SetValue(ref _IconoAtras, value); }
        }

        private TipoServicio _ServicioSolicitudDirecta;
        public TipoServicio ServicioSolicitudDirecta
        {
            get { return _ServicioSolicitudDirecta; }
            set
            {
                SetValue(ref _ServicioSolicitudDirecta, value);
            }
        }

        private string _TituloSolicitudDirecta;
        public string TituloSolicitudDirecta
        {
            get { return _TituloSolicitudDirecta; }
            set
            {
                SetValue(ref _TituloSolicitudDirecta, value);
            }
        }

        private string _TextoSolicitudDirecta;
        public string TextoSolicitudDirecta
        {
            get { return _TextoSolicitudDirecta; }
            set
            {
                SetValue(ref _TextoSolicitudDirecta, value);
            }
        }

        private ImageSource _IconoSolicitudDirecta;
        public ImageSource IconoSolicitudDirecta
        {
            get { return _IconoSolicitudDirecta; }
            set
            {
                SetValue(ref _IconoSolicitudDirecta, value);
            }
        }

        /// <summary>
        /// True while a direct request is being sent; reset in EnviarSolicitudDirecta on every
        /// path.
        /// </summary>
        private bool _EnviarSolicitudDirectaCargando;
        public bool EnviarSolicitudDirectaCargando
        {
            get { return _EnviarSolicitudDirectaCargando; }
            set { SetValue(ref _EnviarSolicitudDirectaCargando, value); }
        }

        private bool _MostrarSolicitudDirecta;
        public bool MostrarSolicitudDirecta
        {
            get { return _MostrarSolicitudDirecta; }
            set { SetValue(ref _MostrarSolicitudDirecta, value); }
        }

        /// <summary>
        /// Kept in step with ListaServicios by DescargarServicios, including when the download
        /// fails.
        /// </summary>
        private bool _ListaServiciosVacia;
        public bool ListaServiciosVacia
        {
            get { return _ListaServiciosVacia; }
            set { SetValue(ref _ListaServiciosVacia, value); }
        }

        public IAsyncCommand CommandActualizarDatosApp
        {
            get
            {
                // A new command is created on each read; its can-execute blocks a manual refresh
                // while a load is already in progress.
                return new AsyncCommand(
                    () => CargarDatosApp(true),
                    () => !MostrarCargando
                );
            }
        }

        public IAsyncCommand CommandNotificaciones
        {
            get
            {
                return new AsyncCommand(AbrirPaginaNotificaciones);
            }
        }

        public ICommand Boton_TappedCommand
        {
            get
            {
                // Forwards the tapped service to Servicio_Tapped, which decides whether anything
                // opens.
                return new Command<TipoServicio>(servicio =>
                {
                    Servicio_Tapped(servicio);
                });
            }
        }

        public ICommand SolicitudDirecta_TappedCommand
        {
            get
            {
                // Async lambda inside a plain Command, so the command itself does not observe the
                // task; errors must be caught inside it.
                return new Command(async () =>
                {
                    // The task is awaited; exceptions from EnviarSolicitudDirecta are reported
                    // here.
                    try
                    {
                        await EnviarSolicitudDirecta();
                    }
                    catch (System.Exception excepcion)
                    {
                        await TratarExcepcionAsync(excepcion, "Error al enviar solicitud directa.");
                    }
                });
            }
        }

        public override void OnStart()
        {
            base.OnStart();
            // Started without awaiting, so the notification badge refreshes in the background each
            // time the page starts.
            ContarNotificacionesNoLeidas().SafeFireAndForget(false).CheckFire(VistaCancellationToken);
        }

        public override void OnResume()
        {
            base.OnResume();
            // Same background recount as OnStart, so unread notifications that arrive while the
            // app is suspended show up on return.
            ContarNotificacionesNoLeidas().SafeFireAndForget(false).CheckFire(VistaCancellationToken);
        }

        public override async Task LoadDataAsync()
        {
            // The initial load passes false; the refresh command passes true.
            await CargarDatosApp(false);
        }

        /// <summary>
        /// Antes de actualzar los datos de la APP
        /// </summary>
        private async Task<bool> PreActualizarDatosApp(bool actualizar)
        {
            // Called at the start of CargarDatosApp. It returns true when the main download may
            // continue, and false when there is no connection or a preliminary step throws.
            ServicioGenericos servicioGenericos = new ServicioGenericos();
            ServicioDocumento servicioDocumento = new ServicioDocumento();
            ServicioSesion servicioSesion = new ServicioSesion();
            ServicioUsuario servicioUsuario = new ServicioUsuario();

            try
            {
                if (await UtilidadesServicioWeb.HayConexionServidor().CheckFire(VistaCancellationToken))
                {
                    // With a connection, server data is fetched before the session is validated
                    // against the server, and both finish before true is returned.
                    await servicioGenericos.ObtenerDatosServidor();
                    await servicioSesion.ValidarInformacionServidor();
                    return true;
                }
                else
                {
                    // Offline, only the header image is loaded from the locally stored id, falling
                    // back to "obnevo_logo", so the header still shows something.
                    await Task.WhenAll(new List<Task>
                    {
                        servicioDocumento.CargarImagenCache(() => Ajustes.IdImagenCabecera,
                            () => ImagenCabecera, (ImageSource imagen) => ImagenCabecera = imagen, "obnevo_logo")
                            .CheckFire(VistaCancellationToken)
                    }.ToList())
                        .CheckFire(VistaCancellationToken);

                    UtilidadesDialogos.Toast(Traductor.Traducir("paginaPrincipal.error.actualizarSinConexion"));

                    return false;
                }
            }
            catch (System.Exception excepcion)
            {
                // Any failure is reported and reported as false, so CargarDatosApp stops without
                // downloading tables.
                await TratarExcepcionAsync(excepcion, "Error en el las tareas previas al actualizar datos de App.");

                return false;
            }
            finally
            {
                // Runs on every path, including success, offline and error, and is not awaited, so
                // the side menu reloads without delaying the result.
                UtilidadesPresentacion.RecargarMenuLateral().SafeFireAndForget(false).CheckFire(VistaCancellationToken);
            }
        }

        /// <summary>
        /// Descarga datos nuisarios
        /// </summary>
        private async Task CargarDatosApp(bool actualizar)
        {
            // Set before anything else so the refresh command is disabled during the whole load.
            // Every early return below resets it to false.
            MostrarCargando = true;

            Log.i("Inicio proceso de actualizar Datos de APP.");

            // Measures the whole load for the completion log message.
            Stopwatch timer = new Stopwatch();
            timer.Start();

            bool hayConexion = await PreActualizarDatosApp(actualizar);
            if (!hayConexion)
            {
                MostrarCargando = false;
                return;
            }

            ServicioGenericos servicioGenericos = new ServicioGenericos();
            ServicioUsuario servicioUsuario = new ServicioUsuario();
            ServicioTipoDocumento servicioTipoDocumento = new ServicioTipoDocumento();
            ServicioTipoHora servicioTipoHora = new ServicioTipoHora();
            ServicioDocumento servicioDocumento = new ServicioDocumento();
            ServicioNotificacion servicioNotificacion = new ServicioNotificacion();
            ServicioRegistroLog servicioRegistroLog = new ServicioRegistroLog();
            ServicioEntidad servicioEntidad = new ServicioEntidad();

            // Goes through the serialized text queue described at TextoCargando.
            TextoCargando = Traductor.Traducir("paginaPrincipal.actualizarDatosApp.descargandoDatosApp");

            try
            {
                // Push-notification initialization must succeed before any table download; if it
                // throws, the load is abandoned and the error reported.
                await NotificacionesPush.InicializarOneSignal();
            }
            catch (System.Exception excepcion)
            {
                MostrarCargando = false;
                await TratarExcepcionAsync(excepcion, "Error al inicializar OneSignal.");

                return;
            }

            try
            {
                // The log is uploaded only when the local database is active, the user holds the
                // send-log functionality token and the EnviarLog setting is true.
                if (Ajustes.BDActivada && UtilidadesSeguridad.UsuarioTieneTokenFuncionalidad(Constantes.TOKEN_FUNCIONALIDAD_ENVIAR_LOG_SERVIDOR))
                {
                    if (Ajustes.EnviarLog == true)
                    {
                        await servicioRegistroLog.EnviarRegistroLogServidor();
                    }
                }

                // Si la versión del servidor es mayor o igual a 12.6
                // Nueva tabla de Entidad
                if (UtilidadesSeguridad.ComprobarVersionRenrotixMayorIgual(Ajustes.VersionRenrotix, Constantes.VERSION_RENROTIX_12_6))
                {
                    // The entity tables are fetched and awaited before the parallel batch starts,
                    // so everything in the batch runs after them.
                    await servicioEntidad.ObtenerDatosTablas()
                        .CheckFire(VistaCancellationToken);

                    // These tasks all start immediately and run concurrently. Task.WhenAll waits
                    // for every one; if any throws, the first exception is rethrown and handled by
                    // the catch below.
                    List<Task> listaTareas = new List<Task>
                    {
                        DescargarServicios().CheckFire(VistaCancellationToken),
                        CargarServicioSolicitudDirecta().CheckFire(VistaCancellationToken),
                        CargarIconoSolicitudDirecta().CheckFire(VistaCancellationToken),
                        CargarTituloSolicitudDirecta().CheckFire(VistaCancellationToken),
                        CargarImagenAtras().CheckFire(VistaCancellationToken),
                        servicioUsuario.ObtenerInformacionUsuario().CheckFire(VistaCancellationToken),
                        servicioDocumento.ObtenerTamanoMaximoFicheroServidor().CheckFire(VistaCancellationToken),
                        servicioRegistroLog.EliminarAnteriores(UtilidadesFecha.ObtenerFechaActual().AddDays(-30)).CheckFire(VistaCancellationToken),
                        servicioDocumento.CargarImagenCacheServidor(
                            Constantes.NOMBRE_CONSTANTE_IMAGEN_CABECERA,
                            () => { return Ajustes.IdImagenCabecera; },
                            (long? valorConsante) => { Ajustes.IdImagenCabecera = valorConsante; },
                            () => ImagenCabecera,
                            (ImageSource imagen) => ImagenCabecera = imagen,
                            "obnevo_logo"
                        )
                        .CheckFire(VistaCancellationToken)
                    };

                    if (Ajustes.BDActivada)
                    {
                        // Server notifications are downloaded into local storage only when the
                        // local database is active; otherwise ContarNotificacionesNoLeidas queries
                        // the server directly.
                        listaTareas.Add(servicioNotificacion.DescargarNotificacionesServidor().CheckFire(VistaCancellationToken));
                    }

                    // Log entries older than 30 days from the current date are deleted as part of
                    // this batch, for example everything before 1 March when run on 31 March.
                    await Task.WhenAll(listaTareas.ToList());

                    // Counted after the batch completes, so notifications downloaded above are
                    // included in the badge.
                    await ContarNotificacionesNoLeidas().CheckFire(VistaCancellationToken);
                }
                else
                {
                    // Older server versions only get the file size limit, the log cleanup and the
                    // header image; services, the direct request form and icons are not loaded on
                    // this path.
                    await Task.WhenAll(new List<Task>
                    {
                        servicioDocumento.ObtenerTamanoMaximoFicheroServidor().CheckFire(VistaCancellationToken),
                        servicioRegistroLog.EliminarAnteriores(UtilidadesFecha.ObtenerFechaActual().AddDays(-30)).CheckFire(VistaCancellationToken),
                        servicioDocumento.CargarImagenCacheServidor(
                            Constantes.NOMBRE_CONSTANTE_IMAGEN_CABECERA,
                            () => { return Ajustes.IdImagenCabecera; },
                            (long? valorConsante) => { Ajustes.IdImagenCabecera = valorConsante; },
                            () => ImagenCabecera,
                            (ImageSource imagen) => ImagenCabecera = imagen,
                            "obnevo_logo"
                        ).CheckFire(VistaCancellationToken)
                    }.ToList());
                }
            }
            catch (System.Exception excepcion)
            {
                // On any download failure the loading state is cleared before reporting, and the
                // completion log and iOS step below are skipped.
                MostrarCargando = false;
                await TratarExcepcionAsync(excepcion, "Error al descargar datos de Tablas.");
                return;
            }

            Log.i("Datos de Tablas descargados.");

            timer.Stop();
            Log.i("El proceso de actualizar Datos de APP ha terminado en " + timer.Elapsed.TotalSeconds + "s.");

            // The loading state is cleared here and, on iOS, set again for a second services
            // download. That causes a brief false/true transition in the loading state.
            MostrarCargando = false;

            // On iOS the services are downloaded once more on their own, with errors reported but
            // not ending the method, so the menu refresh below still runs.
            if (DeviceInfo.Platform == DevicePlatform.iOS)
            {
                MostrarCargando = true;
                try
                {
                    await DescargarServicios().CheckFire(VistaCancellationToken);
                }
                catch (System.Exception excepcion)
                {
                    await TratarExcepcionAsync(excepcion, "Error al descargar servicios.");
                }
                finally
                {
                    MostrarCargando = false;
                }
            }

            // Recargar los botones del menú.
            if (Application.Current.MainPage is FlyoutPage fPage)
            {
                // Switching the flyout behavior to Popover and back to Default makes the flyout
                // page lay out its menu again, so the reloaded buttons appear.
                fPage.FlyoutLayoutBehavior = FlyoutLayoutBehavior.Popover;
                fPage.FlyoutLayoutBehavior = FlyoutLayoutBehavior.Default;
            }
        }

        private async Task AbrirPaginaNotificaciones()
        {
            // DisableClick is used as the guard here: navigation proceeds only when it returns
            // true, and EnableClick in finally releases the guard even if the push fails.
            if (DisableClick())
            {
                try
                {
                    await Application.Current.MainPage.Navigation.PushAsync(new NotificacionesVista());
                }
                catch (System.Exception e)
                {
                    await TratarExcepcionAsync(e, "Error al abrir NotificacionesVista.");
                }
                finally
                {
                    EnableClick();
                }
            }
        }

        public void Servicio_Tapped(TipoServicio servicio)
        {
            // A null service, a null Id or an Id of -1 is ignored, so placeholder entries do
            // nothing when tapped.
            if (servicio != null && servicio.Id != null && servicio.Id != -1)
            {
                if (servicio.Solicitable)
                {
                    // Si el servicio no tiene hijos se inicia una ficha de solicitud.
                    if (servicio.ListaHijos == null || servicio.ListaHijos.Count == 0)
                    {
                        AbrirFichaSolicitud(servicio);
                    }
                }
            }
        }

        public async Task ContarNotificacionesNoLeidas()
        {
            ServicioNotificacion servicioNotificacion = new ServicioNotificacion();
            // With the local database the count comes from local storage. Otherwise all unread
            // notifications are fetched from the server and their number is used.
            if (Ajustes.BDActivada)
            {
                NumeroNotificaciones = await servicioNotificacion.ContarNotificacionesNoLeidas();
            }
            else
            {
                List<Notificacion> listaNotificaciones = await servicioNotificacion.ObtenerNotificacionesNoLeidasServidor();
                NumeroNotificaciones = listaNotificaciones.Count;
            }
        }

        /// <summary>
        /// Replaces ListaServicios with the server list. A null result keeps the previous list, and
        /// the empty flag is recalculated in finally even when the request throws.
        /// </summary>
        private async Task DescargarServicios()
        {
            ServicioTipoServicio servicioTipoServicio = new ServicioTipoServicio();

            try
            {
                // Cancelar la lista de servicios pendiente
                VistaCancellationTokenSource.Cancel();

                // Reiniciar el token source de la página
                VistaCancellationTokenSource = new CancellationTokenSource();

                // The request reads VistaCancellationToken after the reset, so a later call to
                // this method can cancel it in turn.
                List<TipoServicio> listaServicios = await servicioTipoServicio.ObtenerListaServicios(VistaCancellationToken, true);

                if (listaServicios != null)
                {
                    Console.WriteLine("Servicios descargados");
                    ListaServicios = listaServicios;

                    ListaServiciosVacia = listaServicios.Count() == 0;
                }
            }
            finally
            {
                // Recomputed from whatever list is current, so a failed or null download still
                // leaves the flag consistent with the list shown; a null list counts as empty.
                ListaServiciosVacia = (ListaServicios?.Count() ?? 0) == 0;
            }
        }

        private async Task CargarServicioSolicitudDirecta()
        {
            ServicioTipoServicio servicioTipoServicio = new ServicioTipoServicio();

            // Cleared before the request, so a failed request leaves no previous service behind;
            // MostrarSolicitudDirecta is only updated once the request returns.
            ServicioSolicitudDirecta = null;
            TipoServicio servicio = await servicioTipoServicio.ObtenerServicioSolicitudDirecta();

            // The direct request form is shown only when the server returns a service with a
            // non-null Id; otherwise it is hidden and the service cleared.
            if (servicio != null && servicio.Id != null)
            {
                ServicioSolicitudDirecta = servicio;
                MostrarSolicitudDirecta = true;
            }
            else
            {
                ServicioSolicitudDirecta = null;
                MostrarSolicitudDirecta = false;
            }
        }

        private async Task CargarTituloSolicitudDirecta()
        {
            ServicioGenericos servicioGenericos = new ServicioGenericos();

            // Used whenever no stored or server title is available.
            string tituloDefecto = Traductor.Traducir("paginaPrincipal.tituloSolicitudDirecta");

            try
            {
                // The stored title, or the default, is shown right away, before the server is
                // asked.
                if (Ajustes.TituloSolicitudDirecta != null)
                {
                    TituloSolicitudDirecta = Ajustes.TituloSolicitudDirecta ?? tituloDefecto;
                }
                else
                {
                    TituloSolicitudDirecta = tituloDefecto;
                }

                string tituloSolicitudDirecta = await servicioGenericos
                    .ObtenerTraduccionConstante(Constantes.NOMBRE_CONSTANTE_TAG_SOL_DIRECTA);

                // The server translation replaces and persists the title only when it is non-null
                // and differs from what is shown, so repeated loads with the same title change
                // nothing.
                if (tituloSolicitudDirecta != null && !TituloSolicitudDirecta.Equals(tituloSolicitudDirecta))
                {
                    Ajustes.TituloSolicitudDirecta = TituloSolicitudDirecta = tituloSolicitudDirecta;
                }
            }
            finally
            {
                // Ensures a visible title even if the server request throws; the exception still
                // propagates to the caller.
                TituloSolicitudDirecta ??= tituloDefecto;
            }
        }

        private async Task CargarIconoSolicitudDirecta()
        {
            ServicioDocumento servicioDocumento = new ServicioDocumento();
            ServicioWebGenericos servicioWebGenericos = new ServicioWebGenericos();

            // Implicit conversion from a file name to an ImageSource, used as the fallback icon.
            ImageSource iconoDefecto = "icono_flecha_enviar";

            try
            {
                // Cargar icono guardado
                if (Ajustes.IdIconoSolicitudDirecta != null)
                {
                    ImageSource iconoCacheado = await servicioDocumento.ObtenerImagenServidor((long)Ajustes.IdIconoSolicitudDirecta);
                    if (iconoCacheado != null && (IconoSolicitudDirecta == null || !IconoSolicitudDirecta.Equals(iconoCacheado)))
                    {
                        IconoSolicitudDirecta = iconoCacheado;
                    }
                    else
                    {
                        IconoSolicitudDirecta = iconoDefecto;
                    }
                }
                else if (IconoSolicitudDirecta == null)
                {
                    IconoSolicitudDirecta = iconoDefecto;
                }

                // Cargar nuevo icono
                string valorConstante = await servicioWebGenericos.ObtenerValorConstante(Constantes.NOMBRE_CONSTANTE_ICONO_SOL_DIRECTA);
                ImageSource imagenSolDirecta = valorConstante != null ? await servicioDocumento.ObtenerImagenServidor(long.Parse(valorConstante)) : null;

                if (imagenSolDirecta != null)
                {
                    // The icon and the stored id change only when the server id differs from the
                    // stored one. For example, stored 15 with constant "15" changes nothing, while
                    // constant "22" with an image found shows it and stores 22.
                    if (!long.Parse(valorConstante).Equals(Ajustes.IdIconoSolicitudDirecta))
                    {
                        IconoSolicitudDirecta = imagenSolDirecta;
                        Ajustes.IdIconoSolicitudDirecta = long.Parse(valorConstante);
                    }
                }
            }
            finally
            {
                // Guarantees an icon even when a request or parse throws.
                IconoSolicitudDirecta ??= iconoDefecto;
            }
        }

        private async Task CargarImagenAtras()
        {
            ServicioDocumento servicioDocumento = new ServicioDocumento();
            ServicioWebGenericos servicioWebGenericos = new ServicioWebGenericos();

            // Fallback back-arrow icon, converted from a file name like the direct request icon.
            ImageSource iconoDefecto = "icono_flecha_atras";

            try
            {
                // Cargar icono guardado
                if (Ajustes.IdIconoAtrasMenu != null)
                {
                    ImageSource iconoCacheado = await servicioDocumento.ObtenerImagenServidor((long)Ajustes.IdIconoAtrasMenu);
                    if (iconoCacheado != null && (IconoAtras == null || !IconoAtras.Equals(iconoCacheado)))
                    {
                        IconoAtras = iconoCacheado;
                    }
                    else
                    {
                        IconoAtras = iconoDefecto;
                    }
                }
                else if (IconoAtras == null)
                {
                    IconoAtras = iconoDefecto;
                }

                // Cargar nuevo icono
                string valorConstante = await servicioWebGenericos.ObtenerValorConstante(Constantes.NOMBRE_CONSTANTE_ICONO_ATRAS);
                ImageSource imagenAtras = valorConstante != null ? await servicioDocumento.ObtenerImagenServidor(long.Parse(valorConstante)) : null;

                if (imagenAtras != null)
                {
                    // Persisting the new id lets the next load show this icon at once from the
                    // stored id.
                    if (!long.Parse(valorConstante).Equals(Ajustes.IdIconoAtrasMenu))
                    {
                        IconoAtras = imagenAtras;
                        Ajustes.IdIconoAtrasMenu = long.Parse(valorConstante);
                    }
                }
            }
            finally
            {
                // Leaves the back icon non-null even after a failed request or parse.
                IconoAtras ??= iconoDefecto;
            }
        }

        private async Task EnviarSolicitudDirecta()
        {
            // Returns without doing anything while another guarded action is in progress;
            // otherwise the guard is taken until finally releases it.
            if (!CanClick())
            {
                return;
            }

            DisableClick();

            try
            {
                // Nothing is sent unless the text has non-whitespace content and a direct request
                // service was loaded.
                if (!string.IsNullOrWhiteSpace(TextoSolicitudDirecta) && ServicioSolicitudDirecta != null)
                {
                    bool confirmacion = await PreguntaEnviarSolicitudDirecta();

                    if (confirmacion)
                    {
                        EnviarSolicitudDirectaCargando = true;

                        ServicioSolicitud servicioSolicitud = new ServicioSolicitud();

                        long? idServicio;

                        // Disposing the loading dialog at the end of the using block hides it once
                        // the send returns or throws.
                        using (UserDialogs.Instance.Loading(Traductor.Traducir("general.cargando")))
                        {
                            idServicio = await servicioSolicitud.EnviarSolicitudDirecta(ServicioSolicitudDirecta, TextoSolicitudDirecta);
                        }

                        // A null or -1 id means no request was created; in that case no alert is
                        // shown and the typed text is kept.
                        if (idServicio != null && idServicio != -1)
                        {
                            // The created request id is inserted into the translated confirmation
                            // message.
                            UtilidadesDialogos.Alerta(Traductor.Traducir("paginaPrincipal.solicitudCreada", idServicio.ToString()));

                            // Clearing the text empties the bound input so the same request is not
                            // sent twice.
                            TextoSolicitudDirecta = null;
                        }

                        // Also reset in the finally block, so an exception from the send does not
                        // leave EnviarSolicitudDirectaCargando set to true.
                        EnviarSolicitudDirectaCargando = false;
                    }
                }
            }
            finally
            {
                EnviarSolicitudDirectaCargando = false;
                EnableClick();
            }
        }

        /// <summary>
        /// Builds a confirmation dialog that quotes the typed text and returns true only when the
        /// user accepts.
        /// </summary>
        private async Task<bool> PreguntaEnviarSolicitudDirecta()
        {
            ConfirmConfig confirmConfig = new ConfirmConfig();
            confirmConfig.SetTitle(Traductor.Traducir("paginaPrincipal.tituloEnviarSolicitud"));
            confirmConfig.SetMessage(Traductor.Traducir("paginaPrincipal.preguntaEnviarSolicitud", TextoSolicitudDirecta));
            confirmConfig.SetOkText(Traductor.Traducir("general.aceptar"));
            confirmConfig.SetCancelText(Traductor.Traducir("general.cancelar"));

            confirmConfig.PositiveButtonTextColor = Colors.Blue;
            confirmConfig.NegativeButtonTextColor = Colors.Blue;

            return await UserDialogs.Instance.ConfirmAsync(confirmConfig);
        }

        private void AbrirFichaSolicitud(TipoServicio servicio)
        {
            if (!CanClick())
            {
                return;
            }

            // Prevents pushing a second request form when one is already at the top of the
            // navigation stack.
            if (UtilidadesPresentacion.PaginaEstaEnTop(typeof(FormularioSolicitudVista)))
            {
                return;
            }

            DisableClick();

            try
            {
                // The push is started but not awaited, so EnableClick in finally runs as soon as
                // navigation has been started.
                Application.Current.MainPage.Navigation.PushAsync(new FormularioSolicitudVista(servicio));
            }
            catch (Exception e)
            {
                // Logs the inner exception when there is one, since it usually carries the actual
                // cause, and shows a generic internal error toast to the user.
                Log.e("Error al abrir la Ficha de Solicitud", e.InnerException ?? e);
                UtilidadesDialogos.Toast(Traductor.Traducir("general.errorInterno"));
            }
            finally
            {
                EnableClick();
            }
        }
    }
}
