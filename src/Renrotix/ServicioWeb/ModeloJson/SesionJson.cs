/*
 * Login session as returned by the web service, with token, user identity, permitted actions,
 * rules, log flag and error information. ToObject copies every one of these values into a Sesion.
 */
using System;
using System.Collections.Generic;
using Renrotix.Nucleo.Modelo;
using Newtonsoft.Json;

namespace Renrotix.ServicioWeb.ModeloJson
{
    public class SesionJson
    {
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
        /// Obsolete alias that binds the key "idsEncriptadas" to Token. Both keys share one
        /// storage, so when a reply carries both, the value read last wins, and serializing emits
        /// both keys with the same value.
        /// </summary>
        [JsonProperty(PropertyName = "idsEncriptadas")]
        [Obsolete("Se cambia el objeto de retorno. Usar la propiedad 'Token'.",false)]
        public string IdsEncriptadas
        {
            get => Token;
            set => Token = value;
        }

        public Sesion ToObject()
        {
           // The error code and message are copied into the Sesion along with the identity data,
           // so callers read a failed login from the same object.
           return new Sesion(){IdSesion = IdSesion, Token = Token, IdUsuario = IdUsuario, NombreUsuario = NombreUsuario, Nombre = Nombre, Apellido1 = Apellido1, Apellido2 = Apellido2, Acciones = Acciones, Reglas = Reglas, EnviarLog = EnviarLog, CodigoRespuesta = CodigoRespuesta, MensajeRespuesta = MensajeRespuesta};
        }
    }
}
