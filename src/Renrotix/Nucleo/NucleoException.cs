using System;
using Renrotix.Nucleo.Elementos;

namespace Renrotix.Nucleo
{
    /// <summary>
    /// Exception for core-module failures. It only passes its arguments on to ElneTia.
    /// </summary>
    public class NucleoException : ElneTia
    {
        public NucleoException() :base() { }

        public NucleoException(string message) : base(message) { }

        public NucleoException(string message, Exception inner) : base(message, inner) { }
    }
}
