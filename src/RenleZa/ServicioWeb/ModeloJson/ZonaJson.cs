/*
 * Maps a zone received as JSON onto the core Zona model, with its identifier name, its reference
 * and the id of its space.
 */
using RenleZa.Nucleo.Modelo;
using Newtonsoft.Json;

namespace RenleZa.ServicioWeb.ModeloJson
{
    public class ZonaJson
    {
        #region Atributos

        [JsonProperty(PropertyName = "idZona")]
        public long? Id { get; set; }

        [JsonProperty(PropertyName = "nombreZona")]
        public string Nombre { get; set; }

        [JsonProperty(PropertyName = "nombreIdentificadorZona")]
        public string NombreIdentificador { get; set; }

        [JsonProperty(PropertyName = "referenciaZona")]
        public string Referencia { get; set; }

        [JsonProperty(PropertyName = "idEspacio")]
        public long? IdEspacio { get; set; }

        #endregion

        #region Constructores

        public ZonaJson()
        {
        }

        #endregion

        #region Metodos Públicos

        /// <summary>
        /// Copies the data field by field. Unlike TipoDocumentoJson and TipoHoraJson, it looks up
        /// no local IdApp, so the result is the same whether Ajustes.BDActivada is on or off.
        /// </summary>
        public Zona ToObject()
        {
            return new Zona
            {
                Id = Id,
                Nombre = Nombre,
                NombreIdentificador = NombreIdentificador,
                Referencia = Referencia,
                IdEspacio = IdEspacio
            };
        }

        #endregion
    }
}
