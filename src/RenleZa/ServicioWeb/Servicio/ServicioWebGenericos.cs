/*
 * Generic server queries: constant values and their translations, server time, server data, the
 * current user, per-table timestamps and the push identifier. Each method builds a URL, sends the
 * module name, and calls EjecutarLlamadaAsync with a RespuestaWS envelope. A present, nonzero
 * CodigoRespuesta is turned into a ServerException carrying the server message. A missing code is
 * treated as success, and then Objeto is returned or converted. ObtenerDatosServidor differs from
 * the rest: it takes the server URL as an argument and may set the shared Token before calling.
 */
using RenleZa.Nucleo;
using RenleZa.Nucleo.Modelo;
using RenleZa.Nucleo.Utilidades;
using RenleZa.ServicioWeb.ModeloJson;
using RestSharp;

namespace RenleZa.ServicioWeb.Servicio
{
    public class ServicioWebGenericos : ServicioWebBase
    {
        public static string FUNCION_TRADUCCION = "traduccion";
        public static string FUNCION_CONSULTA_HORA_SERVIDOR = "consultaHoraServidor";
        public static string FUNCION_OBTENER_DATOS_SESION = "datosServidor";

        public static string PARAMETRO_NOMBRES_TABLAS = "TABLAS";
        public static string PARAMETRO_NOMBRE_MODULO = "NOMBRE_MODULO";
        public static string PARAMETRO_APP_VERSION = "APP_VERSION";
        public static string PARAMETRO_IDENTIFICADOR_NOTIFICACION_APP_SESION = "IDENTIFICADOR_NOTIFICACION_APP_SESION";

        /// <summary>
        /// The constant name is appended as a path segment without escaping. For example, "X" gives
        /// {UrlServidor}/{PATH_CONSTANTE}/X. The Objeto returned may be null.
        /// </summary>
        public async Task<string> ObtenerValorConstante(string nombreConstante)
        {
            string url = Ajustes.UrlServidor + "/" + ConstantesServicioWeb.PATH_CONSTANTE + "/" + nombreConstante;

            List<KeyValuePair<string, string>> parameters = new()
            {
                new KeyValuePair<string, string>(PARAMETRO_NOMBRE_MODULO, Ajustes.NombreModulo)
            };
            RespuestaWS<string> respuestaWS = await EjecutarLlamadaAsync<RespuestaWS<string>>(url, Method.Get, parameters);

            // Only a present, nonzero code throws. An absent code or a code of 0 falls through to
            // the return.
            if (respuestaWS.CodigoRespuesta.HasValue && (respuestaWS.CodigoRespuesta.Value != 0)) throw new ServerException(respuestaWS.MensajeRespuesta, respuestaWS.CodigoRespuesta.Value);

            return respuestaWS.Objeto;
        }

        /// <summary>
        /// Uses the same URL as ObtenerValorConstante with "/traduccion" appended, so it has the
        /// same unescaped-name behaviour.
        /// </summary>
        public async Task<string> ObtenerTraduccion(string nombreConstante)
        {
            string url = Ajustes.UrlServidor + "/" + ConstantesServicioWeb.PATH_CONSTANTE + "/" + nombreConstante + "/" + FUNCION_TRADUCCION;

            List<KeyValuePair<string, string>> parameters = new()
            {
                new KeyValuePair<string, string>(PARAMETRO_NOMBRE_MODULO, Ajustes.NombreModulo)
            };
            RespuestaWS<string> respuestaWS = await EjecutarLlamadaAsync<RespuestaWS<string>>(url, Method.Get, parameters);

            if (respuestaWS.CodigoRespuesta.HasValue && (respuestaWS.CodigoRespuesta.Value != 0)) throw new ServerException(respuestaWS.MensajeRespuesta, respuestaWS.CodigoRespuesta.Value);

            return respuestaWS.Objeto;
        }

