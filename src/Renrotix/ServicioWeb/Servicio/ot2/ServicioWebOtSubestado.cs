/*
 * Downloads the OT substates with a GET to PATH_OT_SUBESTADO and maps each OTSubestadoJson to the
 * model. It calls EjecutarLlamadaAsync rather than the typed helper and deserializes the raw
 * content itself, using Newtonsoft with the DateTime and TimeSpan converters.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RenleZa.Nucleo.Modelo.ot2;
using RenleZa.Nucleo.Utilidades;
using RenleZa.ServicioWeb.ModeloJson.ot2;
using Newtonsoft.Json;

namespace RenleZa.ServicioWeb.Servicio.ot2;

public class ServicioWebOtSubestado : ServicioWebBase
{
    public async Task<List<OTSubestado>> DescargarOtSubestados(int? requestTimeOut)
    {
        var url = Nucleo.Ajustes.UrlServidor + "/" + ConstantesServicioWeb.PATH_OT_SUBESTADO;
        List<KeyValuePair<string, string>> parametros = new List<KeyValuePair<string, string>>();
        var converter = new JsonConverter[]
            { ConversorJson.DateTimeJsonConverter, ConversorJson.TimeSpanToDateJsonConverter };
        var conversor = new ConversorJson(converter);
        // A given timeout in seconds is set on RequestTimeout before the call. Null keeps whatever
        // value the instance already has.
        if (requestTimeOut != null)
        {
            RequestTimeout = TimeSpan.FromSeconds((int)requestTimeOut);
        }

        var resultado =  await EjecutarLlamadaAsync(url, RestSharp.Method.Get, parametros);
        return JsonConvert.DeserializeObject<List<OTSubestadoJson>>(resultado.Content!, converter)
            .Select(otSubestadoJson => otSubestadoJson.ToObject()).ToList();
    }
}
