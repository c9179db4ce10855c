/*
 * Holds one enumerated value as read from JSON under the keys id, nombre, referencia and orden,
 * and turns it into the core ValorEnumerado by passing those four fields, nulls included, in that
 * order to its constructor.
 */
using Renrotix.Nucleo.Modelo.Atributos.Enumerado;
using Newtonsoft.Json;

namespace Renrotix.ServicioWeb.Modelo.Atributos
{
    public class ValorEnumeradoJson
    {

        [JsonProperty(PropertyName = "id")]
        public long? Id { get; set; }
        [JsonProperty(PropertyName = "nombre")]
        public string Nombre { get; set; }
        [JsonProperty(PropertyName = "referencia")]
        public string Referencia { get; set; }
        [JsonProperty(PropertyName = "orden")]
        public long? Orden { get; set; }

        public ValorEnumeradoJson()
        {
        }

        public ValorEnumerado ToObject()
        {
            return new ValorEnumerado(Id, Nombre, Referencia, Orden);
        }
    }
}
