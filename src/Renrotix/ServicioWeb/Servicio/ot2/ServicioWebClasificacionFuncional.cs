/*
 * Requests one page of functional classifications from the server by GET and converts each JSON
 * item into a ClasificacionFuncional model. The module name is always sent, while search text,
 * page and page size are added only when present. A null reply from the base call yields null
 * instead of a list.
 */
using System.Collections.Generic;
using RenleZa.Nucleo;
using RenleZa.Nucleo.Modelo.ot2;
using RenleZa.ServicioWeb.ModeloJson;
using RenleZa.ServicioWeb.ModeloJson.ot2;
using RestSharp;
using System.Linq;


namespace RenleZa.ServicioWeb.Servicio.ot2
{
	public class ServicioWebClasificacionFuncional : ServicioWebBase
	{
		public const string PARAMETRO_PAGINA = "PAGINA";
		public const string PARAMETRO_ELEMENTOS_PAGINA = "ELEMENTOS_PAGINA";
		public const string PARAMETRO_NOMBRE_MODULO = "NOMBRE_MODULO";
		public const string PARAMETRO_BUSQUEDA = "BUSQUEDA";

		public async Task<List<ClasificacionFuncional>> ObtenerPaginaCalsificacionesFuncionales(int? pagina, int? elementosPagina, string nombreBusqueda)
		{
			string endpoint = Ajustes.UrlServidor + "/" + ConstantesServicioWeb.PATH_CLASIFICACION_FUNCIONAL;

			// Treating an empty search as null keeps the BUSQUEDA parameter out of the request.
			nombreBusqueda = (nombreBusqueda != null && nombreBusqueda.Equals("")) ? null : nombreBusqueda;

			List<KeyValuePair<string, string>> parametros = new List<KeyValuePair<string, string>>();
			parametros.Add(new KeyValuePair<string, string>(PARAMETRO_NOMBRE_MODULO, Ajustes.NombreModulo));

			if (nombreBusqueda != null)
				parametros.Add(new KeyValuePair<string, string>(PARAMETRO_BUSQUEDA, nombreBusqueda));
			if (pagina != null)
				parametros.Add(new KeyValuePair<string, string>(PARAMETRO_PAGINA, pagina + ""));
			if (elementosPagina != null)
				parametros.Add(new KeyValuePair<string, string>(PARAMETRO_ELEMENTOS_PAGINA, elementosPagina + ""));

			var clasificacionesFuncionalesListaJson = await this.EjecutarLlamadaWebService<List<ClasificacionFuncionalJson>>(endpoint, Method.Get, parametros);

			return clasificacionesFuncionalesListaJson?.Select(clasificacionListaJson =>
			{

				ClasificacionFuncional clasificacionFuncional = clasificacionListaJson.ToObject();

				return clasificacionFuncional;

			}).ToList();

		}
	}
}
