/*
 * Maps the ot_subestado table, which holds an id and a name, to and from the OTSubestado model.
 * Parse resolves the local IdApp, and ToObject copies the three values back unchanged.
 */
using RenleZa.Nucleo.Modelo.ot2;
using RenleZa.Persistencia.BaseDatos.ot2;
using SQLite;

namespace RenleZa.Persistencia.ModeloDAO.ot2
{
	[Table(NOMBRE_TABLA)]
	public class OTSubestadoDAO : BaseModeloIdDAO
	{
        public const string NOMBRE_TABLA = "ot_subestado";
        public const string COLUMNA_ID = "id";
		public const string COLUMNA_NOMBRE = "nombre";
        public const string INDICE_ID = "indice_ot_subestado_id";

        [Column(COLUMNA_ID), Indexed(INDICE_ID, 1, Unique = true)]
        public long? Id { get; set; }

		[Column(COLUMNA_NOMBRE)]
        public string? Nombre { get; set; }

		public OTSubestadoDAO()
		{
		}

		/// <summary>
		/// When the model has no IdApp, the value comes from BaseDatosOtSubestado.ObtenerIdApp for
		/// the model's Id. Otherwise the model's own IdApp is kept.
		/// </summary>
		public static OTSubestadoDAO Parse(OTSubestado otSubestado)
		{
            BaseDatosOtSubestado baseDatos = new();

            return new OTSubestadoDAO
            {
                IdApp = otSubestado.IdApp ?? baseDatos.ObtenerIdApp(otSubestado.Id),
                Id = otSubestado.Id,
                Nombre = otSubestado.Nombre
            };
        }

        public OTSubestado ToObject()
        {
            return new OTSubestado
            {
                IdApp = IdApp,
                Id = Id,
                Nombre = Nombre
            };
        }
    }
}
