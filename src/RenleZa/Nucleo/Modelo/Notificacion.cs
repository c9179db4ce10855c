using System;

namespace RenleZa.Nucleo.Modelo
{
    /// <summary>
    /// Modelo que representa una notificacion en RENROTIX.
    /// </summary>
    public class Notificacion
    {

        /// <summary>
        /// Id de la notificación en el servidor
        /// </summary>
        public long? Id { get; set; } = null;

        /// <summary>
        /// Título de la notificación
        /// </summary>
        public string Titulo { get; set; }

        /// <summary>
        /// Fecha en la que se ha recibido la notificación
        /// </summary>
        public DateTime? FechaRecibida { get; set; }

        /// <summary>
        /// Fecha a la que llega la notificación
        /// </summary>
        public DateTime? Fecha { get; set; }

        /// <summary>
        /// Mensajeria de la notificación
        /// </summary>
        public string Mensaje { get; set; }

        /// <summary>
        /// Icono
        /// </summary>
        public string Icono { get; set; }

        /// <summary>
        /// Datos de la notificación guardados en json
        /// </summary>
        public string Data { get; set; }


        /// <summary>
        /// Indica si la notificacion esta o no pendiente de leer por el usuario
        /// </summary>
        public bool PendienteLeer { get; set; } = false;

        /// <summary>
        /// Id en la app offline. 
        /// En la BD de la app el campo Id es la PK.
        /// Si este campo no es nulo significa que esta guardada en la base de datos de la app.
        /// Al subir al servidor, este campo siempre es nulo.
        /// </summary>
        public long? IdApp { get; set; } = null;

        /// <summary>
        /// Propiedad que indica si se trata de un objeto que está en la base de datos de la app (por tanto es local) o si no esta.
        /// False si no está en la bbdd.
        /// </summary>
        public bool EnLocal
        {
            // Depends only on IdApp, so a notification can be local while Id is still null.
            // PendienteLeer is independent of both, so a stored notification may be either read or
            // unread.
            get
            {
                // The server Id plays no part in deciding whether the notification is local.
                return IdApp != null;
            }
        }

    }
}
