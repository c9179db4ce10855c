/*
 * Sets up OneSignal push notifications and reacts to the ones that arrive. When an app id is
 * configured, InicializarOneSignal initializes the SDK with consent required, asks the OS for
 * notification permission, grants consent, syncs the OneSignal id to Ajustes and the server, and
 * subscribes the display and user-change handlers. Each displayed notification is parsed and
 * recorded through ServicioNotificacion. Its "accion" payload entry then selects a handler from a
 * table of OT actions (assign, unassign, save), and any other action falls back to refreshing
 * pages. The OT handlers set loading flags on matching view models, fetch or delete the OT, reload
 * the affected pages through the navigation stack, and clear the flags.
 */
using RenleZa.Negocio;
using RenleZa.Negocio.Servicio;
using RenleZa.Negocio.Servicio.ot2;
using RenleZa.Nucleo.Elementos;
using RenleZa.Nucleo.Modelo;
using RenleZa.Nucleo.Modelo.ot2;
using RenleZa.Nucleo.Utilidades;
using RenleZa.Persistencia.BaseDatos.ot2;
using RenleZa.Presentacion.ModeloVista;
using RenleZa.Presentacion.ModeloVista.ot2;
using RenleZa.Presentacion.Vista.ot2;
using OneSignalSDK.DotNet;
using OneSignalSDK.DotNet.Core;
using OneSignalSDK.DotNet.Core.Notifications;

namespace RenleZa.Nucleo.Componentes;


/// <summary>
/// Holds no instance state; every member is static, and persistent values such as the app id and
/// the stored push id live in Ajustes.
/// </summary>
public class NotificacionesPush
{

