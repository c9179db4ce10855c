using System;
using Renrotix.Nucleo.Elementos;

namespace Renrotix.Persistencia
{
    /// <summary>
    /// Excepción personalizada de la capa de Persistencia
    /// </summary>
    public class PersistenciaException : ElneTia
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="T:PersistenciaException"/> class.
        /// </summary>
        public PersistenciaException() : base()
        {

        }

        /// <summary>
        /// Initializes a new instance of the <see cref="T:PersistenciaException"/> class.
        /// </summary>
        /// <param name="message">Message.</param>
        public PersistenciaException(string message) : base(message)
        {

        }

        /// <summary>
        /// Initializes a new instance of the <see cref="T:PersistenciaException"/> class.
        /// </summary>
        /// <param name="message">Message.</param>
        /// <param name="inner">Inner.</param>
        public PersistenciaException(string message, Exception inner) : base(message, inner)
        {

        }
    }
}
