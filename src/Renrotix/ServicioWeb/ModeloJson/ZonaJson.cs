/*
 * Receives a zone from JSON, including an idEspacio reference, and copies each of its five
 * properties one-to-one into the Zona model.
 */
using Renrotix.Nucleo.Modelo;
using Newtonsoft.Json;

namespace Renrotix.ServicioWeb.ModeloJson
{
    public class ZonaJson
    {
        [JsonProperty(PropertyName = "idZona")]
        public long? Id { set; get; }

        [JsonProperty(PropertyName = "nombreZona")]
        public string? Nombre { set; get; }

        [JsonProperty(PropertyName = "nombreIdentificadorZona")]
        public string? NombreIdentificador { set; get; }

        [JsonProperty(PropertyName = "referenciaZona")]
        public string? Referencia { set; get; }

        [JsonProperty(PropertyName = "idEspacio")]
        public long? IdEspacio { set; get; }

        public ZonaJson() { }
        /// <summary>
        /// No database access happens here, unlike the conversions that resolve IdApp; any key
        /// missing from the JSON arrives as null in the Zona.
        /// </summary>
        public Zona ToObject() {
            return new Zona() {
                Id = Id,
                Nombre = Nombre,
                NombreIdentificador = NombreIdentificador,
                Referencia = Referencia,
                IdEspacio = IdEspacio,
            };
        }
    }
}
