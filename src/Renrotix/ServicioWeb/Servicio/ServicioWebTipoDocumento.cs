/*
 * Retrieves document types from one server endpoint with GET, always tagged with the current
 * module name. One method sends only the module name and allows a timeout override. The other adds
 * search text, page number and page size, each only when supplied, so the server sees just the
 * filters given. Both pass the query pairs to EjecutarLlamadaWebService for typed deserialization.
 * They convert each JSON item with ToObject and return null when the call yields null.
 */
using static Renrotix.Nucleo.Ajustes;
using Renrotix.ServicioWeb.ModeloJson;
using Renrotix.Nucleo.Modelo;
using Newtonsoft.Json;
using Renrotix.Nucleo.Utilidades;

namespace Renrotix.ServicioWeb.Servicio
{
	public class ServicioWebTipoDocumento: ServicioWebBase
	{
		public const  string PARAMETRO_NOMBRE_MODULO = "NOMBRE_MODULO";
		public const  string PARAMETRO_PAGINA = "PAGINA";
		public const string PARAMETRO_ELEMENTOS_PAGINA = "ELEMENTOS_PAGINA";
		public const string PARAMETRO_BUSQUEDA = "BUSQUEDA";
		

	    public async Task<List<TipoDocumento>> ObtenerTiposDocumento(int? requestTimeOut = null)
	    {
	        var path = UrlServidor + '/' + ConstantesServicioWeb.PATH_TIPOS_DOCUMENTO; 

	        if (requestTimeOut != null)
	        {
	            // The nullable value is unwrapped and assigned to RequestTimeout with no unit
	            // conversion.
	            RequestTimeout = (int)requestTimeOut;
	        }

	        // The module name is the only query parameter, so the full list for the module is
	        // requested.
	        List<KeyValuePair<string, string>> parametros = new List<KeyValuePair<string, string>> {
                new KeyValuePair<string, string>(PARAMETRO_NOMBRE_MODULO, Renrotix.Nucleo.Ajustes.NombreModulo)
            };

	        List<TipoDocumentoJson> tiposDocumento = await EjecutarLlamadaWebService<List<TipoDocumentoJson>>(path, RestSharp.Method.Get, parametros);
	        // The null-conditional makes a null response produce a null list instead of an
	        // exception.
	        var tiposDocumentosObtenidos = tiposDocumento?.Select((tipoDocumentoJson) => tipoDocumentoJson.ToObject()).ToList();

	        return tiposDocumentosObtenidos;
	    }

        public async Task<List<TipoDocumento>> ObtenerPaginaTiposDocumento(int? pagina, int? numeroElementosPorPagina, string nombreBusqueda)
        {
            var path = UrlServidor + '/' + ConstantesServicioWeb.PATH_TIPOS_DOCUMENTO;

            List<KeyValuePair<String, string>> parametros = new List<KeyValuePair<String, string>>();
            parametros.Add(new KeyValuePair<String, string>(PARAMETRO_NOMBRE_MODULO, Renrotix.Nucleo.Ajustes.NombreModulo));

            // Only null skips the filter; an empty string is still sent as BUSQUEDA.
            if (nombreBusqueda != null)
            {
                parametros.Add(new KeyValuePair<String, string>(PARAMETRO_BUSQUEDA, nombreBusqueda));
            }

            // Numbers are sent as decimal text, so page 3 and 20 elements per page become "3" and
            // "20".
            if (pagina != null)
            {
                parametros.Add(new KeyValuePair<String, string>(PARAMETRO_PAGINA, pagina.ToString()));
            }

            if (numeroElementosPorPagina != null)
            {
                parametros.Add(new KeyValuePair<String, string>(PARAMETRO_ELEMENTOS_PAGINA, numeroElementosPorPagina.ToString()));
            }
                       
            List<TipoDocumentoJson> tiposDocumento = await EjecutarLlamadaWebService<List<TipoDocumentoJson>>(path, RestSharp.Method.Get, parametros);
            List<TipoDocumento> tiposDocumentoObtenidos = tiposDocumento?.Select((objetoListaJson) => objetoListaJson.ToObject()).ToList();

            return tiposDocumentoObtenidos;
        }
       
	}
}
