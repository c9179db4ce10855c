/*
 * Keeps notifications in a local database and synchronises them with the server.
 * DescargarNotificacionesServidor takes a date from the local store and passes it to the download.
 * Downloaded notifications without a receipt date are stamped with the current time, saved, and
 * acknowledged one by one, then stored entries older than 30 days are purged. ParseOSNotification
 * turns a OneSignal push payload into the same Notificacion model. The other methods are one-call
 * wrappers that create a fresh BaseDatosNotificacion or ServicioWebNotificacion on each call.
 */
using RenleZa.Nucleo;
using RenleZa.Nucleo.Modelo;
using RenleZa.Nucleo.Utilidades;
using RenleZa.Persistencia.BaseDatos;
using RenleZa.ServicioWeb.Servicio;
using OneSignalSDK.DotNet.Core.Notifications;

namespace RenleZa.Negocio.Servicio;

public class ServicioNotificacion
{
    public async Task AltaNotificacion(Notificacion notificacion)
    {
        BaseDatosNotificacion baseDatos = new();
        await baseDatos.GuardarAsync(notificacion);
    }

    public async Task<Notificacion> ObtenerNotificacion(long idNotificacion)
    {
        BaseDatosNotificacion baseDatos = new();
        return await baseDatos.ObtenerAsync(idNotificacion);
    }
    
    public async Task DescargarNotificacionesServidor()
    {
        Log.i("Descargando notificaciones.");
        ServicioWebNotificacion servicioWebNotificacion = new ServicioWebNotificacion();
        BaseDatosNotificacion baseDatosNotificacion = new BaseDatosNotificacion();

        //Obtenemos la fecha de la última notificación
        DateTime? fechaUltimaNotificacion= await baseDatosNotificacion.ObtenerFechaUltimaNotificacionRecibida();
        
        //Descargamos las notificaciones del servidor
        List<Notificacion> listaNotificaciones = await ObtenerNotificacionesServidor(fechaUltimaNotificacion);
        // Only notifications the server returns without FechaRecibida are treated as new; those
        // that already carry a date are neither saved nor acknowledged here.
        List<Notificacion> listaNotificacionesSinFechaRecibida = listaNotificaciones
            .Where(notificacion => !notificacion.FechaRecibida.HasValue).ToList();

        //Procesamos las notificaciones sin fecha de recepción para enviar sus acuses de recibo
        if (listaNotificacionesSinFechaRecibida is { Count: > 0 })
        {
            // Stamping must come first: NotificacionAppRecibida reads FechaRecibida.Value and
            // would throw on a null date.
            listaNotificacionesSinFechaRecibida.ForEach(notificacionSinFechaRecibida =>
            {
                notificacionSinFechaRecibida.FechaRecibida = UtilidadesFecha.ObtenerFechaActual();
            });

            //Guardamos las notificaciones e informamos al servidor de su recepción
            await baseDatosNotificacion.GuardarTodoAsync(listaNotificacionesSinFechaRecibida);
            // Each acknowledgement has its own try/catch, so a failed send is only logged and the
            // loop continues with the remaining notifications.
            listaNotificacionesSinFechaRecibida.ForEach(async notificacionSinFechaRecibida =>
            {
                try
                {
                    await NotificacionAppRecibida(notificacionSinFechaRecibida);
                }
                catch (Exception ex)
                {
                    Log.i($"Error enviando acuse de recibo de notificación: {ex.Message}");
                }
            });
        }
        
        //Purgado
        await EliminarAnteriores(UtilidadesFecha.ObtenerFechaActual().AddDays(-30));
    }

    public async Task<List<Notificacion>> ObtenerNotificacionesServidor(DateTime? fechaUltimaNotificacion = null)
    {
        ServicioWebNotificacion servicioWebNotificacion = new ServicioWebNotificacion();
        return await servicioWebNotificacion.ObtenerNotificaciones(fechaUltimaNotificacion);
    }

