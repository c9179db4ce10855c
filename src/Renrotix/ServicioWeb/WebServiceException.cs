/*
 * Exception for a failed web call that keeps the raw response body plus the HTTP and transport
 * status. The code, TFA options and message are parsed out of that body as JSON on every access
 * rather than stored.
 */
using System.Net;
using Renrotix.Nucleo.Elementos;
using Renrotix.Nucleo.Utilidades;
using RestSharp;
using ResponseStatus = RestSharp.ResponseStatus;

namespace Renrotix.ServicioWeb;

public class WebServiceException : ElneTia
{
    public string Content { get; set; }
    public HttpStatusCode? HttpStatusCode { get; set; }
    /// <summary>
    /// Defaults to Completed, so only the constructors taking a ResponseStatus record a
    /// transport-level failure; HttpStatusCode stays null only with the message-only constructor.
    /// </summary>
    public ResponseStatus? ResponseStatus { get; set; } = RestSharp.ResponseStatus.Completed;

    public string? Codigo => new ConversorJson().FromJsonObject<string>("codigo", Content);
    public List<string>? OpcionesTFA =>  new ConversorJson().FromJsonObject<List<string>>("opciones", Content);
    public override string Message { get {
        // Prefers the body's "mensaje" field and falls back to the whole body text, using the
        // constructor message only when that result is blank; e.g. a body of {"mensaje":"Sin
        // permiso"} gives "Sin permiso".
        var message = new ConversorJson().FromJsonObject<string>("mensaje", Content) ?? Content;
        if (string.IsNullOrWhiteSpace(message))
        {
            return base.Message;
        }
        return message;
    } }
    public WebServiceException(string? message) : base(message)
    {
    }

    public WebServiceException(string? message, string? content, HttpStatusCode httpStatusCode) : base(message)
    {
        Content = content;
        HttpStatusCode = httpStatusCode;
    }
    
    public WebServiceException(string? message, string? content, ResponseStatus responseStatus, HttpStatusCode httpStatusCode) : base(message)
    {
        Content = content;
        HttpStatusCode = httpStatusCode;
        ResponseStatus = responseStatus;
    }

    public WebServiceException(string? message, string? content, HttpStatusCode httpStatusCode,
        Exception innerException) : base(message, innerException)
    {
        Content = content;
        HttpStatusCode = httpStatusCode;
    }
    
    public WebServiceException(string? message, string? content, ResponseStatus responseStatus, HttpStatusCode httpStatusCode,
        Exception innerException) : base(message, innerException)
    {
        Content = content;
        HttpStatusCode = httpStatusCode;
        ResponseStatus = responseStatus;
    }
}
