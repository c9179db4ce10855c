/*
 * Maps user data received as JSON, with its lists of actions and rules, onto the core Usuario
 * model.
 */
using RenleZa.Nucleo.Modelo;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace RenleZa.ServicioWeb.ModeloJson
{
    public class UsuarioJson
    {
        #region Atributos

        [JsonProperty(PropertyName = "idUsuario")]
        public long? IdUsuario { get; set; }

        [JsonProperty(PropertyName = "nombreUsuario")]
        public string NombreUsuario { get; set; }

        [JsonProperty(PropertyName = "nombre")]
        public string Nombre { get; set; }

        [JsonProperty(PropertyName = "apellido1")]
        public string Apellido1 { get; set; }

        [JsonProperty(PropertyName = "apellido2")]
        public string Apellido2 { get; set; }

        [JsonProperty(PropertyName = "acciones")]
        public List<string> Acciones { get; set; }

        [JsonProperty(PropertyName = "reglas")]
        public List<string> Reglas { get; set; }

        /// <summary>
        /// This is null when the key is missing from the JSON; ToObject turns that null into false.
        /// </summary>
        [JsonProperty(PropertyName = "enviarLog")]
        public bool? EnviarLog { get; set; }

        #endregion

        #region Métodos Públicos


        /// <summary>
        /// Copies each field onto a new Usuario. The action and rule lists are assigned as they
        /// are, which means null when the JSON had none, while EnviarLog defaults to false.
        /// Example: a payload without "enviarLog" produces a Usuario whose EnviarLog is false.
        /// </summary>
        public Usuario ToObject()
        {
            
            return new Usuario
            {
                IdUsuario = IdUsuario,
                NombreUsuario = NombreUsuario,
                Nombre = Nombre,
                Apellido1 = Apellido1,
                Apellido2 = Apellido2,
                Acciones = Acciones,
                Reglas = Reglas,
                EnviarLog =  EnviarLog ?? false
            };

        }
        #endregion
    }
}
