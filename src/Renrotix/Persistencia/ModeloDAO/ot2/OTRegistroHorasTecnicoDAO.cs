/*
 * Converts a technician time entry between the OTRegistroHorasTecnico model and a row of
 * ot_registro_horas. The entry holds the OT, a date, start and end times and a total. Parse
 * flattens the technician and the hour type into id and name columns and resolves the local IdApp.
 * ToObject rebuilds those nested objects from the stored columns. Both directions copy the sync
 * and delete flags unchanged.
 */
using RenleZa.Nucleo.Modelo.ot2;
using RenleZa.Persistencia.BaseDatos.ot2;
using SQLite;

namespace RenleZa.Persistencia.ModeloDAO.ot2
{
    [Table(NOMBRE_TABLA)]
    class OTRegistroHorasTecnicoDAO : BaseModeloIdDAO
    {
        public const string NOMBRE_TABLA = "ot_registro_horas";
        public const string COLUMNA_ID = "id";
        public const string COLUMNA_ID_OT = "id_ot";
        public const string COLUMNA_ID_OPERARIO = "id_operario";
        public const string COLUMNA_NOMBRE_OPERARIO = "nombre_operario";
        public const string COLUMNA_FECHA = "fecha";
        public const string COLUMNA_ID_TIPO_HORA = "id_tipo_hora";
        public const string COLUMNA_NOMBRE_TIPO_HORA = "nombre_tipo_hora";
        public const string COLUMNA_HORA_INICIO = "hora_inicio";
        public const string COLUMNA_HORA_FIN = "hora_fin";
        public const string COLUMNA_TOTAL_HORAS = "total_horas";
        public const string COLUMNA_PENDIENTE_SINC = "pendiente_sinc";
        public const string COLUMNA_ELIMINAR_DE_SERVIDOR = "eliminar_de_servidor";
        public const string INDICE_ID = "indice_ot_registro_horas_id";

        /// <summary>
        /// Unique index on the server id. SQLite lets several rows share a NULL Id, so only
        /// non-null ids must be distinct.
        /// </summary>
        [Column(COLUMNA_ID), Indexed(INDICE_ID, 1, Unique = true)]
		public long? Id { get; set; }

		[Column(COLUMNA_ID_OT)]
		public long? IdOt { get; set; }

		[Column(COLUMNA_ID_OPERARIO)]
		public long? IdTecnico { get; set; }

		[Column(COLUMNA_NOMBRE_OPERARIO)]
        public string? NombreTecnico { get; set; }

		[Column(COLUMNA_FECHA)]
		public DateTime? Fecha { get; set; }

		[Column(COLUMNA_ID_TIPO_HORA)]
		public long? IdTipoHora { get; set; }

		[Column(COLUMNA_NOMBRE_TIPO_HORA)]
        public string? NombreTipoHora { get; set; }

		[Column(COLUMNA_HORA_INICIO)]
		public TimeSpan? HoraInicio { get; set; }

		[Column(COLUMNA_HORA_FIN)]
		public TimeSpan? HoraFin { get; set; }

		[Column(COLUMNA_TOTAL_HORAS)]
		public double? TotalHoras { get; set; }

		/// <summary>
		/// This is non-nullable, so every row stores a definite sync flag, while EliminarDeServidor
		/// may stay NULL.
		/// </summary>
		[Column(COLUMNA_PENDIENTE_SINC)]
		public bool PendienteSinc { get; set; }

		[Column(COLUMNA_ELIMINAR_DE_SERVIDOR)]
		public bool? EliminarDeServidor { get; set; }

		public OTRegistroHorasTecnicoDAO()
		{
			
		}

        public static OTRegistroHorasTecnicoDAO Parse(OTRegistroHorasTecnico otRegistroHorasTecnico)
        {
            // A fresh database helper is created on every call, even when the model already has
            // IdApp and the lookup is skipped.
            BaseDatosOTRegistrosHorasTecnicos baseDatos = new();

            // IdApp falls back to ObtenerIdApp for the model's server Id only when the model's own
            // IdApp is null. Tecnico and TipoHora are reduced to id and name through
            // null-conditional access, so a missing object becomes NULL columns instead of an
            // exception.
            return new OTRegistroHorasTecnicoDAO
            {
                IdApp = otRegistroHorasTecnico.IdApp ?? baseDatos.ObtenerIdApp(otRegistroHorasTecnico.Id),
                Id = otRegistroHorasTecnico.Id,
                IdOt = otRegistroHorasTecnico.IdOt,
                IdTecnico = otRegistroHorasTecnico.Tecnico?.Id,
                NombreTecnico = otRegistroHorasTecnico.Tecnico?.Nombre,
                Fecha = otRegistroHorasTecnico.Fecha,
                IdTipoHora = otRegistroHorasTecnico.TipoHora?.Id,
                NombreTipoHora = otRegistroHorasTecnico.TipoHora?.Nombre,
                HoraInicio = otRegistroHorasTecnico.HoraInicio,
                HoraFin = otRegistroHorasTecnico.HoraFin,
                TotalHoras = otRegistroHorasTecnico.TotalMinutos,
                PendienteSinc = otRegistroHorasTecnico.PendienteSinc,
                EliminarDeServidor = otRegistroHorasTecnico.EliminarDeServidor
            };
        }

        public OTRegistroHorasTecnico ToObject()
        {
            // Tecnico is always rebuilt as an Operario, even when both its id and name columns are
            // NULL. TipoHora is set only when both its id and name are present, so a row with
            // IdTipoHora set but no name yields a null TipoHora.
            return new OTRegistroHorasTecnico
            {
                IdApp = IdApp,
                Id = Id,
                IdOt = IdOt,
                Tecnico = new Operario
                {
                    Id = IdTecnico,
                    Nombre = NombreTecnico
                },
                Fecha = Fecha,
                TipoHora = IdTipoHora != null && NombreTipoHora != null ? new()
                {
                    Id = IdTipoHora,
                    Nombre = NombreTipoHora
                } : null,
                HoraInicio = HoraInicio,
                HoraFin = HoraFin,
                TotalMinutos = TotalHoras,
                PendienteSinc = PendienteSinc,
                EliminarDeServidor = EliminarDeServidor
            };
        }
	}
}
