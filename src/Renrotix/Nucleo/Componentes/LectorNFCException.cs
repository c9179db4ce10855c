/*
 * Four exception types share the base LectorNFCException, so a caller can catch one by its type or
 * all four through the base. Each has the usual three constructors and forwards the message and
 * inner exception to the base unchanged.
 */
using System;


namespace Renrotix.Nucleo.Componentes{
    public class LectorNFCPermissionException : LectorNFCException{
        /// <summary>
        /// With no arguments, the base's parameterless constructor runs implicitly.
        /// </summary>
        public LectorNFCPermissionException(){}
        public LectorNFCPermissionException(string message) : base(message){}
        /// <summary>
        /// Keeps the causing exception as the inner exception so its stack trace is preserved.
        /// </summary>
        public LectorNFCPermissionException(string message, Exception inner) : base(message, inner){}
    }

    public class LectorNFCNotEnabledException : LectorNFCException{
        public LectorNFCNotEnabledException(){}
        public LectorNFCNotEnabledException(string message) : base(message){}
        public LectorNFCNotEnabledException(string message, Exception inner) : base(message, inner){}
    }

    /// <summary>
    /// The type name is used as written, so catch clauses must match this spelling.
    /// </summary>
    public class LectorNFCNotAvaiableException : LectorNFCException{
        public LectorNFCNotAvaiableException(){}
        public LectorNFCNotAvaiableException(string message) : base(message){}
        public LectorNFCNotAvaiableException(string message, Exception inner) : base(message, inner){}
    }

    /// <summary>
    /// Like the three types above, it adds no state and differs only by type.
    /// </summary>
    public class LectorNFCNotSupportedException : LectorNFCException{
        public LectorNFCNotSupportedException(){}
        public LectorNFCNotSupportedException(string message) : base(message){}
        public LectorNFCNotSupportedException(string message, Exception inner) : base(message, inner){}
    }
}
