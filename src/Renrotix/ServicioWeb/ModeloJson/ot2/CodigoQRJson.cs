/*
 * Moves a QR code's data between JSON and the Objeto model in both directions: Parse builds the
 * JSON form from an Objeto and ToObject builds an Objeto back.
 */
using RenleZa.Nucleo.Modelo;
using Newtonsoft.Json;

namespace RenleZa.ServicioWeb.ModeloJson.ot2
{
    public class CodigoQRJson
    {
        /// <summary>
        /// Unlike the other JSON models, the keys here match the field names exactly,
        /// capitalisation included.
        /// </summary>
        [JsonProperty(PropertyName = "Id")]
        public long? Id;
        [JsonProperty(PropertyName = "Nombre")]
        public string? Nombre;
        [JsonProperty(PropertyName = "Entidad")]
        public string? Entidad;
        [JsonProperty(PropertyName = "Token")]
        public string? Token;

        public CodigoQRJson() { }

        internal static CodigoQRJson Parse(Objeto objeto) {
            return new CodigoQRJson {
                Id = objeto.Id,
                Nombre = objeto.Nombre
            };
        }

        public Objeto ToObject() {
            return new Objeto( ) {
                Id = Id,
                Nombre = Nombre
            };
        }
    }
}
