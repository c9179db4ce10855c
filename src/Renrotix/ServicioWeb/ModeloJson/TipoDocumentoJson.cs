/*
 * Receives a document type from JSON and builds the TipoDocumento model from it, resolving IdApp
 * through the database.
 */
using Renrotix.Nucleo;
using Renrotix.Nucleo.Modelo;
using Renrotix.Persistencia.BaseDatos;
using Newtonsoft.Json;

namespace Renrotix.ServicioWeb.ModeloJson
{
    public class TipoDocumentoJson
    {
        [JsonProperty(PropertyName = "idTipoDocumento")]
        public long? Id { set; get; }

        [JsonProperty(PropertyName = "nombreTipoDocumento")]
        public string? Nombre { set; get; }

        [JsonProperty(PropertyName = "nombreRecursivoTipoDocumento")]
        public string? NombreRecursivo { set; get; }

        public TipoDocumentoJson() { }

        /// <summary>
        /// IdApp is looked up only when Id is present and Ajustes.BDActivada is true. For example,
        /// Id 7 with the setting off gives a result with Id 7 and IdApp null.
        /// </summary>
        public TipoDocumento ToObject() {
            var BDTipoDocumentos = new BaseDatosTipoDocumento();
            return new TipoDocumento() {
                IdApp = (Id != null && Ajustes.BDActivada) ? BDTipoDocumentos.ObtenerIdApp((long)Id) : null,
                Id = Id,
                Nombre = Nombre,
                NombreRecursivo = NombreRecursivo,
            };
        }
    }
}
