/*
 * Downloads the full list of work-order end states by GET, with no query parameters, and maps each
 * JSON item to an EstadoFinalizacionOT model.
 */
using System.Collections.Generic;
using RenleZa.Nucleo;
using RenleZa.Nucleo.Modelo.ot2;
using RenleZa.ServicioWeb.ModeloJson.ot2;
using RestSharp;
using System.Linq;

namespace RenleZa.ServicioWeb.Servicio.ot2
{
	public class ServicioWebEstadoFinalizacionOT : ServicioWebBase
	{
		public async Task<List<EstadoFinalizacionOT>> ObtenerEstadoFinalizacionOTes(int? requestTimeOut)
		{
			string endpoint = Ajustes.UrlServidor + "/" + ConstantesServicioWeb.PATH_ESTADO_FINALIZACION_OT;

			// A value in seconds, such as 30, becomes a 30-second RequestTimeout. With null, the
			// current timeout is left unchanged.
			if(requestTimeOut.HasValue)
			{
				this.RequestTimeout = TimeSpan.FromSeconds(requestTimeOut.Value);
			}

			var materialesListaJson = await this.EjecutarLlamadaWebService<List<EstadoFinalizacionOTJson>>(endpoint, Method.Get);

			return materialesListaJson?.Select(activoListaJson =>
			{

				EstadoFinalizacionOT activo = activoListaJson.ToObject();

				return activo;

			}).ToList();

		}
	}
}
