/*
 * Client for the service-type endpoints under PATH_SERVICIO: a listing with a filter key, one
 * service by id, and the service reached through the fixed solicitudDirecta segment. Each method
 * builds its URL from Ajustes.UrlServidor and hands it to the base class's
 * EjecutarLlamadaWebService as a GET.
 */
using RenleZa.Nucleo;
using RenleZa.Nucleo.Modelo;
using RenleZa.Nucleo.Utilidades;
using RenleZa.ServicioWeb.Modelo;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace RenleZa.ServicioWeb.Servicio.solicitudes2
{
	public class ServicioWebTipoServicio : ServicioWebBase
	{
		public const string PARAMETRO_PAGINA = "PAGINA";
		/// <summary>
		/// These keys are upper case, unlike the lower-case ones in ServicioWebSolicitud, and the
		/// string is sent as written.
		/// </summary>
		public const string PARAMETRO_FILTROS = "FILTROS";
		public static string FUNCION_SOLICITUD_DIRECTA = "solicitudDirecta";

		public async Task<List<TipoServicioJson>> ObtenerServicios()
		{
			string url = Ajustes.UrlServidor + "/" + ConstantesServicioWeb.PATH_SERVICIO;

			var parametros = new List<KeyValuePair<string, string>>() { new KeyValuePair<string, string>(PARAMETRO_FILTROS, "") };

			return await EjecutarLlamadaWebService<List<TipoServicioJson>>(url, Method.Get, parametros);
		}

		public async Task<TipoServicioJson> ObtenerServicio(long idServicio)
		{
			string url = Ajustes.UrlServidor + "/" + ConstantesServicioWeb.PATH_SERVICIO + "/" + idServicio.ToString();

			return await EjecutarLlamadaWebService<TipoServicioJson>(url, Method.Get);
		}

		public async Task<TipoServicioJson> ObtenerServicioSolicitudDirecta()
		{
			// Uses the same path as ObtenerServicio, with the literal segment solicitudDirecta in
			// place of an id.
			string url = Ajustes.UrlServidor + "/" + ConstantesServicioWeb.PATH_SERVICIO + "/" + FUNCION_SOLICITUD_DIRECTA;

			return await EjecutarLlamadaWebService<TipoServicioJson>(url, Method.Get);
		}
	}
}
