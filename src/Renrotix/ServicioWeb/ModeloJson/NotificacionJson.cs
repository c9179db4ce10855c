/*
 * Deserializes a notification from the web service. ToObject converts its dates to local time
 * through UtilidadesPersistencia and returns a Notificacion that is marked as pending to be read.
 */
using System;
using Renrotix.Nucleo.Modelo;
using Renrotix.Nucleo.Utilidades;
using Newtonsoft.Json;

namespace Renrotix.ServicioWeb.ModeloJson
{
    public class NotificacionJson
    {
        [JsonProperty(PropertyName = "idNotificacion")]
        public long? Id;

        [JsonProperty(PropertyName = "tituloNotificacion")]
        public string Titulo;

        [JsonProperty(PropertyName = "mensajeNotificacion")]
        public string Mensaje;

        /// <summary>
        /// Not nullable, so a reply without "fechaNotificacion" leaves DateTime.MinValue here, and
        /// that value is still sent through the local-time conversion.
        /// </summary>
        [JsonProperty(PropertyName = "fechaNotificacion")]
        public DateTime Fecha;

        [JsonProperty(PropertyName = "fechaRecibidaNotificacion")]
        public DateTime? FechaRecibida;

        [JsonProperty(PropertyName = "data")]
        public string Data;

        [JsonProperty(PropertyName = "iconoNotificacion")]
        public string Icono;

        public NotificacionJson() { }

        public Notificacion ToObject()
        {
            var id = Id;
            var titulo = Titulo;
            var mensaje = Mensaje;

            DateTime? fechaRecibida = null;

            // The received date is converted only when present; otherwise the model's
            // FechaRecibida stays null.
            if (FechaRecibida != null)
            {
                fechaRecibida = UtilidadesPersistencia.ObtenerFechaLocal(FechaRecibida);
            }

            var fecha = UtilidadesPersistencia.ObtenerFechaLocal(Fecha);

            var data = Data;
            var icono = Icono;

            return new Notificacion
            {
                Id = id,
                Titulo = titulo,
                Mensaje = mensaje,
                Fecha = fecha,
                FechaRecibida = fechaRecibida,
                Data = data,
                Icono = icono,
                PendienteLeer = true
            };
        }
    }
}
