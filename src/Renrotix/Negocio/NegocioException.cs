using Renrotix.Nucleo.Elementos;
using System;

namespace Renrotix.Negocio
{
    /// <summary>
    /// Error raised by the business layer, distinct from other ElneTia kinds so callers
    /// can catch it separately.
    /// </summary>
    public class NegocioException : ElneTia
    {
        public NegocioException() : base()
        {
        }

        public NegocioException(String message) : base(message)
        {
        }

        public NegocioException(String message, Exception inner) : base(message, inner)
        {
        }
    }
}
