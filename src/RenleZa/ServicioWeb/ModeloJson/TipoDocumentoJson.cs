/*
 * Maps a document type received as JSON onto the core TipoDocumento model, and resolves its local
 * IdApp when the database setting is on.
 */
using RenleZa.Nucleo.Modelo;
using RenleZa.Persistencia.BaseDatos;
using Newtonsoft.Json;

namespace RenleZa.ServicioWeb.ModeloJson
{
    public class TipoDocumentoJson
    {
        #region Atributos

        [JsonProperty(PropertyName = "idTipoDocumento")]
        public long? Id { get; set; }
        [JsonProperty(PropertyName = "nombreTipoDocumento")]
        public string Nombre { get; set; }
        [JsonProperty(PropertyName = "nombreRecursivoTipoDocumento")]
        public string NombreRecursivo { get; set; }

        #endregion

        #region Constructores

        public TipoDocumentoJson()
        {
        }

        #endregion

        #region Metodos Públicos

        /// <summary>
        /// IdApp comes from BaseDatosTipoDocumento.ObtenerIdApp only when Id has a value and
        /// Ajustes.BDActivada is true; otherwise it is null. Name and recursive name are copied as
        /// received.
        /// </summary>
        public TipoDocumento ToObject()
        {
            return new TipoDocumento
            {
                IdApp = Id != null && Nucleo.Ajustes.BDActivada
                    ? new BaseDatosTipoDocumento().ObtenerIdApp(Id.Value)
                    : null,
                Id = Id,
                Nombre = Nombre,
                NombreRecursivo = NombreRecursivo
            };
        }

        #endregion
    }
}