    /// <summary>
    /// Order matters here: Initialize runs before the permission check and ModificarExternalId,
    /// both of which read OneSignal.Notifications and OneSignal.User.
    /// </summary>
    public static async Task InicializarOneSignal()
    {
        // A null app id means push is not configured, so consent is withdrawn instead of
        // initializing the SDK.
        if (Ajustes.IdAppOneSignal != null)
        {
            ServicioGenericos servicioGenericos = new ServicioGenericos();
            // Set your customer's privacy level.
            OneSignal.ConsentRequired = true;
            // Init OneSignal
            OneSignal.Initialize(Ajustes.IdAppOneSignal);
            // The OS permission prompt is awaited before opting in, so ActivarNotificaciones runs
            // only after the user has answered.
            await ComprobarPermiso();
            ActivarNotificaciones();
            ModificarExternalId();

            // Re-suscribirse a los eventos
            OneSignal.Notifications.WillDisplay -= OnNotificationReceived;  // Aseguramos no estar suscritos varias veces
            OneSignal.Notifications.WillDisplay += OnNotificationReceived;

            // Uses the same remove-then-add pattern, so repeated calls to InicializarOneSignal
            // leave a single user-change handler attached.
            OneSignal.User.Changed -= UserStateChanged;
            OneSignal.User.Changed += UserStateChanged;
        }
        else
        {
            DesactivarNotificaciones();
        }
    }
    /// <summary>
    /// The OS is asked only when OneSignal reports no permission, and the request is made only if
    /// the PostNotifications status is anything other than Granted.
    /// </summary>
    public static async Task ComprobarPermiso()
    {
        // Obtenemos el estado del Permiso
        if (!OneSignal.Notifications.Permission)
        {
            var requiereAsk = await Permissions.CheckStatusAsync<Permissions.PostNotifications>();
            if (requiereAsk != PermissionStatus.Granted)
            {
                await Permissions.RequestAsync<Permissions.PostNotifications>();
            }
        }
    }
    /// <summary>
    /// Re-runs the id sync on every OneSignal user state change, so an id assigned after
    /// initialization still reaches Ajustes and the server.
    /// </summary>
    static void UserStateChanged(object? sender, OneSignalSDK.DotNet.Core.User.UserStateChangedEventArgs e)
    {
        ModificarExternalId();
    }
    /// <summary>
    /// Does nothing while OneSignal has not assigned an id. Otherwise it stores the id in Ajustes,
    /// logs in with it as the external id only when none is set, and sends it to the server without
    /// awaiting the result.
    /// </summary>
    private static void ModificarExternalId()
    {
        ServicioGenericos servicioGenericos = new ServicioGenericos();
        if (OneSignal.User.OneSignalId != null)
        {
            Ajustes.IdentificadorNotificacionApp = OneSignal.User.OneSignalId;
            // Identificamos al usuario para que nos llegen notificaciones solo para nuestra aplicación
            if (OneSignal.User.ExternalId == null)
                OneSignal.Login(Ajustes.IdentificadorNotificacionApp);
            servicioGenericos.EnviarIdentificadorPush().ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Builds the action table on every notification, mapping the three OT action constants to
    /// their handlers.
    /// </summary>
    public static void OnNotificationReceived(object? sender, NotificationWillDisplayEventArgs e)
    {
        var data = e.Notification;

        Dictionary<string, Func<Dictionary<string, object>, Task>> accionesNotificaciones = new Dictionary<string, Func<Dictionary<string, object>, Task>> { { Constantes.ACCION_APP_OT_2_ASIGNAR_OT, AccionBloquearYObtenerOTServidorYGuardarLocal }, { Constantes.ACCION_APP_OT_2_DESASIGNAR_OT, AccionEliminarOTLocal }, { Constantes.ACCION_APP_OT_2_GUARDAR_OT, AccionActualizarOTModificada } };
        if (accionesNotificaciones != null && accionesNotificaciones.Count > 0)
        {
            // Actuar en consecuencia:
            HandleNotificationReceived(data, accionesNotificaciones);
        }



    }

    /// <summary>
    /// Retries one second apart while OneSignal has no id; iteracion counts the attempts. For
    /// example, calls with iteracion 0 through 9 may schedule another attempt, while the call with
    /// iteracion 10 exits without doing anything.
    /// </summary>
    public static async Task EnviarIdentificadorPush(int iteracion = 0)
    {
        // Informamos de nuestro identificador si no es un inicio sesión
        // Si cambia el identificador informamos al servidor.
        ServicioGenericos servicioGenericos = new ServicioGenericos();
        if (ActualizarIdentificadorPushServidor() && iteracion < 10)
        {
            if (OneSignal.User.OneSignalId == null && Ajustes.IdAppOneSignal != null)
            {
                //Debe de llamarse cada segundo para obtener el identificador y estar inicializado OneSignal, como es un hilo en background
                await Task.Delay(1000);
                EnviarIdentificadorPush(iteracion + 1).SafeFireAndForget(false);
            }
            else if (OneSignal.User.OneSignalId != null)
            {
                // The new id is stored before it is sent, so ActualizarIdentificadorPushServidor
                // returns false on later calls while the id stays the same.
                Ajustes.IdentificadorNotificacionApp = OneSignal.User.OneSignalId;
                await servicioGenericos.EnviarIdentificadorPush().ConfigureAwait(false);
            }
        }

    }
    /// <summary>
    /// Returns true when no id is stored or the stored id differs from OneSignal's current one. For
    /// example, stored "a" against current "b" gives true, and equal ids give false.
    /// </summary>
    public static bool ActualizarIdentificadorPushServidor()
    {
        return Ajustes.IdentificadorNotificacionApp == null || !Ajustes.IdentificadorNotificacionApp.Equals(OneSignal.User.OneSignalId);
    }
    /// <summary>
    /// Grants the consent that InicializarOneSignal marked as required, then opts the push
    /// subscription in.
    /// </summary>
    public static void ActivarNotificaciones()
    {
        OneSignal.ConsentGiven = true;
        OneSignal.User.PushSubscription.OptIn();
    }
    /// <summary>
    /// Only withdraws consent; it does not call OptOut on the push subscription.
    /// </summary>
    public static void DesactivarNotificaciones()
    {
        OneSignal.ConsentGiven = false;
    }

    private static void HandleNotificationReceived(DisplayableNotification notification, Dictionary<string, Func<Dictionary<string, object>, Task>> accionesNotificaciones)
    {
        NotificationReceivedFunction(notification, accionesNotificaciones);
    }

    /// <summary>
    /// Declared async void, so OnNotificationReceived returns at once; nothing awaits this method,
    /// and the try/catch is where its failures end up.
    /// </summary>
    private static async void NotificationReceivedFunction(DisplayableNotification notification, Dictionary<string, Func<Dictionary<string, object>, Task>> accionesNotificaciones)
    {
        Func<Dictionary<string, object>, Task> accionNotificacion = null;
        ServicioNotificacion servicioNotificacion = new ServicioNotificacion();
        try
        {

            //Añadimos la notificación a la BD generica
            Notificacion notificacion = servicioNotificacion.ParseOSNotification(notification);
            // Receipt is reported before the local duplicate check, so it is sent even for
            // notifications already stored.
            servicioNotificacion.NotificacionAppRecibida(notificacion).SafeFireAndForget(false);
            // With the local database enabled, an id that is already stored ends processing here,
            // so no action runs for that notification again.
            if (Ajustes.BDActivada)
            {
                //Solo añadimos la notificación si no existe en local
                if (servicioNotificacion.Exists(notificacion.Id.Value))
                {
                    return;
                }
                await servicioNotificacion.AltaNotificacion(notificacion).SafeFireAndForget(false);
            }
            // A missing "accion" key, a null value, or a name absent from the table leaves
            // accionNotificacion null.
            if (notification.AdditionalData.TryGetValue("accion", out object? accionContenido) && accionContenido != null)
            {
                string accion = accionContenido != null ? accionContenido.ToString() : null;
                //Acción generica
                accionesNotificaciones.TryGetValue(accion, out accionNotificacion);

            }
            // Unrecognised or missing actions just refresh the pages in the navigation stack.
            accionNotificacion ??= data => { AccionActualizarNotificacionesPushStack(data); return Task.CompletedTask; };
            //Actuar en consecuencia de la notificación
            await accionNotificacion(notification.AdditionalData.ToDictionary());
        }
        catch (Exception e)
        {
            // Any failure in parsing, storage or the chosen action ends here and is logged with
            // its message.
            Log.e("Error en las acciones al recibir notificacion", e.Message);
        }

    }

    /// <summary>
    /// The action handlers call this with true before their work and with false after it.
    /// </summary>
    private static void MostrarCargandoActualizarNotificacionesPushStack(Dictionary<string, object> data, bool mostrarCargando)
    {
        foreach (var item in Application.Current.MainPage.Navigation.NavigationStack)
        {
            MostrarCargandoActualizarNotificacionesPush(item, data, mostrarCargando);
        }
    }
    private static void MostrarCargandoActualizarNotificacionesPush(Page page, Dictionary<string, object> data, bool mostrarCargando)
    {

        // Flyout pages are unwrapped to their Detail page, and navigation pages to their own
        // stack, recursing down to content pages. There is no early return, so the FichaOT check
        // below also runs against a container page's binding context.
        if (page is FlyoutPage flyPage)
        {
            var paginaDetail = flyPage.Detail;
            MostrarCargandoActualizarNotificacionesPush(paginaDetail, data, mostrarCargando);

        }
        else if (page is NavigationPage navPage)
        {
            foreach (var item in navPage.Navigation.NavigationStack)
            {
                MostrarCargandoActualizarNotificacionesPush(item, data, mostrarCargando);
            }

        }
        else if (page.BindingContext is MisOTsModeloVista misOTsModeloVista)
        {
            misOTsModeloVista.CargandoMisOTs = mostrarCargando;
        }
        if (page.BindingContext is FichaOTModeloVista fichaOTModeloVista)
        {
            // Only the detail view whose Id equals the payload's idOt is affected. For example,
            // idOt "15" parses to 15 and matches a view with Id 15.
            if (data.TryGetValue("idOt", out object objectIdOT) && long.TryParse(objectIdOT.ToString(), out long idOT) && idOT.Equals(fichaOTModeloVista.Id))
            {
                fichaOTModeloVista.MostrarCargando = mostrarCargando;
            }
        }
    }

    private static void AccionActualizarNotificacionesPushStack(Dictionary<string, object> data)
    {
        foreach (var item in Application.Current.MainPage.Navigation.NavigationStack)
        {
            AccionActualizarNotificacionesPush(item, data);
        }
    }
    /// <summary>
    /// Uses the same recursion as the loading walker, but every branch returns, so each page is
    /// refreshed by its first matching view model only.
    /// </summary>
    private static void AccionActualizarNotificacionesPush(Page page, Dictionary<string, object> data)
    {

        if (page is FlyoutPage flyPage)
        {
            var paginaDetail = flyPage.Detail;
            AccionActualizarNotificacionesPush(paginaDetail, data);
            return;

        }

        if (page is NavigationPage navPage)
        {
            foreach (var item in navPage.Navigation.NavigationStack)
            {
                AccionActualizarNotificacionesPush(item, data);
            }
            return;

        }

        if (page.BindingContext is PaginaPrincipalModeloVista paginaPrincipalModeloVista)
        {
            paginaPrincipalModeloVista.ContarNotificacionesNoLeidas().CheckFire(paginaPrincipalModeloVista.VistaCancellationToken);
            return;
        }

        if (page.BindingContext is NotificacionesModeloVista notificacionesModeloVista)
        {
            notificacionesModeloVista.LoadDataAsync().CheckFire(notificacionesModeloVista.VistaCancellationToken);
            return;

        }
        if (page.BindingContext is MisOTsModeloVista misOTsModeloVista)
        {
            misOTsModeloVista.LoadDataAsync().CheckFire(misOTsModeloVista.VistaCancellationToken);
            return;

        }
        if (page.BindingContext is FichaOTModeloVista fichaOTModeloVista)
        {
            // Requires idOt to parse and match this view, and accion to be non-null; otherwise the
            // detail view is not reloaded.
            if (data.TryGetValue("idOt", out object objectIdOT) 
                && long.TryParse(objectIdOT.ToString(), out long idOT) 
                && idOT.Equals(fichaOTModeloVista.Id)
                && data.TryGetValue("accion", out object accionObjectFichaOT) && accionObjectFichaOT != null) {
                string accionFichaOT = accionObjectFichaOT != null ? accionObjectFichaOT.ToString() : null;
                //Comprobamos si la ficha es mis ots para actualizar los datos interfaz actuales
                if (Constantes.ACCION_APP_OT_2_ASIGNAR_OT.Equals(accionFichaOT))
                {
                    // Looks for a MisOTsVista on the main navigation stack so its in-memory OT
                    // entry can be reused; the result is null when that page is not on the stack.
                    var misOTsModeloVistaActual = Application.Current.MainPage.Navigation.NavigationStack.Where(v => v is MisOTsVista).Select(v => (MisOTsModeloVista)v.BindingContext).FirstOrDefault();
                    //Obtenemos la ot asignada del servidor y la bloqueamos
                    if (misOTsModeloVistaActual != null)
                    {
                        var interfazOT = misOTsModeloVistaActual.MisOTs.Where(iOT => iOT.Id.Equals(idOT)).FirstOrDefault();
                        //Damos la libertad a la ORM de que pueda actualizar solo los cambios a nivel de base de datos
                        fichaOTModeloVista.InterfazOT = interfazOT;
                    }
                    // Assignment marks the OT as local, and unassignment marks it as not local,
                    // before the view reloads.
                    fichaOTModeloVista.EnLocal = true;
                }
                else if (Constantes.ACCION_APP_OT_2_DESASIGNAR_OT.Equals(accionFichaOT))
                {
                    fichaOTModeloVista.EnLocal = false;
                }
                fichaOTModeloVista.LoadDataAsync().CheckFire(fichaOTModeloVista.VistaCancellationToken);
                return;

            }
        }
    }


    /// <summary>
    /// Handles assignment: fetches the OT from the server and saves it locally, passing true where
    /// AccionActualizarOTModificada passes false.
    /// </summary>
    private static async Task AccionBloquearYObtenerOTServidorYGuardarLocal(Dictionary<string, object> data)
    {
        ServicioOT servicioOT = new ServicioOT();
        MostrarCargandoActualizarNotificacionesPushStack(data, true);
        if (data.TryGetValue("idOt", out object objectIdOT) && long.TryParse(objectIdOT.ToString(), out long idOT))
        {
            OT ot = await servicioOT.ObtenerOTServidorYGuardarLocal(idOT, true);

            if (UtilidadesSeguridad.UsuarioTieneRegla(Constantes.REGLA_APP_OT_2_SOLO_UNA_OT_EN_EJECUCION))
            {
                List<long> idOTs = await servicioOT.ObtenerIdsOTsEnEjecucion(new List<long> { idOT });
                // The stop applies only when the OT's state id is 2 and the list is non-empty. For
                // example, state 2 with [7] stops the OT, while state 2 with an empty list does
                // not.
                if (ot.EstadoOT.Id == 2 && idOTs.Count > 0)
                {
                    //Si comprobamos es que no esta activado la OT no deja hacer la actualización en el servidor, controlar también
                    await servicioOT.PararYActualizarOTservidor(ot);
                }
            }

        }
        // Pages are refreshed before the loading flags are cleared, and both steps run even when
        // idOt is missing or cannot be parsed.
        AccionActualizarNotificacionesPushStack(data);
        MostrarCargandoActualizarNotificacionesPushStack(data, false);
    }

    /// <summary>
    /// Handles unassignment: reads the OT from the local database and starts its local deletion,
    /// then refreshes and clears the flags like the other handlers.
    /// </summary>
    private static async Task AccionEliminarOTLocal(Dictionary<string, object> data)
    {

        ServicioOT servicioOT = new ServicioOT();
        MostrarCargandoActualizarNotificacionesPushStack(data, true);
        if (data.TryGetValue("idOt", out object objectIdOT) && long.TryParse(objectIdOT.ToString(), out long idOT))
        {
            //ELIMINAMOS LA SEÑAL DE LA OT DE LA APP 
            BaseDatosOT baseDatosOT = new BaseDatosOT();
            OT ot = baseDatosOT.Obtener(idOT, false);
            await servicioOT.EliminarOTLocal(ot, false).SafeFireAndForget(false);

        }
        AccionActualizarNotificacionesPushStack(data);
        MostrarCargandoActualizarNotificacionesPushStack(data, false);
    }
    /// <summary>
    /// Handles an OT saved elsewhere: follows the assignment flow, but fetches with false, and then
    /// applies the same running-OT stop check.
    /// </summary>
    private static async Task AccionActualizarOTModificada(Dictionary<string, object> data)
    {
        ServicioOT servicioOT = new ServicioOT();
        MostrarCargandoActualizarNotificacionesPushStack(data, true);
        if (data.TryGetValue("idOt", out object objectIdOT) && long.TryParse(objectIdOT.ToString(), out long idOT))
        {
            OT ot = await servicioOT.ObtenerOTServidorYGuardarLocal(idOT, false);
            if (UtilidadesSeguridad.UsuarioTieneRegla(Constantes.REGLA_APP_OT_2_SOLO_UNA_OT_EN_EJECUCION))
            {
                List<long> idOTs = await servicioOT.ObtenerIdsOTsEnEjecucion(new List<long> { idOT });
                if (ot.EstadoOT.Id == 2 && idOTs.Count > 0)
                {
                    //Si comprobamos es que no esta activado la OT no deja hacer la actualización en el servidor, controlar también
                    await servicioOT.PararYActualizarOTservidor(ot);
                }
            }
        }
        AccionActualizarNotificacionesPushStack(data);
        MostrarCargandoActualizarNotificacionesPushStack(data, false);
    }

}
