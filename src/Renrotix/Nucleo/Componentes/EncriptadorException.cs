/*
 * Exception raised when Encriptador fails to encrypt or decrypt, carrying a translated message and
 * the original error as its inner exception.
 */
using Renrotix.Nucleo.Elementos;
using System;

namespace Renrotix.Nucleo.Componentes
{
    public class EncriptadorException : ElneTia
    {
        public EncriptadorException() : base()
        {
        }

        public EncriptadorException(string message) : base(message)
        {
        }

        public EncriptadorException(string message, Exception inner) : base(message, inner)
        {
        }
    }
}
