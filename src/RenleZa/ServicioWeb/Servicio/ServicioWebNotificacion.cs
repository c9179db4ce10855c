/*
 * Fetches the user's notifications and reports a single notification as received. Both calls send
 * the module name and go through EjecutarLlamadaWebService. JSON results are mapped to domain
 * objects.
 */
using RenleZa.Nucleo;
using RenleZa.Nucleo.Modelo;
using RenleZa.Nucleo.Utilidades;
using RenleZa.ServicioWeb.ModeloJson;
using RestSharp;
using System.Globalization;

namespace RenleZa.ServicioWeb.Servicio
{
    public class ServicioWebNotificacion : ServicioWebBase
    {
        public const string PARAMETRO_ID_USUARIO = "ID_USUARIO";
        public const string PARAMETRO_NOMBRE_MODULO = "NOMBRE_MODULO";
        public const string PARAMETRO_FECHA_ULTIMA_NOTIFICACION_RECIBIDA = "FECHA_ULTIMA_NOTIFICACION_RECIBIDA";

        /// <summary>
        /// Sends Ajustes.IdUsuario as text along with the optional last-received date. A null
        /// response returns null instead of an empty list.
        /// </summary>
        public async Task<List<Notificacion>> ObtenerNotificaciones(DateTime? fechaUltimaNotificacionRecibida)
        {
            string url = Ajustes.UrlServidor + "/" + ConstantesServicioWeb.PATH_NOTIFICACIONES;

            var parameters = new List<KeyValuePair<string, string>>();
            parameters.Add(new KeyValuePair<string, string>(PARAMETRO_ID_USUARIO, Ajustes.IdUsuario.ToString()));
            parameters.Add(new KeyValuePair<string, string>(PARAMETRO_NOMBRE_MODULO, Ajustes.NombreModulo));
            // Without a date the parameter is left out entirely. With a date, it is written in the
            // server's dd/MM/yyyy HH:mm:ss form with the invariant culture, whatever the device culture.
            if (fechaUltimaNotificacionRecibida != null)
                parameters.Add(new KeyValuePair<string, string>(PARAMETRO_FECHA_ULTIMA_NOTIFICACION_RECIBIDA, fechaUltimaNotificacionRecibida.Value.ToString(ConversorJson.FormatoFechaHoraJson, CultureInfo.InvariantCulture)));

            List<NotificacionJson> respuestaWS = await EjecutarLlamadaWebService<List<NotificacionJson>>(url, Method.Get, parameters);

            return respuestaWS?.Select(notificacionJson => notificacionJson.ToObject()).ToList();
        }

        /// <summary>
        /// The notification id forms part of the path. For example, 42 gives
        /// {UrlServidor}/{PATH_NOTIFICACION_APP_RECIBIDA}/42/recibida. fechaRecibida is sent as the
        /// PUT body.
        /// </summary>
        public async Task NotificacionAppRecibida(long idNotificacion, DateTime fechaRecibida)
        {
            var url = Ajustes.UrlServidor + "/" +
                    ConstantesServicioWeb.PATH_NOTIFICACION_APP_RECIBIDA + "/" + idNotificacion.ToString() + "/recibida";

            var parameters = new List<KeyValuePair<string, string>>();
            parameters.Add(new KeyValuePair<string, string>(PARAMETRO_NOMBRE_MODULO, Ajustes.NombreModulo));
            // The int the call returns is discarded, so this method reports nothing back to the
            // caller.
            await EjecutarLlamadaWebService<int>(url, Method.Put, parameters, fechaRecibida);            
        }
    }
}
