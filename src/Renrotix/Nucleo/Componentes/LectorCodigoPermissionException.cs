/*
 * Marks a permission failure as a LectorCodigoException subtype, so callers can catch it apart
 * from other LectorCodigoException errors.
 */
using System;

namespace Renrotix.Nucleo.Componentes
{
    public class LectorCodigoPermissionException : LectorCodigoException
    {
        public LectorCodigoPermissionException()
        { }

        public LectorCodigoPermissionException(string message)
            : base(message)
        { } 
        
        /// <summary>
        /// Passes the causing exception on to the base constructor along with the message.
        /// </summary>
        public LectorCodigoPermissionException(string message, Exception inner)
            : base(message, inner)
        { } 
    }
}
