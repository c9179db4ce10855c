/*
 * Downloads the data type catalogue from the server. It builds the URL from UrlServidor and a path
 * constant and optionally overrides the request timeout. It then issues a GET, deserializes the
 * raw response body with two ConversorJson converters, and maps each JSON item to a model object
 * with ToObject.
 */
using static RenleZa.Nucleo.Ajustes;
using RenleZa.ServicioWeb.ModeloJson;
using RenleZa.Nucleo.Modelo;
using Newtonsoft.Json;
using RenleZa.Nucleo.Utilidades;

namespace RenleZa.ServicioWeb.Servicio
{
	public class ServicioWebTipoDato: ServicioWebBase
	{
		public async Task<List<TipoDato>> DescargarTiposDato(int? requestTimeOut)
	    {
	        String path = UrlServidor + '/' + ConstantesServicioWeb.PATH_TIPOS_DATO;

	        List<KeyValuePair<string, string>> parametros = new List<KeyValuePair<string, string>>();
	        
	        JsonConverter[] jsonConverters = new JsonConverter[] { ConversorJson.DateTimeJsonConverter, ConversorJson.TimeSpanToDateJsonConverter }; 
			new ConversorJson(jsonConverters);
			
			// A null argument leaves RequestTimeout unchanged; a value of 30 becomes a 30-second
			// TimeSpan.
			if (requestTimeOut.HasValue)
				RequestTimeout = TimeSpan.FromSeconds(requestTimeOut.Value);
				
			var result = await EjecutarLlamadaAsync(path, RestSharp.Method.Get);
			
			var tiposDatoJson = JsonConvert.DeserializeObject<List<TipoDatoJson>>(result.Content, jsonConverters);
			
			List<TipoDato> tiposDato = tiposDatoJson.Select<TipoDatoJson, TipoDato>(tipoDato => tipoDato.ToObject()).ToList<TipoDato>();
			
	        return tiposDato;
	    }
	}
}
