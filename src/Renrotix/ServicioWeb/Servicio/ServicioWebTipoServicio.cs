using static Renrotix.Nucleo.Ajustes;
using Renrotix.ServicioWeb.Modelo;
using Renrotix.Nucleo.Modelo;
using Newtonsoft.Json;

namespace Renrotix.ServicioWeb.Servicio
{
	public class ServicioWebTipoServicio: ServicioWebBase
	{
		public const string PARAMETRO_PAGINA = "PAGINA";
		public const string PARAMETRO_FILTROS = "FILTROS";
		public const string PARAMETRO_ELEMENTOS_PAGINA = "ELEMENTOS_PAGINA";
		public const string PARAMETRO_NOMBRE_MODULO = "NOMBRE_MODULO";
		public const string PARAMETRO_BUSQUEDA = "BUSQUEDA";

		/// <summary>
		/// Requests one page of service types for the current module. The module name is always
		/// sent, and search text, page number and page size are added only when present. A null
		/// response yields a null result.
		/// </summary>
		public async Task<List<TipoServicio>> ObtenerPaginaTiposServicio(int? pagina, int? elementosPagina, string nombreBusqueda)
        {
            var path = UrlServidor + '/' + ConstantesServicioWeb.PATH_TIPO_SERVICIO;
            // Empty and null search text are treated alike, so an empty box omits BUSQUEDA from
            // the query instead of sending it blank.
            nombreBusqueda = (nombreBusqueda == "" || nombreBusqueda == null) ? null : nombreBusqueda;
                        
            List<KeyValuePair<String, string>> parametros = new List<KeyValuePair<String, string>>();
            parametros.Add(new KeyValuePair<String, string>(PARAMETRO_NOMBRE_MODULO, Renrotix.Nucleo.Ajustes.NombreModulo));

            if (nombreBusqueda != null)
            {
                parametros.Add(new KeyValuePair<String, string>(PARAMETRO_BUSQUEDA, nombreBusqueda));
            }

            // Unset paging leaves PAGINA and ELEMENTOS_PAGINA out of the query.
            if (pagina != null)
            {
                parametros.Add(new KeyValuePair<String, string>(PARAMETRO_PAGINA, pagina.ToString()));
            }

            if (elementosPagina != null)
            {
                parametros.Add(new KeyValuePair<String, string>(PARAMETRO_ELEMENTOS_PAGINA, elementosPagina.ToString()));
            }
                       
            var tiposServicio = await EjecutarLlamadaWebService<List<TipoServicioJson>>(path, RestSharp.Method.Get, parametros);
            // Each JSON item is converted with ToObject, called with an empty string argument.
            List<TipoServicio> tiposServicioObtenidos = tiposServicio?.Select((familiaListaJson) => familiaListaJson.ToObject("")).ToList();

            return tiposServicioObtenidos;
        }
	}
}
