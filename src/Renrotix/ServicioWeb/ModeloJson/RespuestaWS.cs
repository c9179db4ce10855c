/*
 * Generic envelope for a web service reply: the payload under "objeto", plus an optional error
 * code and message.
 */
using Newtonsoft.Json;

namespace Renrotix.ServicioWeb.ModeloJson
{
    public class RespuestaWS<T> 
    {
        public RespuestaWS() {}

        [JsonProperty(PropertyName = "objeto")]
        public T Objeto { get; set; }

        [JsonProperty(PropertyName = "codigoError")]
        public int? CodigoRespuesta { get; set; }

        [JsonProperty(PropertyName = "mensajeError")]
        public string MensajeRespuesta { get; set; }
    }
}
