/*
 * Represents a session with its token, the user's identity, the action and rule codes granted, a
 * log flag, and a response code and message.
 */
using System.Collections.Generic;

namespace Renrotix.Nucleo.Modelo
{
    public class Sesion
    {
        public long? IdSesion { get; set; }
        public string Token { get; set; }
        public long? IdUsuario { get; set; }
        public string NombreUsuario { get; set; }
        public string Nombre { get; set; }
        public string Apellido1 { get; set; }
        public string Apellido2 { get; set; }
        /// <summary>
        /// Acciones and Reglas stay null unless assigned, so lookups must handle a missing list.
        /// </summary>
        public List<string> Acciones { get; set; }
        public List<string> Reglas { get; set; }
        public bool? EnviarLog { get; set; }

        public int? CodigoRespuesta { get; set; }
        public string MensajeRespuesta { get; set; }
    }
}
