/*
 * Wraps two maintenance-module server calls: fetching hour types and submitting a request. Each
 * method builds its URL from Ajustes.UrlServidor plus a path constant and sends the module name as
 * a parameter. The call goes through the base class's EjecutarLlamadaWebService, and any JSON
 * models that come back are mapped to domain objects.
 */
using RenleZa.Nucleo;
using RenleZa.Nucleo.Modelo;
using RenleZa.ServicioWeb.Modelo;
using RenleZa.ServicioWeb.ModeloJson;
using RestSharp;

namespace RenleZa.ServicioWeb.Servicio
{
    public class ServicioWebGMantenimiento : ServicioWebBase
    {
        public const string PARAMETRO_NOMBRE_MODULO = "NOMBRE_MODULO";
        public const string PARAMETRO_PAGINA = "PAGINA";
        public const string PARAMETRO_ELEMENTOS_PAGINA = "ELEMENTOS_PAGINA";
        public const string PARAMETRO_BUSQUEDA = "BUSQUEDA";

        /// <summary>
        /// When requestTimeOut is given, it is applied as seconds to the instance's RequestTimeout
        /// and is not reset here, so it also affects later calls made on this instance.
        /// </summary>
        public async Task<List<TipoHora>> ObtenerTiposHora(int? requestTimeOut = null)
        {
            string url = Ajustes.UrlServidor + "/" + ConstantesServicioWeb.PATH_TIPO_HORA;

            if (requestTimeOut.HasValue) RequestTimeout = TimeSpan.FromSeconds(requestTimeOut.Value);

            var parameters = new List<KeyValuePair<string, string>>()
            {
                new KeyValuePair<string, string>(PARAMETRO_NOMBRE_MODULO, Ajustes.NombreModulo)
            };
            List<TipoHoraJson> respuestaWS = await EjecutarLlamadaWebService
                <List<TipoHoraJson>>(url, Method.Get, parameters);

            // A null response yields null rather than an empty list, so callers must check for
            // null.
            return respuestaWS?.Select(tipoHoraJson => tipoHoraJson.ToObject()).ToList();
        }

        /// <summary>
        /// Converts the request to its JSON form and sends it as the PUT body. The method returns
        /// whatever long? the call yields, unchanged.
        /// </summary>
        public async Task<long?> AltaSolicitud(Solicitud solicitud)
        {
            string url = Ajustes.UrlServidor + "/" + ConstantesServicioWeb.PATH_SOLICITUD;

            SolicitudJson solicitudJson = SolicitudJson.Parse(solicitud);

            var parameters = new List<KeyValuePair<string, string>>()
            {
                new KeyValuePair<string, string>(PARAMETRO_NOMBRE_MODULO, Ajustes.NombreModulo)
            };
            return await EjecutarLlamadaWebService
                <long?>(url, Method.Put, parameters, solicitudJson);
        }
    }
}
