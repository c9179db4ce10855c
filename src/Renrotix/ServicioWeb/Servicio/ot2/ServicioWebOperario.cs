/*
 * Queries the server's operator endpoint and maps the returned OperarioJson list into Operario
 * models. ObtenerPaginaOperarios builds the same optional parameter list as the object paging call
 * and can also add ID_OT. DescargarOperariosGrupoTecnicosUsuario instead sends one fixed filter
 * keyed on the current user's id. Both methods use the same URL, go through
 * EjecutarLlamadaWebService and return null when it yields null.
 */
using RestSharp;
using System;
using System.Threading.Tasks;
using RenleZa.Nucleo.Modelo.ot2;
using System.Collections.Generic;
using RenleZa.ServicioWeb.ModeloJson.ot2;
using System.Linq;
using RenleZa.Nucleo.Utilidades;
using RenleZa.Nucleo;

namespace RenleZa.ServicioWeb.Servicio.ot2
{
    public class ServicioWebOperario : ServicioWebBase
    {
        public const string PARAMETRO_PAGINA = "PAGINA";
        public const string PARAMETRO_ELEMENTOS_PAGINA = "ELEMENTOS_PAGINA";
        public const string PARAMETRO_NOMBRE_MODULO = "NOMBRE_MODULO";
        public const string PARAMETRO_BUSQUEDA = "BUSQUEDA";
        public const string PARAMETRO_FILTROS = "FILTROS";
        public const string PARAMETRO_ID_OT = "ID_OT";

        /// <summary>
        /// This filter key carries the current user's id inside the FILTROS JSON sent by
        /// DescargarOperariosGrupoTecnicosUsuario.
        /// </summary>
        public const string filtro_id_usuario_grupo_tecnico = "id_usuario_grupos_tecnicos";

        public async Task<List<Operario>> ObtenerPaginaOperarios(int? pagina, int? elementosPagina, string nombreBusqueda, Dictionary<string, object> filtros, long? idOT)
        {
            /********************** PARAMETROS DE LA LLAMADA **********************/
            String resourceURL = $"{Ajustes.UrlServidor}/{ConstantesServicioWeb.PATH_OPERARIO}";

            // An empty search string is treated like null, so no BUSQUEDA parameter is sent for
            // it. Whitespace is not trimmed, so a string of spaces is still sent.
            if (nombreBusqueda != null && nombreBusqueda.Equals(""))
                nombreBusqueda = null;

            // Añadimos los parametros de la peticion http
            var parameters = new List<KeyValuePair<string, string>>();
            parameters.Add(new KeyValuePair<string, string>(PARAMETRO_NOMBRE_MODULO, Ajustes.NombreModulo));
            
            // Añadimos los filtros
            ConversorJson conversor = new ConversorJson(ConversorJson.DateTimeJsonConverter, ConversorJson.TimeSpanToDateJsonConverter);
            // Null or empty filters add nothing. A non-empty dictionary is serialized whole into a
            // single FILTROS value.
            String jsonFiltros = filtros != null && filtros.Count > 0 ? conversor.ToJson(filtros) : null;
            if (jsonFiltros != null)
                parameters.Add(new KeyValuePair<string, string>(PARAMETRO_FILTROS, jsonFiltros));

            if (nombreBusqueda != null)
                parameters.Add(new KeyValuePair<string, string>(PARAMETRO_BUSQUEDA, nombreBusqueda));
            if (pagina != null)
                parameters.Add(new KeyValuePair<string, string>(PARAMETRO_PAGINA, pagina.ToString()));
            if (elementosPagina != null)
                parameters.Add(new KeyValuePair<string, string>(PARAMETRO_ELEMENTOS_PAGINA, elementosPagina.ToString()));
            
            // When idOT is given it is sent as its decimal text, so 15 becomes an ID_OT value of
            // "15".
            if (idOT != null)
                parameters.Add(new KeyValuePair<string, string>(PARAMETRO_ID_OT, idOT.ToString()));

            /********************** LLAMADA AL SERVICIO WEB **********************/
            var result = await EjecutarLlamadaWebService<List<OperarioJson>>(resourceURL, Method.Get, parameters);
            return result?.Select(operarioListaJson => operarioListaJson.ToObject()).ToList();
        }

        public async Task<List<Operario>> DescargarOperariosGrupoTecnicosUsuario(int? requestTimeOut)
        {
            /********************** PARAMETROS DE LA LLAMADA **********************/
            String resourceURL = $"{Ajustes.UrlServidor}/{ConstantesServicioWeb.PATH_OPERARIO}";

            // Añadimos los parametros de la peticion http
            var parameters = new List<KeyValuePair<string, string>>();
            // The dictionary always holds this one entry, so the null/empty check below always
            // passes and FILTROS is always sent. Unlike the paging call, no NOMBRE_MODULO, search
            // or paging parameters are added.
            Dictionary<string, object> filtros = new Dictionary<string, object>();
            filtros.Add(filtro_id_usuario_grupo_tecnico, Ajustes.IdUsuario.ToString());

            // Añadimos los filtros
            ConversorJson conversor = new ConversorJson(ConversorJson.DateTimeJsonConverter, ConversorJson.TimeSpanToDateJsonConverter);
            String jsonFiltros = filtros != null && filtros.Count > 0 ? conversor.ToJson(filtros) : null;
            if (jsonFiltros != null)
                parameters.Add(new KeyValuePair<string, string>(PARAMETRO_FILTROS, jsonFiltros));

            // The timeout is given in seconds, so 30 sets RequestTimeout to 00:00:30, and a null
            // argument leaves the current value unchanged. The value is assigned on this instance,
            // and this method does not restore it after the call.
            if (requestTimeOut != null)
                RequestTimeout = TimeSpan.FromSeconds(requestTimeOut.Value);

            /********************** LLAMADA AL SERVICIO WEB **********************/
            var result = await EjecutarLlamadaWebService<List<OperarioJson>>(resourceURL, Method.Get, parameters);
            return result?.Select(operarioListaJson => operarioListaJson.ToObject()).ToList();
        }
    }
}