        public async Task<DateTime> ConsultaHoraServidor()
        {
            string url = Ajustes.UrlServidor + "/" + ConstantesServicioWeb.PATH_GENERICOS + "/" + FUNCION_CONSULTA_HORA_SERVIDOR;

            List<KeyValuePair<string, string>> parameters = new()
            {
                new KeyValuePair<string, string>(PARAMETRO_NOMBRE_MODULO, Ajustes.NombreModulo)
            };
            RespuestaWS<DateTime> respuestaWS = await EjecutarLlamadaAsync<RespuestaWS<DateTime>>(url, Method.Get, parameters);

            if (respuestaWS.CodigoRespuesta.HasValue && (respuestaWS.CodigoRespuesta.Value != 0)) throw new ServerException(respuestaWS.MensajeRespuesta, respuestaWS.CodigoRespuesta.Value);

            // The server time is passed through ObtenerFechaLocal, and .Value unwraps its nullable
            // result, so a null conversion throws InvalidOperationException.
            return UtilidadesPersistencia.ObtenerFechaLocal(respuestaWS.Objeto).Value;
        }

        /// <summary>
        /// Builds the URL from the urlServidor argument, not from Ajustes.UrlServidor. new
        /// Uri(urlServidor) in the token branches throws UriFormatException for a relative or
        /// malformed URL before the scheme check below is reached.
        /// </summary>
        public async Task<DatosServidor?> ObtenerDatosServidor(string urlServidor)
        {
            string url = urlServidor + "/" + ConstantesServicioWeb.PATH_GENERICOS + "/" + FUNCION_OBTENER_DATOS_SESION;

            // On servers at or above VERSION_RENROTIX_12_6_2, the token is derived from the URL path
            // only while no session token exists; on older or unknown versions it is always
            // recomputed.
            if (Ajustes.VersionRenrotix != null && UtilidadesSeguridad.ComprobarVersionRenrotixMayorIgual(Ajustes.VersionRenrotix, Constantes.VERSION_RENROTIX_12_6_2))
            {
                if (Ajustes.TokenSesion == null)
                {
                    Nucleo.Componentes.Encriptador.Encriptar(new Uri(urlServidor).LocalPath, out string encriptado);
                    Token = encriptado;
                }
            }
            else
            {
                Nucleo.Componentes.Encriptador.Encriptar(new Uri(urlServidor).LocalPath, out string encriptado);
                Token = encriptado;
            }

            // Only absolute http or https URLs are queried. Anything else is logged and raised as
            // a WebServiceException with a translated "page not found" message.
            if (Uri.TryCreate(url, UriKind.Absolute, out Uri? uriResult)
                && (uriResult.Scheme == Uri.UriSchemeHttp || uriResult.Scheme == Uri.UriSchemeHttps))
            {
                // This is the only call here that also sends the app version.
                List<KeyValuePair<string, string>> parameters = new()
                {
                    new KeyValuePair<string, string>(PARAMETRO_APP_VERSION, Ajustes.VersionApp),
                    new KeyValuePair<string, string>(PARAMETRO_NOMBRE_MODULO, Ajustes.NombreModulo)
                };
                RespuestaWS<DatosServidorJson> respuestaWS = await EjecutarLlamadaAsync
                    <RespuestaWS<DatosServidorJson>>(url, Method.Get, parameters);

                if (respuestaWS.CodigoRespuesta.HasValue && (respuestaWS.CodigoRespuesta.Value != 0)) throw new ServerException(respuestaWS.MensajeRespuesta, respuestaWS.CodigoRespuesta.Value);

                return respuestaWS.Objeto.ToObject();
            }
            else
            {
                Log.e("No se ha podido crear la url");
                throw new WebServiceException(RenleZa.Recursos.Diccionario.Traductor
                    .Traducir("serviciosWeb.error.paginaNoEncontrada"));
            }
        }

        public async Task<Usuario> ObtenerUsuario()
        {
            string url = Ajustes.UrlServidor + "/" + ConstantesServicioWeb.PATH_USUARIO;

            List<KeyValuePair<string, string>> parameters = new()
            {
                new KeyValuePair<string, string>(PARAMETRO_NOMBRE_MODULO, Ajustes.NombreModulo)
            };
            RespuestaWS<UsuarioJson> respuestaWS = await EjecutarLlamadaAsync
                    <RespuestaWS<UsuarioJson>>(url, Method.Get, parameters);

            if (respuestaWS.CodigoRespuesta.HasValue && (respuestaWS.CodigoRespuesta.Value != 0)) throw new ServerException(respuestaWS.MensajeRespuesta, respuestaWS.CodigoRespuesta.Value);

            return respuestaWS.Objeto.ToObject();
        }

