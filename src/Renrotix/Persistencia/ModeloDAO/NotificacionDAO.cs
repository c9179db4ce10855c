using System;
using Renrotix.Nucleo.Modelo;
using Renrotix.Nucleo.Utilidades;
using Renrotix.Persistencia.BaseDatos;
using SQLite;

namespace Renrotix.Persistencia.ModeloDAO
{
    /// <summary>
    /// Clase que registra objetos del tipo Notificacion.cs en la tabla notificacion de 
    /// SQLite local del dispositivo
    /// </summary>
    [Table(NOMBRE_TABLA)]
    public class NotificacionDAO : BaseModeloIdDAO
    {
        /// <summary>
        /// Nombre de la tabla
        /// </summary>
        public const string NOMBRE_TABLA = "notificacion";

        /// <summary>
        /// Constante con el nombre de la columna id de la tabla
        /// </summary>
        public const string COLUMNA_ID = "id";

        /// <summary>
        /// Constante con el nombre de la columna titulo de la tabla
        /// </summary>
        public const string COLUMNA_TITULO = "titulo";

        /// <summary>
        /// Constante con el nombre de la columna fecha de la tabla
        /// </summary>
        public const string COLUMNA_FECHA = "fecha";

        /// <summary>
        /// Constante con el nombre de la columna fecha recibida de la tabla
        /// </summary>
        public const string COLUMNA_FECHA_RECIBIDA = "fecha_recibida";

        /// <summary>
        /// Constante con el nombre de la columna mensaje de la tabla
        /// </summary>
        public const string COLUMNA_MENSAJE = "mensaje";

        /// <summary>
        /// Constante con el nombre de la columna icono de la tabla
        /// </summary>
        public const string COLUMNA_ICONO = "icono";

        /// <summary>
        /// Constante con el nombre de la columna pendiente de leer de la tabla
        /// </summary>
        public const string COLUMNA_PENDIENTE_LEER = "pendiente_leer";

        /// <summary>
        /// Constante con el nombre del indice id de la tabla
        /// </summary>
        public const string INDICE_ID = "indice_notificacion_id";

        /// <summary>
        /// Constante con el nombre del indice titulo y mensaje
        /// </summary>
        public const string INDICE_TITULO_MENSAJE = "indice_notificacion_titulo_mensaje";

        /// <summary>
        /// Id de la notificación
        /// </summary>
        [Column(COLUMNA_ID), Indexed(INDICE_ID, 1, Unique = true)]
        public long? Id { get; set; }

        /// <summary>
        /// Titulo de la notificación
        /// </summary>
        [Column(COLUMNA_TITULO)]
        public string Titulo { get; set; }

        /// <summary>
        /// Fecha de la notificación
        /// </summary>
        [Column(COLUMNA_FECHA)]
        public DateTime? Fecha { get; set; }

        /// <summary>
        /// Fecha de recepción de la notificación
        /// </summary>
        [Column(COLUMNA_FECHA_RECIBIDA)]
        public DateTime? FechaRecibida { get; set; }

        /// <summary>
        /// Mensaje de la notificación
        /// </summary>
        [Column(COLUMNA_MENSAJE)]
        public string Mensaje { get; set; }

        /// <summary>
        /// Icono de la notificación
        /// </summary>
        [Column(COLUMNA_ICONO)]
        public string Icono { get; set; }

        /// <summary>
        /// Indica si la notificación está o no leida
        /// SQLite no tiene tipo boolean (si nulo en vez de falso) ->
        /// https://github.com/praeclarum/sqlite-net/issues/149#issuecomment-34832426
        /// </summary>
        [Column(COLUMNA_PENDIENTE_LEER)]
        public int PendienteLeer { get; set; }


        /// <summary>
        /// Constructor vacío del DAO
        /// </summary>
        public NotificacionDAO()
        {

        }

        /// <summary>
        /// Transforma la notificación a DAO
        /// </summary>
        /// <param name="notificacion">Notificación</param>
        /// <returns>NotificacionDAO</returns>
        public static NotificacionDAO Parse(Notificacion notificacion)
        {
            //Base de datos
            BaseDatosNotificacion BDNotificacion = new BaseDatosNotificacion();

            //Id app del objeto
            long? idApp = notificacion.IdApp ?? BDNotificacion.ObtenerIdApp(notificacion.Id);

            //id de la notificación
            var id = notificacion?.Id;

            //Titulo de la notificación
            var titulo = notificacion?.Titulo;

            //Fecha de recepción de la notificación
            var fechaRecibida = UtilidadesPersistencia.NormalizarFecha(notificacion?.FechaRecibida);

            //Fecha
            var fecha = UtilidadesPersistencia.NormalizarFecha(notificacion?.Fecha);

            //Mensaje
            var mensaje = notificacion?.Mensaje;

            //Icono
            var icono = notificacion?.Icono;

            //Leída
            var leida = !(notificacion?.PendienteLeer == false) ? 1 : 0;

            //DAO de la notificación
            NotificacionDAO notificacionDAO = new NotificacionDAO()
            {
                IdApp = idApp,
                Id = id,
                Titulo = titulo,
                Fecha = fecha,
                FechaRecibida = fechaRecibida,
                Mensaje = mensaje,
                Icono = icono,
                PendienteLeer = leida
            };

            // The stored local key is reused when the notification already has one; otherwise it
            // is looked up by the API id, so the notification updates its row instead of adding a
            // copy. Both dates go through NormalizarFecha before being stored, and ToObject
            // reverses this with ObtenerFechaLocal, so the two steps must always change together.
            // The read flag is stored as an integer. A null notification, or a PendienteLeer that
            // is not false, gives 1; only an explicit false gives 0. For example, false maps to 0
            // and true maps to 1.
            return notificacionDAO;
        }

        /// <summary>
        /// Retorna la notificación a partir del DAO
        /// </summary>
        /// <returns>Notificacion</returns>
        internal Notificacion ToObject()
        {
            //Id de app del objeto 
            var idApp = IdApp;

            //Id de la notificación
            var id = Id;

            //Titulo de la notificación
            var titulo = Titulo;

            //Fecha de recepción de la notificación
            var fechaRecibida = UtilidadesPersistencia.ObtenerFechaLocal(FechaRecibida);

            //Fecha de la notificación
            var fecha = UtilidadesPersistencia.ObtenerFechaLocal(Fecha);

            //Mensaje de la notificación
            var mensaje = Mensaje;

            //Icono de la notificación
            var icono = Icono;

            //Leída
            var leida = PendienteLeer == 1;

            //notificación
            var notificacion = new Notificacion()
            {
                IdApp = idApp,
                Id = id,
                Titulo = titulo,
                FechaRecibida = fechaRecibida,
                Fecha = fecha,
                Mensaje = mensaje,
                Icono = icono,
                PendienteLeer = leida
            };

            // Reverses Parse. Only the stored value 1 becomes true, so any other integer in the
            // column reads as false. Both dates are turned back through ObtenerFechaLocal,
            // matching the NormalizarFecha call used when the record was written.
            return notificacion;
        }
    }
}
