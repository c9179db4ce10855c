/*
 * Holds a user as read from JSON, with its action and rule lists and a log flag, and copies it
 * into the Usuario model through ToObject.
 */
using Renrotix.Nucleo.Modelo;
using Newtonsoft.Json;

namespace Renrotix.ServicioWeb.ModeloJson
{
    public class UsuarioJson
    {
        [JsonProperty(PropertyName = "idUsuario")]
        public long? IdUsuario { set; get; }

        [JsonProperty(PropertyName = "nombreUsuario")]
        public string? NombreUsuario { set; get; }

        [JsonProperty(PropertyName = "nombre")]
        public string? Nombre { set; get; }

        [JsonProperty(PropertyName = "apellido1")]
        public string? Apellido1 { set; get; }

        [JsonProperty(PropertyName = "apellido2")]
        public string? Apellido2 { set; get; }

        [JsonProperty(PropertyName = "acciones")]
        public List<string>? Acciones { set; get; }

        [JsonProperty(PropertyName = "reglas")]
        public List<string>? Reglas { set; get; }

        [JsonProperty(PropertyName = "enviarLog")]
        public bool? EnviarLog { set; get; }

        /// <summary>
        /// Apart from EnviarLog, every property is copied as received, nulls included.
        /// </summary>
        public Usuario ToObject() {
            Usuario usuario = new Usuario() {
                IdUsuario = IdUsuario,
                NombreUsuario = NombreUsuario,
                Nombre = Nombre,
                Apellido1 = Apellido1,
                Apellido2 = Apellido2,
                Acciones = Acciones,
                Reglas = Reglas,
            };
            // EnviarLog is nullable here but the model gets a plain bool, so an absent or null
            // enviarLog key becomes false and only an explicit true gives true.
            usuario.EnviarLog = this.EnviarLog != null ? (bool)this.EnviarLog : false;
            return usuario;
        }
    }
}
