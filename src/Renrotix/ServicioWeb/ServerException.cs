/*
 * Exception for an error the server reports in its response, with an optional numeric code;
 * ServicioWebEspacio throws it when CodigoRespuesta is nonzero.
 */
using Renrotix.Nucleo.Elementos;

namespace Renrotix.ServicioWeb;

public class ServerException : ElneTia
{
    /// <summary>
    /// Stays 0 when a constructor without errorCode is used.
    /// </summary>
    public int ErrorCode { get; set; }

    public ServerException(string message) : base((string?) message)
    {
    }

    public ServerException(string message, int errorCode) : base(message)
    {
        ErrorCode = errorCode;
    }

    public ServerException(string message, Exception innerException) : base(message, innerException)
    {
    }

    public ServerException(string message, int errorCode, Exception innerException) : base(message, innerException)
    {
        ErrorCode = errorCode;
    }
}
