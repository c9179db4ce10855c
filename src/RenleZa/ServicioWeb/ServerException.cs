/*
 * An exception for errors reported inside a server response body, holding the numeric code the
 * server sent. ServicioWebEspacio raises it when a reply carries a non-zero response code.
 */
using System;
using RenleZa.Nucleo.Elementos;

namespace RenleZa.ServicioWeb
{
    public class ServerException : ElneTia
    {
        /// <summary>
        /// Stays 0 when a constructor without errorCode is used.
        /// </summary>
        public int ErrorCode { get; set; }

        public ServerException(string message) : base(message) { }
        public ServerException(string message, int errorCode) : base(message) { ErrorCode = errorCode; }
        public ServerException(string message, Exception innerException) : base(message, innerException) { }
        public ServerException(string message, int errorCode, Exception innerException) : base(message, innerException) { ErrorCode = errorCode; }
    }
}
