/*
 * An exception for a failed web-service call, keeping the raw response body, HTTP status and
 * RestSharp transport status. Codigo, Opciones2FA and Message parse that body with ConversorJson
 * on every read, with nothing cached. They pull the "codigo", "opciones" and "mensaje" fields, so
 * the exception shows the server's own text when it has one.
 */
using System;
using System.Collections.Generic;
using System.Net;
using RestSharp;

using RenleZa.Nucleo.Elementos;
using RenleZa.Nucleo.Utilidades;

namespace RenleZa.ServicioWeb
{
    public class WebServiceException : ElneTia
    {
        /// <summary>
        /// Raw response body; every derived property below is parsed from it.
        /// </summary>
        public string Content { get; set; }
        /// <summary>
        /// Nullable because the message-only constructor sets no status; every other constructor
        /// fills it.
        /// </summary>
        public HttpStatusCode? HttpStatusCode { get; set; }
        /// <summary>
        /// Defaults to Completed, and only the constructors that take a responseStatus argument
        /// change it.
        /// </summary>
        public ResponseStatus? ResponseStatus { get; set; } = RestSharp.ResponseStatus.Completed;

        public string Codigo
        {
            get
            {
                var conversor = new ConversorJson();
                return conversor.FromJsonObject<string>("codigo", Content);

            }
        }

        /// <summary>
        /// Reads the "opciones" field of the body as a list of strings.
        /// </summary>
        public List<string> Opciones2FA
        {
            get
            {
                var conversor = new ConversorJson();
                return conversor.FromJsonObject<List<string>>("opciones", Content);

            }
        }


        /// <summary>
        /// Picks the body's "mensaje" field first. If that is null it uses the whole body text, and
        /// if the result is null or whitespace it falls back to the message given to the
        /// constructor. For example, a body with "mensaje":"Sin acceso" yields "Sin acceso".
        /// </summary>
        public override string Message
        {
            get
            {
                String mensaje = "";
                var conversor = new ConversorJson();
                mensaje = conversor.FromJsonObject<string>("mensaje", Content);
                if (mensaje == null)
                    mensaje = Content;

                if (string.IsNullOrWhiteSpace(mensaje))
                    return base.Message;

                return mensaje;
            }
        }

        public WebServiceException(string message) : base(message) { }
        public WebServiceException(string message, string content, HttpStatusCode httpStatusCode) : base(message) { Content = content; HttpStatusCode = httpStatusCode; }
        public WebServiceException(string message, string content, ResponseStatus responseStatus, HttpStatusCode httpStatusCode) : base(message) { Content = content; HttpStatusCode = httpStatusCode; ResponseStatus = responseStatus; }
        public WebServiceException(string message, string content, HttpStatusCode httpStatusCode, Exception innerException) : base(message, innerException) { Content = content; HttpStatusCode = httpStatusCode; }
        public WebServiceException(string message, string content, ResponseStatus responseStatus, HttpStatusCode httpStatusCode, Exception innerException) : base(message, innerException) { Content = content; HttpStatusCode = httpStatusCode; ResponseStatus = responseStatus; }
    }
}
