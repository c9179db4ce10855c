/*
 * Carries an enumerated value read from JSON and turns it into the core ValorEnumerado through
 * ToObject. ToObject passes the four properties positionally and unchanged, nulls included.
 */
using Newtonsoft.Json;
using ValorEnumerado = RenleZa.Nucleo.Modelo.Atributos.Enumerado.ValorEnumerado;

namespace RenleZa.ServicioWeb.Modelo.Atributos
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

        public ValorEnumerado ToObject()
        {
            return new ValorEnumerado(Id, Nombre, Referencia, Orden);
        }
    }
}
