/*
 * Maps a log entry between the RegistroLog model and the registro_log table. Unlike most row
 * classes here, it has no separate Id column or unique index, so a row is identified only by the
 * inherited IdApp. Parse copies IdApp as given, without asking the database. The date goes through
 * NormalizarFecha on the way in and ObtenerFechaLocal on the way out, as in NotificacionDAO.
 */
using RenleZa.Nucleo.Modelo;
using RenleZa.Nucleo.Utilidades;
using SQLite;

namespace RenleZa.Persistencia.ModeloDAO
{
    [Table(NOMBRE_TABLA)]
    public class RegistroLogDAO : BaseModeloIdDAO
    {
        public const String NOMBRE_TABLA = "registro_log";

        public const String COLUMNA_FECHA = "fecha";
        public const String COLUMNA_MOTIVO = "motivo";
        public const String COLUMNA_OBSERVACIONES = "observaciones";
        public const String COLUMNA_ERROR = "error";
        public const String COLUMNA_VERSION_APP = "version_app";
        public const String COLUMNA_PLATAFORMA = "plataforma";
        public const String COLUMNA_SO = "so";

        [Column(COLUMNA_FECHA)]
        public DateTime? Fecha { get; set; }

        [Column(COLUMNA_MOTIVO)]
        public String? Motivo { get; set; }

        [Column(COLUMNA_OBSERVACIONES)]
        public String? Observaciones { get; set; }

        [Column(COLUMNA_ERROR)]
        public String? Error { get; set; }

        [Column(COLUMNA_VERSION_APP)]
        public String? VersionApp { get; set; }

        [Column(COLUMNA_PLATAFORMA)]
        public String? Plataforma { get; set; }

        [Column(COLUMNA_SO)]
        public String? SO { get; set; }

        public RegistroLogDAO() : base()
        {
        }

        /// <summary>
        /// A model with IdApp null gives a row with IdApp null, since no database lookup fills it
        /// in.
        /// </summary>
        public static RegistroLogDAO Parse(RegistroLog registroLog)
        {
            long? idApp = registroLog?.IdApp;
            // The date is the only field that is transformed; each text field is copied unchanged.
            DateTime? fecha = UtilidadesPersistencia.NormalizarFecha(registroLog.Fecha);
            String? motivo = registroLog.Motivo;
            String? observaciones = registroLog.Observaciones;
            String? error = registroLog.Error;
            String? versionApp = registroLog.VersionApp;
            String? plataforma = registroLog.Plataforma;
            String? so = registroLog.SO;

            return new RegistroLogDAO
            {
                IdApp = idApp,
                Fecha = fecha,
                Motivo = motivo,
                Observaciones = observaciones,
                Error = error,
                VersionApp = versionApp,
                Plataforma = plataforma,
                SO = so
            };
        }

        /// <summary>
        /// Restores the date with ObtenerFechaLocal and copies IdApp and the six text fields
        /// unchanged.
        /// </summary>
        public RegistroLog ToObject()
        {
            long? idApp = IdApp;
            DateTime? fecha = UtilidadesPersistencia.ObtenerFechaLocal(Fecha);
            String? motivo = Motivo;
            String? observaciones = Observaciones;
            String? error = Error;
            String? versionApp = VersionApp;
            String? plataforma = Plataforma;
            String? so = SO;

            return new RegistroLog
            {
                IdApp = idApp,
                Fecha = fecha,
                Motivo = motivo,
                Observaciones = observaciones,
                Error = error,
                VersionApp = versionApp,
                Plataforma = plataforma,
                SO = so
            };
        }
    }
}
