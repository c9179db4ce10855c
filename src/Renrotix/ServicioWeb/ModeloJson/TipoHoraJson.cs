/*
 * Receives an hour type from JSON under the idTipoHora, nombreTipoHora and descripcionTipoHora
 * keys and builds the TipoHora model from it.
 */
using Renrotix.Nucleo;
using Renrotix.Nucleo.Modelo;
using Renrotix.Persistencia.BaseDatos;
using Newtonsoft.Json;

namespace Renrotix.ServicioWeb.ModeloJson
{
    public class TipoHoraJson
    {
        [JsonProperty(PropertyName = "idTipoHora")]
        public long? Id { set; get; }

        [JsonProperty(PropertyName = "nombreTipoHora")]
        public string? Nombre { set; get; }

        [JsonProperty(PropertyName = "descripcionTipoHora")]
        public string? Descripcion { set; get; }

        public TipoHoraJson() { }
        /// <summary>
        /// BaseDatosTipoHora is asked for IdApp only when Id is set and Ajustes.BDActivada is on;
        /// otherwise IdApp stays null while the other fields copy over unchanged.
        /// </summary>
        public TipoHora ToObject() {
            var BDTipoHora = new BaseDatosTipoHora();
            return new TipoHora() {
                IdApp = (Id != null && Ajustes.BDActivada) ? BDTipoHora.ObtenerIdApp((long)Id) : null,
                Id = Id,
                Nombre = Nombre,
                Descripcion = Descripcion,
            };
        }
    }
}
