/*
 * Client for the request endpoints under PATH_SOLICITUD_SOLICITUDES_2, with each URL built by
 * appending path segments to Ajustes.UrlServidor. Creation, single fetch and listing go through
 * the base class's EjecutarLlamadaWebService with their target type. Reception instead posts
 * through EjecutarLlamadaAsync and converts the raw response itself.
 */
using RenleZa.Nucleo;
using RenleZa.Nucleo.Modelo;
using RenleZa.Nucleo.Utilidades;
using RenleZa.ServicioWeb.Modelo;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace RenleZa.ServicioWeb.Servicio.solicitudes2
{
	public class ServicioWebSolicitud : ServicioWebBase
	{
		public const string PARAMETRO_PAGINA = "pagina";
		public const string PARAMETRO_FILTROS = "filtros";
		public static string RECEPCIONAR = "recepcionar";

		/// <summary>
		/// Sends solicitudJson as the body of a PUT to the collection URL and returns the response
		/// converted to a nullable long.
		/// </summary>
		public async Task<long?> AltaSolicitud(SolicitudJson solicitudJson)
		{
			string url = Ajustes.UrlServidor + "/" + ConstantesServicioWeb.PATH_SOLICITUD_SOLICITUDES_2;

			return await EjecutarLlamadaWebService<long?>(url, Method.Put, solicitudJson);
		}

		public async Task<SolicitudJson> ObtenerSolicitud(long idSolicitud)
		{
			string url = Ajustes.UrlServidor + "/" + ConstantesServicioWeb.PATH_SOLICITUD_SOLICITUDES_2 + "/" + idSolicitud.ToString();

			return await EjecutarLlamadaWebService<SolicitudJson>(url, Method.Get);
		}

		public async Task<List<SolicitudJson>> ObtenerSolicitudesUsuario()
		{
			string url = Ajustes.UrlServidor + "/" + ConstantesServicioWeb.PATH_SOLICITUD_SOLICITUDES_2;

			// The filtros key is always sent, with an empty value.
			var parametros = new List<KeyValuePair<string, string>>() { new KeyValuePair<string, string>(PARAMETRO_FILTROS, "") };

			return await EjecutarLlamadaWebService<List<SolicitudJson>>(url, Method.Get, parametros);
		}

		public async Task<Solicitud> Recepcionar(long? idSolicitud, bool recepcionAceptada, string observaciones)
		{
			// Posts to the request's own sub-path; for example, id 42 gives
			// base/path/42/recepcionar.
			string url = Ajustes.UrlServidor + "/" + ConstantesServicioWeb.PATH_SOLICITUD_SOLICITUDES_2 + "/" + idSolicitud + "/" + RECEPCIONAR;

			var parametros = new Dictionary<string, object>()
			{
				{"recepcionAceptada", recepcionAceptada },
				{"observaciones", observaciones },
			};
			// The same converter array is passed to the call and reused below to read the
			// response, so dates and time spans are converted with the same settings both times.
			var jsonConverter = new JsonConverter[] { ConversorJson.DateTimeJsonConverter, ConversorJson.TimeSpanToDateJsonConverter };
			RestResponse request = await EjecutarLlamadaAsync(url, Method.Post, parametros, jsonConverter);

			// Deserializes the raw content as SolicitudJson and returns the domain Solicitud from
			// ToObject, so callers receive the domain object rather than its JSON form.
			return new ConversorJson(jsonConverter).FromJson<SolicitudJson>(request.Content).ToObject();
		}
	}
}
