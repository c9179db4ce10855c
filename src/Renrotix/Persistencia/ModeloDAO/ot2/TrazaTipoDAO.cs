/*
 * Maps TrazaTipo objects to rows of the SQLite table traza_tipo. Parse resolves a missing IdApp
 * through BaseDatosTrazaTipo.ObtenerIdApp, and ToObject copies the columns straight back.
 */
using RenleZa.Nucleo.Modelo.ot2;
using SQLite;
using RenleZa.Persistencia.BaseDatos.ot2;

namespace RenleZa.Persistencia.ModeloDAO.ot2
{
    [Table(NOMBRE_TABLA)]
    public class TrazaTipoDAO : BaseModeloIdDAO
    {
        #region Column
        public const string NOMBRE_TABLA = "traza_tipo";
        public const string COLUMNA_ID = "id";
        public const string COLUMNA_NOMBRE = "nombre";
        public const string COLUMNA_DESCIPCION = "descripcion";
        public const string INDICE_ID = "indice_traza_tipo_id";
        #endregion Column

        #region Propiedades
        /// <summary>
        /// Unique index on id alone; since the column is nullable and not NotNull, several rows may
        /// have a null id.
        /// </summary>
        [Column(COLUMNA_ID)]
        [Indexed(Name = INDICE_ID, Order = 1, Unique = true)]
        public long? Id { get; set; }
        [Column(COLUMNA_NOMBRE)]
        public string Nombre { get; set; }
        [Column(COLUMNA_DESCIPCION)]
        public string Descripcion { get; set; }
        #endregion Propiedades

        #region Constructores
        public TrazaTipoDAO()
        {
        }

        /// <summary>
        /// A BaseDatosTrazaTipo is created on every call, but ObtenerIdApp runs only when
        /// trazaTipo.IdApp is null. A null argument throws NullReferenceException.
        /// </summary>
        public static TrazaTipoDAO Parse(TrazaTipo trazaTipo)
        {
            var bd = new BaseDatosTrazaTipo();
            long? IdApp = trazaTipo.IdApp != null ? trazaTipo.IdApp : bd.ObtenerIdApp(trazaTipo.Id);
            var trazaTipoDAO = new TrazaTipoDAO()
            {
                IdApp = IdApp,
                Id = trazaTipo.Id,
                Nombre = trazaTipo.Nombre,
                Descripcion = trazaTipo.Descripcion
            };
            return trazaTipoDAO;
        }

        /// <summary>
        /// No lookup here; IdApp comes back exactly as stored.
        /// </summary>
        public TrazaTipo ToObject()
        {

            long? IdApp = this.IdApp;
            long? Id = this.Id;
            string Nombre = this.Nombre;
            string Descripcion = this.Descripcion;

            return new TrazaTipo()
            {
                IdApp = IdApp,
                Id = Id,
                Nombre = Nombre,
                Descripcion = Descripcion
            };
        }

        #endregion Constructores
    }
}
