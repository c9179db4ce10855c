/*
 * Converts a traza record between the OTTraza model and a row of ot_traza. The traza type and OT
 * state are stored as ids and resolved back through BaseDatosTrazaTipo and BaseDatosEstadoOT. The
 * user id and name are stored directly. Both dates pass through NormalizarFecha when written and
 * through ObtenerFechaLocal when read. The two helpers act as a pair, so a stored date only comes
 * back as written if they stay matched.
 */
using RenleZa.Nucleo.Modelo.ot2;
using RenleZa.Nucleo.Utilidades;
using RenleZa.Persistencia.BaseDatos.ot2;
using SQLite;

namespace RenleZa.Persistencia.ModeloDAO.ot2
{
    [Table(NOMBRE_TABLA)]
	public class OTTrazaDAO : BaseModeloIdDAO
	{
        public const string NOMBRE_TABLA = "ot_traza";
        public const string COLUMNA_ID = "id";
        public const string COLUMNA_ID_OT = "id_ot";
        public const string COLUMNA_ID_TRAZA_TIPO = "id_traza_tipo";
        public const string COLUMNA_ID_ESTADO_OT = "id_estado_ot";
        public const string COLUMNA_ID_USUARIO = "id_usuario";
		public const string COLUMNA_NOMBRE_USUARIO = "nombre_usuario";
        public const string COLUMNA_FECHA_MOVIMIENTO = "fecha_movimiento";
        public const string COLUMNA_FECHA_EFECTO = "fecha_efecto";
        public const string COLUMNA_SUBTIPO = "subtipo";
        public const string COLUMNA_OBSERVACIONES = "observaciones";
        public const string INDICE_ID = "indice_ot_traza_id";

        /// <summary>
        /// Unique index on the server id. Rows whose Id is NULL do not collide under SQLite's
        /// unique rule.
        /// </summary>
        [Column(COLUMNA_ID), Indexed(INDICE_ID, 1, Unique = true)]
        public long? Id { get; set; }

        [Column(COLUMNA_ID_OT)]
        public long? IdOT { get; set; }

        [Column(COLUMNA_ID_TRAZA_TIPO)]
        public long? IdTrazaTipo { get; set; }

        [Column(COLUMNA_ID_ESTADO_OT)]
        public long? IdEstadoOT { get; set; }

        [Column(COLUMNA_ID_USUARIO)]
        public long? IdUsuario { get; set; }

		[Column(COLUMNA_NOMBRE_USUARIO)]
        public string? NombreUsuario { get; set; }

        [Column(COLUMNA_FECHA_MOVIMIENTO)]
        public DateTime? FechaMovimiento { get; set; }

        [Column(COLUMNA_FECHA_EFECTO)]
        public DateTime? FechaEfecto { get; set; }

        [Column(COLUMNA_SUBTIPO)]
        public string? Subtipo { get; set; }
        [Column(COLUMNA_OBSERVACIONES)]
        public string? Observaciones { get; set; }

		public OTTrazaDAO()
		{
		}

        public static OTTrazaDAO Parse(OTTraza otTraza)
		{
            // The helper is built on each call but consulted only when the model lacks IdApp.
            BaseDatosOTTraza baseDatos = new();

            // IdApp falls back to ObtenerIdApp for the server Id only when otTraza.IdApp is null.
            // TrazaTipo and EstadoOT are reduced to their ids and become NULL when absent. Both
            // dates are normalized before storage.
            return new OTTrazaDAO
            {
                IdApp = otTraza.IdApp ?? baseDatos.ObtenerIdApp(otTraza.Id),
                Id = otTraza.Id,
                IdOT = otTraza.IdOT,
                IdTrazaTipo = otTraza.TrazaTipo?.Id,
                IdEstadoOT = otTraza.EstadoOT?.Id,
                IdUsuario = otTraza.IdUsuario,
                NombreUsuario = otTraza.NombreUsuario,
                FechaMovimiento = UtilidadesPersistencia.NormalizarFecha(otTraza.FechaMovimiento),
                FechaEfecto = UtilidadesPersistencia.NormalizarFecha(otTraza.FechaEfecto),
                Subtipo = otTraza.Subtipo,
                Observaciones = otTraza.Observaciones
            };
        }

        public OTTraza ToObject()
        {
            BaseDatosTrazaTipo baseDatosTrazaTipo = new();
            BaseDatosEstadoOT baseDatosEstadoOT = new();

            // TrazaTipo and EstadoOT are fetched with Obtener only when their id column is
            // non-null. The .Value and the (long) cast both unwrap that nullable id, which the
            // preceding null check guarantees is set.
            return new OTTraza
            {
                IdApp = IdApp,
                Id = Id,
                IdOT = IdOT,
                TrazaTipo = IdTrazaTipo != null ? baseDatosTrazaTipo.Obtener(IdTrazaTipo.Value) : null,
                EstadoOT = IdEstadoOT != null ? baseDatosEstadoOT.Obtener((long)IdEstadoOT) : null,
                IdUsuario = IdUsuario,
                NombreUsuario = NombreUsuario,
                FechaMovimiento = UtilidadesPersistencia.ObtenerFechaLocal(FechaMovimiento),
                FechaEfecto = UtilidadesPersistencia.ObtenerFechaLocal(FechaEfecto),
                Subtipo = Subtipo,
                Observaciones = Observaciones
            };
        }
    }
}
