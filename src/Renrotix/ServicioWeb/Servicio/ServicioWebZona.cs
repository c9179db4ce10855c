/*
 * Fetches one page of zones from the server with a GET request and maps each returned JSON item to
 * a Zona model. Query parameters are built as a list of name/value pairs. The module name is
 * always included, and filters, search text, page number and page size are added only when given.
 * The base class's EjecutarLlamadaWebService then sends them and deserializes the reply.
 */
using Renrotix.Nucleo;
using Renrotix.Nucleo.Modelo;
using Renrotix.Nucleo.Utilidades;
using Renrotix.ServicioWeb.ModeloJson;
using Newtonsoft.Json.Linq;
using RestSharp;
using System.Collections.Generic;
using System.Linq;

namespace Renrotix.ServicioWeb.Servicio
{

	public class ServicioWebZona : ServicioWebBase
	{
		public const string PARAMETRO_PAGINA = "PAGINA";
		public const string PARAMETRO_FILTROS = "FILTROS";
		public const string PARAMETRO_ELEMENTOS_PAGINA = "ELEMENTOS_PAGINA";
		public const string PARAMETRO_NOMBRE_MODULO = "NOMBRE_MODULO";
		public const string PARAMETRO_BUSQUEDA = "BUSQUEDA";

		public async Task<List<Zona>> ObtenerPaginaZonas(int? pagina, int? elementosPagina, string nombreBusqueda, Dictionary<string, object> filtros)
		{
			string endpoint = Ajustes.UrlServidor + "/" + ConstantesServicioWeb.PATH_ZONA;

			// An empty search string becomes null, so no BUSQUEDA parameter is sent for it.
			nombreBusqueda = (nombreBusqueda != null && nombreBusqueda.Equals("")) ? null : nombreBusqueda;

			List<KeyValuePair<string, string>> parametros = new List<KeyValuePair<string, string>>();
			parametros.Add(new KeyValuePair<string, string>(PARAMETRO_NOMBRE_MODULO, Ajustes.NombreModulo));

			ConversorJson conversor = new ConversorJson(new[] { ConversorJson.DateTimeJsonConverter, ConversorJson.TimeSpanToDateJsonConverter });
			// A null or empty filter dictionary yields no FILTROS parameter. Otherwise the whole
			// dictionary goes as one JSON string, with dates and time spans written by the two
			// listed converters.
			var filtrosJson = ((filtros != null) && (filtros.Count > 0)) ? conversor.ToJson(filtros) : null;
			if (filtrosJson != null)
				parametros.Add(new KeyValuePair<string, string>(PARAMETRO_FILTROS, filtrosJson));
			if (nombreBusqueda != null)
				parametros.Add(new KeyValuePair<string, string>(PARAMETRO_BUSQUEDA, nombreBusqueda));
			if (pagina.HasValue)
				parametros.Add(new KeyValuePair<string, string>(PARAMETRO_PAGINA, pagina + ""));
			if (elementosPagina.HasValue)
				parametros.Add(new KeyValuePair<string, string>(PARAMETRO_ELEMENTOS_PAGINA, elementosPagina + ""));

			var activosListaJson = await this.EjecutarLlamadaWebService<List<ZonaJson>>(endpoint, Method.Get, parametros);

			return activosListaJson?.Select(zonaListaJson => {

				Zona zona = zonaListaJson.ToObject();
				return zona;
			}).ToList();

		}
	}
}
