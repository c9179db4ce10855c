using RenleZa.Nucleo.Elementos;
using System;

namespace RenleZa.Nucleo
{
    /// <summary>
    /// Excepción creada por un error desconocido en <see cref="Nucleo"/>
    /// </summary>
    public class NucleoException : ElneTia
    {
        /// <summary>
        /// Passes a null message to the base exception.
        /// </summary>
        public NucleoException() : base(null) { }
        public NucleoException(string message) : base(message) { }
        /// <summary>
        /// Keeps inner as the cause of this exception.
        /// </summary>
        public NucleoException(string message, Exception inner) : base(message, inner) { }

    }

}