    /// <summary>
    /// Runs the same download as ObtenerNotificacionesServidor but keeps only entries without
    /// FechaRecibida; a null list from the web service yields an empty list instead of null.
    /// </summary>
    public async Task<List<Notificacion>> ObtenerNotificacionesNoLeidasServidor(DateTime? fechaUltimaNotificacion = null)
    {
        ServicioWebNotificacion servicioWebNotificacion = new ServicioWebNotificacion();
        List<Notificacion> listaNotificaciones = await servicioWebNotificacion.ObtenerNotificaciones(fechaUltimaNotificacion);

        return listaNotificaciones?
            .Where(notificacion => !notificacion.FechaRecibida.HasValue)
            .ToList() ?? [];
    }

    public async Task NotificacionAppRecibida(Notificacion notificacion)
    {
        ServicioWebNotificacion servicioWebNotificacion = new ServicioWebNotificacion();
        // Both Id and FechaRecibida must be set, because reading Value on a null nullable throws
        // InvalidOperationException.
        await servicioWebNotificacion.NotificacionAppRecibida(notificacion.Id!.Value, notificacion.FechaRecibida!.Value);
    }

    public async Task<List<Notificacion>> ObtenerPaginaNotificaciones(int pagina, int elementosPagina)
    {
        BaseDatosNotificacion baseDatos = new();
        return await baseDatos.ObtenerListaAsync(pagina, elementosPagina);
    }
    
    /// <summary>
    /// The optional keys "fecha" and "id" in AdditionalData fill Fecha and Id; when a key is
    /// missing or its value is null, that field stays null.
    /// </summary>
    public Notificacion ParseOSNotification(DisplayableNotification notification)
    {
        DateTime? fechaNotificacion = null;
        if (notification.AdditionalData.ContainsKey("fecha") && notification.AdditionalData["fecha"] != null)
        {
            // The date text must match the pattern yyyy-MM-dd'T'HH:mm:ss before it is normalised.
            fechaNotificacion = UtilidadesPersistencia.NormalizarFecha(UtilidadesFecha.ConvertirStringAFechaHora(notification.AdditionalData["fecha"].ToString(), "yyyy-MM-dd'T'HH:mm:ss"));
        }

        long? idNotificacion = null;
        if (notification.AdditionalData.ContainsKey("id") && notification.AdditionalData["id"] != null)
        {
            string strId = notification.AdditionalData["id"].ToString();
            // long.Parse throws if the id value is not a plain integer, so a malformed payload
            // aborts the whole parse.
            idNotificacion = long.Parse(strId);
        }
        string titulo = notification.Title;
        // The receipt date is the moment of parsing, and every parsed notification starts as
        // unread.
        DateTime? fechaRecibida = UtilidadesPersistencia.NormalizarFecha(UtilidadesFecha.ObtenerFechaActual());
        string cuerpo = notification.Body;
        string icono = notification.SmallIcon;
        bool pendienteLeer = true;

        return new Notificacion
        {
            Id = idNotificacion,
            Titulo = titulo,
            Fecha = fechaNotificacion,
            FechaRecibida = fechaRecibida,
            Mensaje = cuerpo, 
            Icono = icono,
            PendienteLeer = pendienteLeer
        };
    }

    public async Task<int> ObtenerNumeroNotificaciones()
    {
        BaseDatosNotificacion baseDatos = new();
        return await baseDatos.Count();
    }

    public async Task<int> ContarNotificacionesNoLeidas()
    {
        BaseDatosNotificacion baseDatos = new();
        return await baseDatos.ContarNotificacionesNoLeidas();
    }

    public async Task MarcarNotificacionesComoLeidas()
    {
        BaseDatosNotificacion baseDatos = new();
        await baseDatos.MarcarNotificacionesComoLeidas();
    }

    /// <summary>
    /// Removes stored notifications older than the given cut-off; the download passes the current
    /// date minus 30 days.
    /// </summary>
    public async Task EliminarAnteriores(DateTime fecha)
    {
        BaseDatosNotificacion baseDatos = new();
        await baseDatos.EliminarAnterioresAsync(fecha);
    }

    /// <summary>
    /// This call is synchronous, unlike the other store calls, so it blocks the caller until the
    /// lookup returns.
    /// </summary>
    public bool Exists(long id)
    {
        BaseDatosNotificacion baseDatos = new();
        return baseDatos.Exists(id);
    }
}
