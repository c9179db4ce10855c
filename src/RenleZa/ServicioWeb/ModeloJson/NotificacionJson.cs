/*
 * Turns a notification received as JSON into the core Notificacion. Both dates are converted
 * through UtilidadesPersistencia.ObtenerFechaLocal, and the result is marked as pending to be
 * read.
 */
using RenleZa.Nucleo.Modelo;
using RenleZa.Nucleo.Utilidades;
using Newtonsoft.Json;
using System;

namespace RenleZa.ServicioWeb.ModeloJson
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
        /// This field is non-nullable, so a missing fechaNotificacion deserializes as
        /// DateTime.MinValue and is still passed through the conversion.
        /// </summary>
        [JsonProperty(PropertyName = "fechaNotificacion")]
        public DateTime Fecha;

        [JsonProperty(PropertyName = "fechaRecibidaNotificacion")]
        public DateTime? FechaRecibida;

        [JsonProperty(PropertyName = "data")]
        public string Data;

        [JsonProperty(PropertyName = "iconoNotificacion")]
        public string Icono;

        public Notificacion ToObject()
        {
            var id = this.Id;
            var titulo = this.Titulo;
            var mensaje = this.Mensaje;
            var fechaRecibida = default(DateTime?);
            // The received date is converted only when present; otherwise it stays null instead of
            // being passed to the converter.
            if (this.FechaRecibida != null)
                fechaRecibida = UtilidadesPersistencia.ObtenerFechaLocal(this.FechaRecibida);
            var fecha = UtilidadesPersistencia.ObtenerFechaLocal(this.Fecha);
            var data = this.Data;
            var icono = this.Icono;
            // Every converted notification starts as unread, whatever its received date holds.
            return new Notificacion
            {
                Id = id,
                Titulo = titulo,
                Mensaje = mensaje,
                Fecha = fecha,
                FechaRecibida = fechaRecibida,
                Data = data,
                Icono = icono,
                PendienteLeer = true,
            };
        }
    }
}
