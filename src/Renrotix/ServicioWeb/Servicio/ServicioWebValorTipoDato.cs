/*
 * Downloads data type values from the server. It builds the endpoint URL, applies an optional
 * timeout in seconds, and sends a GET. It then deserializes the raw body with the DateTime and
 * TimeSpan converters and converts each JSON item to a ValorTipoDato with ToObject.
 */
using static RenleZa.Nucleo.Ajustes;
using RenleZa.ServicioWeb.ModeloJson;
using RenleZa.Nucleo.Modelo;
using Newtonsoft.Json;
using RenleZa.Nucleo.Utilidades;

namespace RenleZa.ServicioWeb.Servicio
{
	public class ServicioWebValorTipoDato: ServicioWebBase
	{
		public async Task<List<ValorTipoDato>> DescargarValoresTipoDato(int? requestTimeOut)
	    {
	        String path = UrlServidor + '/' + ConstantesServicioWeb.PATH_VALORES_TIPO_DATO;

	        List<KeyValuePair<string, string>> parametros = new List<KeyValuePair<string, string>>();
	        
	        JsonConverter[] jsonConverters = new JsonConverter[] { ConversorJson.DateTimeJsonConverter, ConversorJson.TimeSpanToDateJsonConverter }; 
			new ConversorJson(jsonConverters);
			
			// Without a value RequestTimeout keeps its current setting; 60 becomes a one-minute
			// TimeSpan.
			if (requestTimeOut.HasValue)
				RequestTimeout = TimeSpan.FromSeconds(requestTimeOut.Value);
				
			var result = await EjecutarLlamadaAsync(path, RestSharp.Method.Get);
			
			var valorTipoDatoJson = JsonConvert.DeserializeObject<List<ValorTipoDatoJson>>(result.Content, jsonConverters);
			
			List<ValorTipoDato> valoresTipoDato = valorTipoDatoJson.Select<ValorTipoDatoJson, ValorTipoDato>(valorTipoDato => valorTipoDato.ToObject()).ToList<ValorTipoDato>();
			
	        return valoresTipoDato;
	    }
	}
}
