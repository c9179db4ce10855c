/*
 * Maps an hour type received as JSON onto the core TipoHora model.
 */
using RenleZa.Nucleo.Modelo;
using RenleZa.Persistencia.BaseDatos;
using Newtonsoft.Json;

namespace RenleZa.ServicioWeb.ModeloJson
{
    public class TipoHoraJson
    {
        [JsonProperty(PropertyName = "idTipoHora")]
        public long? Id { get; set; }
        [JsonProperty(PropertyName = "nombreTipoHora")]
        public string Nombre { get; set; }
        [JsonProperty(PropertyName = "descripcionTipoHora")]
        public string Descripcion { get; set; }

        public TipoHoraJson()
        {
        }

        /// <summary>
        /// Resolves IdApp through BaseDatosTipoHora only when Id has a value and the database
        /// setting is on, and leaves it null otherwise. Name and description are copied unchanged.
        /// </summary>
        public TipoHora ToObject()
        {
            return new TipoHora
            {
                IdApp = Id != null && Nucleo.Ajustes.BDActivada
                    ? new BaseDatosTipoHora().ObtenerIdApp(Id.Value)
                    : null,
                Id = Id,
                Nombre = Nombre,
                Descripcion = Descripcion
            };
        }
    }
}
