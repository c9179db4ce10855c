using System;
using Renrotix.Nucleo.Modelo;
using Renrotix.Nucleo.Utilidades;
using Renrotix.Persistencia.BaseDatos;
using SQLite;

namespace Renrotix.Persistencia.ModeloDAO
{
    /// <summary>
    /// Clase que registra objetos del tipo RegistroLog.cs en la tabla registro_log de 
    /// SQLite local del dispositivo
    /// </summary>
    [Table(NOMBRE_TABLA)]
    public class RegistroLogDAO : BaseModeloIdDAO
    {
        /// <summary>
        /// Nombre de la tabla
        /// </summary>
        public const string NOMBRE_TABLA = "registro_log";

        /// <summary>
        /// Constante con el nombre de la columna fecha de la tabla
        /// </summary>
        public const string COLUMNA_FECHA = "fecha";

        /// <summary>
        /// Constante con el nombre de la columna motivo de la tabla
        /// </summary>
        public const string COLUMNA_MOTIVO = "motivo";

        /// <summary>
        /// Constante con el nombre de la columna observaciones de la tabla
        /// </summary>
        public const string COLUMNA_OBSERVACIONES = "observaciones";

        /// <summary>
        /// Constante con el nombre de la columna error de la tabla
        /// </summary>
        public const string COLUMNA_ERROR = "error";

        /// <summary>
        /// Constante con el nombre de la columna versionApp de la tabla
        /// </summary>
        public const string COLUMNA_VERSION_APP = "version_app";

        /// <summary>
        /// Constante con el nombre de la columna plataforma de la tabla
        /// </summary>
        public const string COLUMNA_PLATAFORMA = "plataforma";

        /// <summary>
        /// Constante con el nombre de la columna so de la tabla
        /// </summary>
        public const string COLUMNA_SO = "so";

        /// <summary>
        /// Fecha del registro log
        /// </summary>
        [Column(COLUMNA_FECHA)]
        public DateTime? Fecha { get; set; }

        /// <summary>
        /// Motivo del registro log
        /// </summary>
        [Column(COLUMNA_MOTIVO)]
        public string Motivo { get; set; }

        /// <summary>
        /// Observaciones del registro log
        /// </summary>
        [Column(COLUMNA_OBSERVACIONES)]
        public string Observaciones { get; set; }

        /// <summary>
        /// Mensaje del error
        /// </summary>
        [Column(COLUMNA_ERROR)]
        public string Error { get; set; }

        /// <summary>
        /// Version de la applicación
        /// </summary>
        [Column(COLUMNA_VERSION_APP)]
        public string VersionApp { get; set; }

        /// <summary>
        /// Plataforma del dispositivo en el que se ha lanzado el registro log
        /// </summary>
        [Column(COLUMNA_PLATAFORMA)]
        public string Plataforma { get; set; }

        /// <summary>
        /// SO del dispositivo en el que se ha lanzado el registro log
        /// </summary>
        [Column(COLUMNA_SO)]
        public string SO { get; set; }


        /// <summary>
        /// Constructor vacío del DAO
        /// </summary>
        public RegistroLogDAO()
            : base()
        {

        }

        /// <summary>
        /// Parsea un RegistroLog al modelo de la base de Datos
        /// </summary>
        /// <param name="registroLog">RegistroLog</param>
        /// <returns>RegistroLogDAO</returns>
        public static RegistroLogDAO Parse(RegistroLog registroLog)
        {
            #region Parámetros

            //Id de la app
            var idApp = registroLog?.IdApp;

            //Fecha de recepción del mensaje
            var fecha = UtilidadesPersistencia.NormalizarFecha(registroLog.Fecha);

            //Motivo del mensaje
            var motivo = registroLog.Motivo;

            //Observaciones del mensaje
            var observaciones = registroLog.Observaciones;

            //Error del mensaje
            var error = registroLog.Error;

            //Version de la applicación
            var versionApp = registroLog.VersionApp;

            //Plataforma del dispositivo
            var plataforma = registroLog.Plataforma;

            //SO del dispositivo
            var so = registroLog.SO;

            #endregion

            //DAO del registro log
            RegistroLogDAO registroLogDAO = new RegistroLogDAO()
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

            // The local key is copied only when the log entry already carries one, and no lookup
            // by another id is made. A new entry therefore keeps a null IdApp, and SQLite-net
            // assigns the key through the autoincrement column. The date goes through
            // NormalizarFecha before being stored, matching ObtenerFechaLocal in ToObject. Apart
            // from the IdApp read, the fields are read from registroLog directly, so a null
            // argument throws at the date line.
            return registroLogDAO;
        }

        /// <summary>
        /// Parsea el DAO a un RegistroLog
        /// </summary>
        /// <returns>RegistroLog</returns>
        public RegistroLog ToObject()
        {
            #region Parámetros

            //Id de la app
            var idApp = IdApp;

            //Fecha del mensaje
            var fecha = UtilidadesPersistencia.ObtenerFechaLocal(Fecha);

            //Motivo del mensaje
            var motivo = Motivo;

            //Observaciones del mensaje
            var observaciones = Observaciones;

            //Error del mensaje
            var error = Error;

            //Version de la applicación
            var versionApp = VersionApp;

            //Plataforma del dispositivo
            var plataforma = Plataforma;

            //SO del dispositivo
            var so = SO;

            #endregion

            //Creación del registro log
            RegistroLog registroLog = new RegistroLog()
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

            // Reverses Parse. The stored date goes back through ObtenerFechaLocal, and every other
            // column is copied unchanged, including the local key.
            return registroLog;
        }
    }
}
