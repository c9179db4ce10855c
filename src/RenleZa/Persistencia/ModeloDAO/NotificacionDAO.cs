/*
 * Converts notifications between the Notificacion model and the notificacion table. Parse
 * normalises both dates with UtilidadesPersistencia.NormalizarFecha and turns the read flag into
 * an integer. ToObject reverses this with ObtenerFechaLocal and an integer comparison, so a change
 * to one conversion needs the matching change in the other.
 */
using RenleZa.Persistencia.BaseDatos;
using RenleZa.Nucleo.Modelo;
using RenleZa.Nucleo.Utilidades;
using SQLite;

namespace RenleZa.Persistencia.ModeloDAO
{
    [Table(NOMBRE_TABLA)]
    public class NotificacionDAO : BaseModeloIdDAO
    {
        public const String NOMBRE_TABLA = "notificacion";

        public const String COLUMNA_ID = "id";
        public const String COLUMNA_TITULO = "titulo";
        public const String COLUMNA_FECHA = "fecha";
        public const String COLUMNA_FECHA_RECIBIDA = "fecha_recibida";
        public const String COLUMNA_MENSAJE = "mensaje";
        public const String COLUMNA_ICONO = "icono";
        public const String COLUMNA_PENDIENTE_LEER = "pendiente_leer";
        public const String INDICE_ID = "indice_notificacion_id";
        public const String INDICE_TITULO_MENSAJE = "indice_notificacion_titulo_mensaje";

        [Column(COLUMNA_ID), Indexed(INDICE_ID, 1, Unique = true)]
        public long? Id { get; set; }

        [Column(COLUMNA_TITULO)]
        public String? Titulo { get; set; }

        [Column(COLUMNA_FECHA)]
        public DateTime? Fecha { get; set; }

        [Column(COLUMNA_FECHA_RECIBIDA)]
        public DateTime? FechaRecibida { get; set; }

        [Column(COLUMNA_MENSAJE)]
        public String? Mensaje { get; set; }

        [Column(COLUMNA_ICONO)]
        public String? Icono { get; set; }

        /// <summary>
        /// The read flag is stored as an integer rather than a bool column, with 1 for pending and
        /// 0 for read.
        /// </summary>
        [Column(COLUMNA_PENDIENTE_LEER)]
        public int PendienteLeer { get; set; }

        public NotificacionDAO() : base()
        {
        }

        public static NotificacionDAO Parse(Notificacion notificacion)
        {
            BaseDatosNotificacion baseDatosNotificacion = new();
            // The stored IdApp is looked up only when the model has none; for IdApp null and Id 9
            // it becomes ObtenerIdApp(9).
            long? idApp = notificacion.IdApp ?? baseDatosNotificacion.ObtenerIdApp(notificacion.Id);
            long? id = notificacion?.Id;
            String? titulo = notificacion?.Titulo;
            DateTime? fechaRecibida = UtilidadesPersistencia.NormalizarFecha(notificacion?.FechaRecibida);
            DateTime? fecha = UtilidadesPersistencia.NormalizarFecha(notificacion?.Fecha);
            String? mensaje = notificacion?.Mensaje;
            String? icono = notificacion?.Icono;
            // Only an explicit false maps to 0; true maps to 1, and so does a null result from the
            // null-conditional access.
            int pendienteLeer = notificacion?.PendienteLeer == false ? 0 : 1;

            return new NotificacionDAO()
            {
                IdApp = idApp,
                Id = id,
                Titulo = titulo,
                Fecha = fecha, 
                FechaRecibida = fechaRecibida,
                Mensaje = mensaje,
                Icono = icono,
                PendienteLeer = pendienteLeer
            };
        }

        /// <summary>
        /// Internal, so only this assembly can rebuild models from rows.
        /// </summary>
        internal Notificacion ToObject()
        {
            long? idApp = IdApp;
            long? idNotificacion = Id;
            String? titulo = Titulo;
            DateTime? fechaRecibida = UtilidadesPersistencia.ObtenerFechaLocal(FechaRecibida);
            DateTime? fecha = UtilidadesPersistencia.ObtenerFechaLocal(Fecha);
            String? mensaje = Mensaje;
            String? icono = Icono;
            // Only the value 1 becomes true; a stored 0, or any other integer such as 2, becomes
            // false.
            bool pendienteLeer = PendienteLeer == 1;

            return new Notificacion()
            {
                IdApp = idApp,
                Id = idNotificacion,
                Titulo = titulo,
                FechaRecibida = fechaRecibida,
                Fecha = fecha,
                Mensaje = mensaje,
                Icono = icono,
                PendienteLeer = pendienteLeer
            };
        }
    }
}
