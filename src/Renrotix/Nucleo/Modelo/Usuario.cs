/*
 * Represents a user with names, granted action and rule codes and a log flag. It has the same user
 * fields as Sesion, but no token, session id or response fields.
 */
using System.Collections.Generic;

namespace Renrotix.Nucleo.Modelo
{
    public class Usuario
    {
        public long? IdUsuario { get; set; }
        public string NombreUsuario { get; set; }
        public string Nombre { get; set; }
        public string Apellido1 { get; set; }
        public string Apellido2 { get; set; }
        public List<string> Acciones { get; set; }
        public List<string> Reglas { get; set; }
        public bool? EnviarLog { get; set; }
    }
}
