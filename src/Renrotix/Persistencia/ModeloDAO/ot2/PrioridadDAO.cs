/*
 * Maps the prioridad table, with its name, reference, description and icon, to and from the
 * Prioridad model. It resolves the local IdApp on write and copies every value back on read.
 */
using RenleZa.Nucleo.Modelo.ot2;
using RenleZa.Persistencia.BaseDatos.ot2;
using SQLite;

namespace RenleZa.Persistencia.ModeloDAO.ot2
{
	[Table(NOMBRE_TABLA)]
    public class PrioridadDAO : BaseModeloIdDAO
	{
        public const string NOMBRE_TABLA = "prioridad";
        public const string COLUMNA_ID = "id";
		public const string COLUMNA_NOMBRE = "nombre";
        public const string COLUMNA_REFERENCIA = "referencia";
        public const string COLUMNA_DESCRIPCION = "descripcion";
        public const string COLUMNA_ICONO = "icono";
        public const string INDICE_ID = "indice_prioridad_id";
        public const string INDICE_REFERENCIA = "indice_prioridad_referencia";

        [Column(COLUMNA_ID), Indexed(INDICE_ID, 1, Unique = true)]
        public long? Id { get; set; }

		[Column(COLUMNA_NOMBRE)]
        public string? Nombre { get; set; }

        /// <summary>
        /// A second unique index, on referencia. Inserting another row with the same non-null
        /// Referencia fails with a constraint error, while several NULL references are allowed.
        /// </summary>
        [Column(COLUMNA_REFERENCIA), Indexed(INDICE_REFERENCIA, 1, Unique = true)]
        public string? Referencia { get; set; }

        [Column(COLUMNA_DESCRIPCION)]
        public string? Descripcion { get; set; }

        [Column(COLUMNA_ICONO)]
        public string? Icono { get; set; }

        public PrioridadDAO()
		{
		}

		/// <summary>
		/// When prioridad.IdApp is null, the local id comes from BaseDatosPrioridad.ObtenerIdApp
		/// for the model's Id. Otherwise the model's own value is kept.
		/// </summary>
		public static PrioridadDAO Parse(Prioridad prioridad)
		{
			BaseDatosPrioridad baseDatos = new();

			return new PrioridadDAO
			{
				IdApp = prioridad.IdApp ?? baseDatos.ObtenerIdApp(prioridad.Id),
				Id = prioridad.Id,
				Nombre = prioridad.Nombre,
				Referencia = prioridad.Referencia,
				Descripcion = prioridad.Descripcion,
				Icono = prioridad.Icono
			};
		}

		public Prioridad ToObject()
		{
			return new Prioridad
			{
				IdApp = IdApp,
				Id = Id,
				Nombre = Nombre,
				Referencia = Referencia,
				Descripcion = Descripcion,
				Icono = Icono
			};
		}
    }
}
