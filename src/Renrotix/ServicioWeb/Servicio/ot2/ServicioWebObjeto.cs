/*
 * Builds GET requests against the object endpoints of the server set in Ajustes and turns the JSON
 * replies into Objeto models. ObtenerPaginaObjetos sends a list of query parameters (module name,
 * optional JSON filters, search text and paging values) through EjecutarLlamadaWebService and maps
 * each ObjetoJson with ToObject. ObtenerObjeto instead puts the id in the URL path, calls
 * EjecutarLlamadaAsync and deserializes the response content itself, using the same date and
 * time-span converters that the filters use.
 */
using RenleZa.Nucleo;
using RenleZa.Nucleo.Utilidades;
using RenleZa.ServicioWeb.ModeloJson;
using RenleZa.Nucleo.Modelo;
using Newtonsoft.Json;
using RestSharp;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;
using System;

namespace RenleZa.ServicioWeb.Servicio.ot2
{
    public class ServicioWebObjeto : ServicioWebBase
    {
        /// <summary>
        /// These are the query parameter names the server reads. The paging method adds each one
        /// only when its value is present.
        /// </summary>
        public const string PARAMETRO_PAGINA = "PAGINA";
        public const string PARAMETRO_FILTROS = "FILTROS";
        public const string PARAMETRO_BUSQUEDA = "BUSQUEDA";
        public const string PARAMETRO_NOMBRE_MODULO = "NOMBRE_MODULO";
        public const string PARAMETRO_ELEMENTOS_PAGINA = "ELEMENTOS_PAGINA";

        /// <summary>
        /// Only NOMBRE_MODULO is always sent, and every other parameter is left out when its
        /// argument is null. An empty search string is still sent as BUSQUEDA.
        /// </summary>
        public async Task<List<Objeto>> ObtenerPaginaObjetos(int? pagina, int? numeroElementosPorPagina, string nombreBusqueda, Dictionary<string, object> filtros)
        {
            /********************** PARAMETROS DE LA LLAMADA **********************/
            String resourceURL = $"{Ajustes.UrlServidor}/{ConstantesServicioWeb.PATH_OBJETO}";

            var parameters = new List<KeyValuePair<string, string>>();
            parameters.Add(new KeyValuePair<string, string>(PARAMETRO_NOMBRE_MODULO, Ajustes.NombreModulo));

            // Añadimos los filtros
            ConversorJson conversor = new ConversorJson(ConversorJson.DateTimeJsonConverter, ConversorJson.TimeSpanToDateJsonConverter);
            // A null or empty dictionary adds no FILTROS parameter. Otherwise the whole dictionary
            // is sent as one JSON string.
            String jsonFiltros = filtros != null && filtros.Count > 0 ? conversor.ToJson(filtros) : null;
            if (jsonFiltros != null)
                parameters.Add(new KeyValuePair<string, string>(PARAMETRO_FILTROS, jsonFiltros));

            // Añadimos parametros para la búsqueda
            if (nombreBusqueda != null)
                parameters.Add(new KeyValuePair<string, string>(PARAMETRO_BUSQUEDA, nombreBusqueda));

            // Añadimos parametros para la paginación
            if (pagina != null)
                parameters.Add(new KeyValuePair<string, string>(PARAMETRO_PAGINA, pagina.ToString()));
            if (numeroElementosPorPagina != null)
                parameters.Add(new KeyValuePair<string, string>(PARAMETRO_ELEMENTOS_PAGINA, numeroElementosPorPagina.ToString()));

            /********************** LLAMADA AL SERVICIO WEB **********************/
            var result = await EjecutarLlamadaWebService<List<ObjetoJson>>(resourceURL, Method.Get, parameters);
            // A null result from the call comes back as null, not as an empty list.
            return result?.Select(objetoListaJson => objetoListaJson.ToObject()).ToList();
        }

        public async Task<Objeto> ObtenerObjeto(long? idObjeto)
        {
            /********************** PARAMETROS DE LLAMADA **********************/
            // JSON sérialisation converters
            var converters = new JsonConverter[]
            {
                ConversorJson.DateTimeJsonConverter,
                ConversorJson.TimeSpanToDateJsonConverter
            };

            // The id is the last path segment, so an idObjeto of 42 gives
            // {UrlServidor}/{PATH_OBTENER_OBJETO}/42.
            String resourceURL = $"{Ajustes.UrlServidor}/{ConstantesServicioWeb.PATH_OBTENER_OBJETO}/{idObjeto}";

            /********************** LLAMADA AL SERVICIO WEB **********************/
            var response = await EjecutarLlamadaAsync(resourceURL, Method.Get, (object)null, converters);

            /********************** TRATAMIENTO DE RESULTADOS **********************/
            var data = JsonConvert.DeserializeObject<ObjetoJson>(response.Content, converters);

            return data.ToObject();
        }
    }
}
