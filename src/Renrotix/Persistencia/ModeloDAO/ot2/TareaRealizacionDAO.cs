/*
 * Maps TareaRealizacion objects to rows of the SQLite table tarea_realizacion and back. Parse
 * fills in IdApp through BaseDatosTareaRealizacion when the object arrives without one, while
 * ToObject only copies columns.
 */
using RenleZa.Nucleo.Modelo.ot2;
using SQLite;
using RenleZa.Persistencia.BaseDatos.ot2;

namespace RenleZa.Persistencia.ModeloDAO.ot2
{
    [Table(NOMBRE_TABLA)]
    public class TareaRealizacionDAO : BaseModeloIdDAO
    {
        #region Column
        public const string NOMBRE_TABLA = "tarea_realizacion";
        public const string COLUMNA_ID = "id";
        public const string COLUMNA_NOMBRE = "nombre";
        public const string COLUMNA_REFERENCIA = "referencia";
        public const string COLUMNA_DESCRIPCION = "descripcion";
        public const string COLUMNA_CORRECTO = "correcto";
        public const string INDICE_ID = "indice_tarea_realizacion_id";
        public const string INDICE_REFERENCIA = "indice_tarea_realizacion_referencia";
        #endregion Column

        #region Propiedades
        /// <summary>
        /// Id and referencia each have their own unique index, so neither value may repeat across
        /// rows; because id is nullable and not NotNull, SQLite accepts several rows whose id is
        /// null.
        /// </summary>
        [Column(COLUMNA_ID)]
        [Indexed(Name = INDICE_ID, Order = 1, Unique = true)]
        public long? Id { get; set; }
        [Column(COLUMNA_NOMBRE)]
        public string Nombre { get; set; }
        /// <summary>
        /// Unique on its own, so two tasks with different ids but the same reference cannot both be
        /// stored.
        /// </summary>
        [Column(COLUMNA_REFERENCIA)]
        [Indexed(Name = INDICE_REFERENCIA, Order = 1, Unique = true)]
        public string Referencia { get; set; }
        [Column(COLUMNA_DESCRIPCION)]
        public string Descripcion { get; set; }
        /// <summary>
        /// Non-nullable, so every row holds a value, false unless it was set.
        /// </summary>
        [Column(COLUMNA_CORRECTO)]
        public bool Correcto { get; set; }
        #endregion Propiedades

        #region Constructores
        public TareaRealizacionDAO()
        {
        }

        /// <summary>
        /// Creates a new BaseDatosTareaRealizacion on every call and resolves IdApp before building
        /// the row, so the result depends on that helper whenever IdApp is missing. A null argument
        /// throws NullReferenceException.
        /// </summary>
        public static TareaRealizacionDAO Parse(TareaRealizacion tareaRealizacion)
        {
            var bd = new BaseDatosTareaRealizacion();

            // An IdApp already on the object wins, and the lookup runs only when it is null: IdApp
            // 3 is kept as is, while IdApp null with Id 15 uses whatever ObtenerIdApp(15) returns.
            long? IdApp = tareaRealizacion.IdApp != null ? tareaRealizacion.IdApp : bd.ObtenerIdApp(tareaRealizacion.Id);
            long? Id = tareaRealizacion.Id;
            string Nombre = tareaRealizacion.Nombre;
            string Referencia = tareaRealizacion.Referencia;
            string Descripcion = tareaRealizacion.Descripcion;
            bool Correcto = tareaRealizacion.Correcto;
            return new TareaRealizacionDAO()
            {
                IdApp = IdApp,
                Id = Id,
                Nombre = Nombre,
                Referencia = Referencia,
                Descripcion = Descripcion,
                Correcto = Correcto
            };
        }

        /// <summary>
        /// IdApp is copied straight from the row, with no lookup.
        /// </summary>
        public TareaRealizacion ToObject()
        {
            long? IdApp = this.IdApp;
            long? Id = this.Id;
            string Nombre = this.Nombre;
            string Referencia = this.Referencia;
            string Descripcion = this.Descripcion;
            bool Correcto = this.Correcto;
            return new TareaRealizacion(){
                IdApp = IdApp,
                Id = Id,
                Nombre = Nombre,
                Referencia = Referencia,
                Descripcion = Descripcion,
                Correcto = Correcto
            };
        }

        #endregion Constructores
    }
}
