/*
 * Holds the session data received as JSON, including the error code and message carried in the
 * same object, and maps it onto the core Sesion model through ToObject.
 */
using RenleZa.Nucleo.Modelo;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace RenleZa.ServicioWeb.ModeloJson
{
    public class SesionJson
    {
        #region Atributos

        [JsonProperty(PropertyName = "idSesion")]
        public long? IdSesion { get; set; }

        [JsonProperty(PropertyName = "token")]
        public string Token { get; set; }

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

        [JsonProperty(PropertyName = "enviarLog")]
        public bool? EnviarLog { get; set; }

        [JsonProperty(PropertyName = "codigoError")]
        public int? CodigoRespuesta { get; set; }

        [JsonProperty(PropertyName = "mensajeError")]
        public string MensajeRespuesta { get; set; }

        /// <summary>
        /// Obsolete alias for Token. Both the getter and the setter go through Token, so a value
        /// read under either "idsEncriptadas" or "token" ends up in Token. When both keys are
        /// present, the one Json.NET processes last wins.
        /// </summary>
        [System.Obsolete("Se cambia el objeto de retorno. Usar la propiedad 'Token'.")]
        [JsonProperty(PropertyName = "idsEncriptadas")]
        public string IdsEncriptadas
        {
            get { return Token; }
            set
            {
                Token = value;
            }
        }

        #endregion

        #region Metodos Públicos

        /// <summary>
        /// Copies every property, the error code and message included, onto a new Sesion without
        /// conversion. EnviarLog stays nullable here, unlike UsuarioJson.ToObject, which turns null
        /// into false.
        /// </summary>
        public Sesion ToObject()
        {
            return new Sesion
            {
                IdSesion = IdSesion,
                Token = Token,
                IdUsuario = IdUsuario,
                NombreUsuario = NombreUsuario,
                Nombre = Nombre,
                Apellido1 = Apellido1,
                Apellido2 = Apellido2,
                Acciones = Acciones,
                Reglas = Reglas,
                EnviarLog = EnviarLog,
                CodigoRespuesta = CodigoRespuesta,
                MensajeRespuesta = MensajeRespuesta
            };
        }

        #endregion
    }
}
