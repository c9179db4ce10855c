using System.Collections.Generic;

namespace RenleZa.Nucleo.Modelo
{
    /// <summary>
    /// Usuario
    /// </summary>
    public class Usuario
    {
        #region PROPIEDADES

        /// <summary>
        /// Id del usuario en la base de datos
        /// </summary>
        public long? IdUsuario { get; set; }

        /// <summary>
        /// Nombre del usuario en RENROTIX
        /// </summary>
        public string NombreUsuario { get; set; }

        /// <summary>
        /// Nombre
        /// </summary>
        public string Nombre { get; set; }

        /// <summary>
        /// Apellido1
        /// </summary>
        public string Apellido1 { get; set; }

        /// <summary>
        /// Apellido2
        /// </summary>
        public string Apellido2 { get; set; }

        /// <summary>
        /// Lista de acciones solo para el propio usuario que se la pasa el servidor al logearse
        /// </summary>
        public List<string> Acciones { get; set; } = null;

        /// <summary>
        /// Lista de reglas solo para el propio usuario que se la pasa el servidor al logearse
        /// </summary>
        public List<string> Reglas { get; set; } = null;

        /// <summary>
        /// Realizar o no el envío de los log al logearse por primera vez
        /// </summary>
        public bool? EnviarLog { get; set; } = null;

        #endregion

    }
}
