using System;

namespace RenleZa.Nucleo.Modelo
{
    /// <summary>
    /// Modelo que representa un registro de log en RENROTIX.
    /// </summary>
    public class RegistroLog
    {
        /// <summary>
        /// Id del registro en la app
        /// </summary>
        public long? IdApp { get; set; }

        /// <summary>
        /// Fecha en la que se produce el error
        /// </summary>
        public DateTime? Fecha { get; set; }

        /// <summary>
        /// Motivo del error
        /// </summary>
        public string Motivo { get; set; }

        /// <summary>
        /// Observaciones del error
        /// </summary>
        public string Observaciones { get; set; }

        /// <summary>
        /// Error
        /// </summary>
        public string Error { get; set; }

        /// <summary>
        /// Versión que se está ejecutando la app
        /// </summary>
        public string VersionApp { get; set; }

        /// <summary>
        /// Plataforma donde se está ejecutando la app
        /// </summary>
        public string Plataforma { get; set; }

        /// <summary>
        /// Sistema operativo del dispositivo donde se está ejecutando la app
        /// </summary>
        public string SO { get; set; }
    }
}
