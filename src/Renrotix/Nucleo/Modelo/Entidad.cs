/*
 * Holds a generic catalogue row with an id, a name, a timestamp, a sync flag and an optional
 * IdApp. It also holds string constants naming catalogue tables, so this one shape can represent
 * rows of any of them.
 */
using System;


namespace Renrotix.Nucleo.Modelo
{
    public class Entidad
    {
        /// <summary>
        /// The table names are uppercase words with no separators, for example "TIPOPRIORIDADANS".
        /// A new constant must match the exact table name.
        /// </summary>
        public const string NOMBRE_TABLA_TIPO_PRIORIDAD_ANS= "TIPOPRIORIDADANS";
        public const string NOMBRE_TABLA_SOLICITUD_TIPO = "SOLICITUDTIPO";
        public const string NOMBRE_TABLA_OT_TAREA_REALIZACION = "OTTAREAREALIZACION";
        public const string NOMBRE_TABLA_TIPO_DOCUMENTO = "TIPODOCUMENTO";
        public const string NOMBRE_TABLA_TIPO_HORA = "TIPOHORA";
        public const string NOMBRE_TABLA_ESTADO_FINALIZACION_OT = "ESTADOFINALIZACIONOT";
        public const string NOMBRE_TABLA_OPERARIO = "OPERARIO";
		public const string NOMBRE_TABLA_OT_SUBESTADO = "OTSUBESTADO";

        public const string NOMBRE_TABLA_TIPO_DATO_SENCILLO = "TIPODATOSENCILLO";
        public const string NOMBRE_TABLA_TIPO_DATO = "TIPODATO";
        public const string NOMBRE_TABLA_VALOR_TIPO_DATO = "VALORTIPODATO";

        public long? Id { get; set; }
        public string Nombre { get; set; }

        /// <summary>
        /// Timestamp is not nullable, so an unset value reads as DateTime.MinValue rather than
        /// null.
        /// </summary>
        public DateTime Timestamp { get; set; }

        public bool PendienteSinc { get; set; }

        public long? IdApp { get; set; }
        public bool EnLocal { get { return IdApp != null; } }
    }
}
