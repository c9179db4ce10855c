/*
 * Requests one page of materials from the server by GET and wraps each returned item, after
 * converting it to its model, in an InterfazMaterial. Parameters follow the same scheme as the
 * other paged queries: the module name always, then JSON filters, search text, page and page size
 * when supplied. The result is null when the base call returns null.
 */
using System.Collections.Generic;
using RenleZa.Nucleo;
using RenleZa.Presentacion.Interfaz.ot2;
using RenleZa.ServicioWeb.ModeloJson;
using RenleZa.ServicioWeb.ModeloJson.ot2;
using Newtonsoft.Json.Linq;
using RestSharp;
using System.Linq;
using RenleZa.Nucleo.Modelo.ot2;
using RenleZa.Nucleo.Utilidades;

namespace RenleZa.ServicioWeb.Servicio.ot2
{
#nullable enable
	class ServicioWebMaterial : ServicioWebBase
	{
		public const string PARAMETRO_PAGINA = "PAGINA";
		public const string PARAMETRO_FILTROS = "FILTROS";
		public const string PARAMETRO_BUSQUEDA = "BUSQUEDA";
		public const string PARAMETRO_NOMBRE_MODULO = "NOMBRE_MODULO";
		public const string PARAMETRO_ELEMENTOS_PAGINA = "ELEMENTOS_PAGINA";

		public async Task<List<InterfazMaterial>?> ObtenerPaginaMateriales(int? pagina, int? numeroElementosPorPagina, string? nombreBusqueda, Dictionary<string, object> filtros)
		{
			string endpoint = Ajustes.UrlServidor + "/" + ConstantesServicioWeb.PATH_MATERIAL;

			List<KeyValuePair<string, string>> parametros = new List<KeyValuePair<string, string>>();
			parametros.Add(new KeyValuePair<string, string>(PARAMETRO_NOMBRE_MODULO, Ajustes.NombreModulo));

			ConversorJson conversor = new ConversorJson(new Newtonsoft.Json.JsonConverter[] { ConversorJson.DateTimeJsonConverter, ConversorJson.TimeSpanToDateJsonConverter });
			// Filters are serialized into a single JSON string only when the dictionary has
			// entries. Dates and time spans use the two listed converters.
			var filtrosJson = ((filtros != null) && (filtros.Count > 0)) ? conversor.ToJson(filtros) : null;
			if (filtrosJson != null)
				parametros.Add(new KeyValuePair<string, string>(PARAMETRO_FILTROS, filtrosJson));
			// Only a null search is left out. An empty string is still sent as a BUSQUEDA
			// parameter.
			if (nombreBusqueda != null)
				parametros.Add(new KeyValuePair<string, string>(PARAMETRO_BUSQUEDA, nombreBusqueda));
			if (pagina.HasValue)
				parametros.Add(new KeyValuePair<string, string>(PARAMETRO_PAGINA, pagina + ""));
			if (numeroElementosPorPagina.HasValue)
				parametros.Add(new KeyValuePair<string, string>(PARAMETRO_ELEMENTOS_PAGINA, numeroElementosPorPagina + ""));

			var materialesListaJson = await this.EjecutarLlamadaWebService<List<OTMaterialJson>>(endpoint, Method.Get, parametros);

			return materialesListaJson?.Select(objetoListaJson => new InterfazMaterial(objetoListaJson.ToObject())).ToList();

		}
	}
}
