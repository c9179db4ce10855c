/*
 * Represents a notification with a title, a message, an icon, two optional dates, an optional data
 * payload, a pending-read flag and an IdApp.
 */
using System;
namespace Renrotix.Nucleo.Modelo
{
    public class Notificacion
    {
        public long? Id { get; set; }
        public string Titulo { get; set; }
        /// <summary>
        /// FechaRecibida and Fecha are separate nullable values; nothing here sets one from the
        /// other.
        /// </summary>
        public DateTime? FechaRecibida {  get; set; }
        public DateTime? Fecha { get; set; }
        public string Mensaje { get; set; }
        public string Icono { get; set; }
        public string Data { get; set; } // Utilizado por aquellas notificaciones que son acciones (no informativas).
        public bool PendienteLeer { get; set; }

        public long? IdApp { get; set; }
        public bool EnLocal { get { return IdApp != null; } }
    }
}
