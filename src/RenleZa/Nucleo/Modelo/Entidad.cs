using System;

namespace RenleZa.Nucleo.Modelo
{
    /// <summary>
    /// Modelo que representa una fila en una tabla de RENROTIX.
    /// </summary>
    public class Entidad
    {
        /// <summary>
        /// Table names kept as exact upper-case strings. Changing the spelling or case changes
        /// which table they name.
        /// </summary>
        public const string NOMBRE_TABLA_TIPO_PRIORIDAD_ANS = "TIPOPRIORIDADANS";
        public const string NOMBRE_TABLA_SOLICITUD_TIPO = "SOLICITUDTIPO";
        public const string NOMBRE_TABLA_OT_TAREA_REALIZACION = "OTTAREAREALIZACION";
        public const string NOMBRE_TABLA_TIPO_DOCUMENTO = "TIPODOCUMENTO";
        public const string NOMBRE_TABLA_TIPO_HORA = "TIPOHORA";
        public const string NOMBRE_TABLA_ESTADO_FINALIZACION_OT = "ESTADOFINALIZACIONOT";
        public const string NOMBRE_TABLA_OPERARIO = "OPERARIO";

        #region PROPIEDADES

        /// <summary>
        /// Id de la entidad en el servidor
        /// </summary>
        public long? Id { get; set; }

        /// <summary>
        /// Nombre de la entidad
        /// </summary>
        public string Nombre { get; set; }

        /// <summary>
        /// Timestamp de la entidad. Este timestamp es el del último movimiento de esa entidad en RENROTIX
        /// </summary>
        public DateTime Timestamp { get; set; }

        /// <summary>
        /// Indica si la entidad esta o no pendiente de subir al servidor
        /// </summary>
        public bool PendienteSinc { get; set; } = false;

        /// <summary>
        /// Id en la app offline. 
        /// En la BD de la app el campo Id es la PK.
        /// Si este campo no es nulo significa que esta guardada en la base de datos de la app.
        /// Al subir al servidor este campo siempre es nulo.
        /// </summary>
        public long? IdApp { get; set; } = null;

        /// <summary>
        /// Propiedad que indica si la entidad se ha guardado o no en la base de datos de la app
        /// False si no está en la BBDD.
        /// </summary>
        public bool EnLocal
        {
            // Depends only on IdApp. Id is not checked, so a row can be local with or without a
            // server id.
            get
            {
                return IdApp != null;
            }
        }



        #endregion

    }
}
