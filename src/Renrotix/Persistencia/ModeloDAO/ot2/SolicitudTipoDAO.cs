/*
 * Maps the solicitud_tipo table to and from the SolicitudTipo model. The category is kept flat as
 * an id and a name, copied straight across in both directions with no lookup of a category object.
 * The stored name is therefore whatever the model held when it was parsed.
 */
using RenleZa.Nucleo.Modelo.ot2;
using RenleZa.Persistencia.BaseDatos.ot2;
using SQLite;

namespace RenleZa.Persistencia.ModeloDAO.ot2
{
	[Table(NOMBRE_TABLA)]
    public class SolicitudTipoDAO : BaseModeloIdDAO
	{
        public const string NOMBRE_TABLA = "solicitud_tipo";
        public const string COLUMNA_ID = "id";
        public const string COLUMNA_NOMBRE = "nombre";
		public const string COLUMNA_DESCRIPCION = "descripcion";
        public const string COLUMNA_ID_CATEGORIA_SOLICITUD_OT = "id_cateogria_solicitud_ot";
        public const string COLUMNA_NOMBRE_CATEGORIA_SOLICITUD_OT = "nombre_cateogria_solicitud_ot";
        public const string INDICE_ID = "indice_solicitud_tipo_id";

        /// <summary>
        /// Unique index on the server id. SQLite still permits several rows with a NULL Id.
        /// </summary>
        [Column(COLUMNA_ID), Indexed(INDICE_ID, 1, Unique = true)]
        public long? Id { get; set; }

        [Column(COLUMNA_NOMBRE)]
        public string? Nombre { get; set; }

        [Column(COLUMNA_DESCRIPCION)]
        public string? Descripcion { get; set; }

        [Column(COLUMNA_ID_CATEGORIA_SOLICITUD_OT)]
        public long? IdCategoriaSolicitudOT { get; set; }

        [Column(COLUMNA_NOMBRE_CATEGORIA_SOLICITUD_OT)]
        public string? NombreCategoriaSolicitudOT { get; set; }

        public SolicitudTipoDAO()
		{
		}

		/// <summary>
		/// Uses BaseDatosSolicitudTipo.ObtenerIdApp with the model's Id only when
		/// solicitudTipo.IdApp is null. The helper is created on every call regardless.
		/// </summary>
		public static SolicitudTipoDAO Parse(SolicitudTipo solicitudTipo)
        {
            BaseDatosSolicitudTipo baseDatos = new();

            return new SolicitudTipoDAO
            {
                IdApp = solicitudTipo.IdApp ?? baseDatos.ObtenerIdApp(solicitudTipo.Id),
                Id = solicitudTipo.Id,
                Nombre = solicitudTipo.Nombre,
                Descripcion = solicitudTipo.Descripcion,
                IdCategoriaSolicitudOT = solicitudTipo.IdCategoriaSolicitudOT,
                NombreCategoriaSolicitudOT = solicitudTipo.NombreCategoriaSolicitudOT
            };
        }

        /// <summary>
        /// Does no database access: every column, including the category id and name, is copied
        /// unchanged into a new model.
        /// </summary>
        public SolicitudTipo ToObject()
        {
            return new SolicitudTipo
            {
                IdApp = IdApp,
                Id = Id,
                Nombre = Nombre,
                Descripcion = Descripcion,
                IdCategoriaSolicitudOT = IdCategoriaSolicitudOT,
                NombreCategoriaSolicitudOT = NombreCategoriaSolicitudOT
            };
        }
    }
}
