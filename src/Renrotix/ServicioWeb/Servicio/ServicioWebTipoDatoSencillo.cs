/*
 * Downloads the simple data types from the server. It takes the same steps as the other catalogue
 * downloads: it joins UrlServidor with the endpoint constant, optionally replaces the timeout, and
 * sends a GET. It then parses the response text with the DateTime and TimeSpan converters from
 * ConversorJson and converts every JSON entry through ToObject.
 */
using static RenleZa.Nucleo.Ajustes;
using RenleZa.ServicioWeb.ModeloJson;
using RenleZa.Nucleo.Modelo;
using Newtonsoft.Json;
using RenleZa.Nucleo.Utilidades;

namespace RenleZa.ServicioWeb.Servicio
{
	public class ServicioWebTipoDatoSencillo: ServicioWebBase
	{
		public async Task<List<TipoDatoSencillo>> DescargarTiposDatoSencillos(int? requestTimeOut)
	    {
	        String path = UrlServidor + '/' + ConstantesServicioWeb.PATH_TIPOS_DATO_SENCILLOS;

	        List<KeyValuePair<string, string>> parametros = new List<KeyValuePair<string, string>>();
	        
	        JsonConverter[] jsonConverters = new JsonConverter[] { ConversorJson.DateTimeJsonConverter, ConversorJson.TimeSpanToDateJsonConverter }; 
			new ConversorJson(jsonConverters);
			
			// The timeout argument counts seconds, so 15 gives TimeSpan.FromSeconds(15); null
			// keeps whatever RequestTimeout already holds.
			if (requestTimeOut.HasValue)
				RequestTimeout = TimeSpan.FromSeconds(requestTimeOut.Value);
				
			var result = await EjecutarLlamadaAsync(path, RestSharp.Method.Get);
			
			// The converters go straight to JsonConvert here, since this call returns the raw
			// response and not a typed result.
			var tiposDatoSencilloJson = JsonConvert.DeserializeObject<List<TipoDatoSencilloJson>>(result.Content, jsonConverters);
			
			List<TipoDatoSencillo> tiposDatoSencillo = tiposDatoSencilloJson.Select<TipoDatoSencilloJson, TipoDatoSencillo>(tipoDatoSencillo => tipoDatoSencillo.ToObject()).ToList<TipoDatoSencillo>();
			
	        return tiposDatoSencillo;
	    }
	}
}