        /// <summary>
        /// Asks the server for a timestamp for each of the seven listed tables and returns them
        /// keyed by table name.
        /// </summary>
        public async Task<Dictionary<string, DateTime>?> ObtenerDatosTablas()
        {
            string url = Ajustes.UrlServidor + "/" + 
                ConstantesServicioWeb.PATH_GENERICOS + "/" + "obtenerDatosTablas";

            List<string> tablas = new()
            {
                Entidad.NOMBRE_TABLA_TIPO_PRIORIDAD_ANS,
                Entidad.NOMBRE_TABLA_SOLICITUD_TIPO,
                Entidad.NOMBRE_TABLA_OT_TAREA_REALIZACION,
                Entidad.NOMBRE_TABLA_TIPO_DOCUMENTO,
                Entidad.NOMBRE_TABLA_TIPO_HORA,
                Entidad.NOMBRE_TABLA_ESTADO_FINALIZACION_OT,
                Entidad.NOMBRE_TABLA_OPERARIO
            };
            // The server receives the names as one comma-separated value. For example, tables A
            // and B become "A,B".
            string parametroTablas = string.Join(",", tablas);

            List<KeyValuePair<string, string>> parameters = new()
            {
                new KeyValuePair<string, string>(PARAMETRO_NOMBRE_MODULO, Ajustes.NombreModulo),
                new KeyValuePair<string, string>(PARAMETRO_NOMBRES_TABLAS, parametroTablas)
            };
            // The response maps each table name to a dictionary of fields, of which only
            // "timestamp" is read below.
            RespuestaWS<Dictionary<string, Dictionary<string, object>>>? respuestaWS = await EjecutarLlamadaAsync
                    <RespuestaWS<Dictionary<string, Dictionary<string, object>>>>(url, Method.Get, parameters);

            if (respuestaWS.CodigoRespuesta.HasValue && (respuestaWS.CodigoRespuesta.Value != 0)) 
                throw new ServerException(respuestaWS.MensajeRespuesta, respuestaWS.CodigoRespuesta.Value);

            // Servers at or above VERSION_RENROTIX_12_6 send timestamps in the JSON date format; older
            // or unknown versions use the database format, so a mismatch here makes the parsing
            // below fail.
            string dateTimeFormat = Ajustes.VersionRenrotix != null && UtilidadesSeguridad
                .ComprobarVersionRenrotixMayorIgual(Ajustes.VersionRenrotix, Constantes.VERSION_RENROTIX_12_6) 
                ? ConversorJson.FormatoFechaHoraJson : UtilidadesFecha.FORMATO_FECHA_HORA_BBDD;

            // A null response or Objeto gives null. A table entry without a "timestamp" key throws
            // KeyNotFoundException from the dictionary indexer. Each value is rendered with
            // ToString() and parsed with the format chosen above.
            return respuestaWS?.Objeto?.Select(entidad =>
                new KeyValuePair<string, DateTime>(entidad.Key, UtilidadesFecha.ConvertirStringAFechaHora(entidad.Value["timestamp"].ToString(), dateTimeFormat)))
                .ToDictionary();
        }

        /// <summary>
        /// Registers Ajustes.IdentificadorNotificacionApp with the server through a POST. A nonzero
        /// response code throws. Otherwise the method reports success through its return value.
        /// </summary>
        public async Task<bool> EnviarIdentificadorPush()
        {
            string url = Ajustes.UrlServidor + "/" +
                ConstantesServicioWeb.PATH_GENERICOS + "/" + "registrarIdentificadorNotificacionAppSesion";

            var parameters = new List<KeyValuePair<string, string>>();
            parameters
                .Add(new KeyValuePair<string, string>(PARAMETRO_IDENTIFICADOR_NOTIFICACION_APP_SESION, Ajustes.IdentificadorNotificacionApp));
            parameters
                .Add(new KeyValuePair<string, string>(PARAMETRO_NOMBRE_MODULO, Ajustes.NombreModulo));
            RespuestaWS<int?> respuestaWS = await EjecutarLlamadaAsync
               <RespuestaWS<int?>>(url, Method.Post, parameters);

            if (respuestaWS.CodigoRespuesta.HasValue && (respuestaWS.CodigoRespuesta.Value != 0))
                throw new ServerException(respuestaWS.MensajeRespuesta, respuestaWS.CodigoRespuesta.Value);

            // An Objeto of exactly 0 means success. A null Objeto or any other value returns
            // false.
            if (respuestaWS.Objeto.HasValue && respuestaWS.Objeto.Value == 0) return true;

            return false;
        }
    }
}
