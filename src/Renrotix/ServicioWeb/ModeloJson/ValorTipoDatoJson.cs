/*
 * Maps a data type value onto the ValorTipoDato model with no lookups or conversions; Json.NET
 * fills the public fields directly when reading JSON.
 */
using RenleZa.Nucleo.Modelo;
using Newtonsoft.Json;

namespace RenleZa.ServicioWeb.ModeloJson
{
    public class ValorTipoDatoJson
    {

        [JsonProperty(PropertyName = "idValorTipoDato")]
        public long? Id;

        [JsonProperty(PropertyName = "nombreValorTipoDato")]
        public string? Nombre;

        [JsonProperty(PropertyName = "idTipoDato")]
        public long? IdTipoDato;


        public ValorTipoDatoJson() { }

        /// <summary>
        /// Null values pass through unchanged.
        /// </summary>
        public ValorTipoDato ToObject() {
            return new ValorTipoDato() {
                Id = Id,
                Nombre = Nombre,
                IdTipoDato = IdTipoDato,
            };
        }

    }
}
