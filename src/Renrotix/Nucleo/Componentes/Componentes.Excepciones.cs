/*
 * Defines six exception types in two groups, under ControlMultimediaException and
 * GeolocalizadorException. None adds fields or behaviour: each constructor passes its arguments
 * straight to the matching base constructor, so the type alone tells cases apart. A catch on
 * either base type also catches every subclass in its group.
 */
using System;

namespace Renrotix.Nucleo.Componentes
{
    /// <summary>
    /// Offers the three usual exception constructors: parameterless, message only, and message with
    /// an inner exception.
    /// </summary>
    public class ControlMultimediaPermissionException : ControlMultimediaException
    {
        public ControlMultimediaPermissionException() : base()
        {
        }

        public ControlMultimediaPermissionException(string message) : base(message)
        {
        }

        /// <summary>
        /// Passing inner keeps the wrapped failure reachable through InnerException.
        /// </summary>
        public ControlMultimediaPermissionException(string message, Exception inner) : base(message, inner)
        {
        }
    }

    /// <summary>
    /// Has the same three forwarding constructors; throw and catch it under its name exactly as
    /// spelled.
    /// </summary>
    public class ControlMultimediaNotAvaiableException : ControlMultimediaException
    {
        public ControlMultimediaNotAvaiableException() : base()
        {
        }

        public ControlMultimediaNotAvaiableException(string message) : base(message)
        {
        }

        public ControlMultimediaNotAvaiableException(string message, Exception inner) : base(message, inner)
        {
        }
    }

    public class ControlMultimediaNotSupportedException : ControlMultimediaException
    {
        public ControlMultimediaNotSupportedException() : base()
        {
        }

        public ControlMultimediaNotSupportedException(string message) : base(message)
        {
        }

        public ControlMultimediaNotSupportedException(string message, Exception inner) : base(message, inner)
        {
        }
    }

    /// <summary>
    /// Starts the second group; catching GeolocalizadorException also catches this type and the two
    /// after it.
    /// </summary>
    public class GeolocalizadorPermissionException : GeolocalizadorException
    {
        public GeolocalizadorPermissionException() : base()
        {
        }

        public GeolocalizadorPermissionException(string message) : base(message)
        {
        }

        public GeolocalizadorPermissionException(string message, Exception inner) : base(message, inner)
        {
        }
    }

    public class GeolocalizadorNotEnabledException : GeolocalizadorException
    {
        public GeolocalizadorNotEnabledException() : base()
        {
        }

        public GeolocalizadorNotEnabledException(string message) : base(message)
        {
        }

        public GeolocalizadorNotEnabledException(string message, Exception inner) : base(message, inner)
        {
        }
    }

    /// <summary>
    /// Last of the group, with only the forwarding constructors.
    /// </summary>
    public class GeolocalizadorNotSupportedException : GeolocalizadorException
    {
        public GeolocalizadorNotSupportedException() : base()
        {
        }

        public GeolocalizadorNotSupportedException(string message) : base(message)
        {
        }

        public GeolocalizadorNotSupportedException(string message, Exception inner) : base(message, inner)
        {
        }
    }
}
