using SQLite;

namespace Renrotix.Persistencia.ModeloDAO
{
    /// <summary>
    /// Clase con los campos/atributos básicos para todos los modelos que contengan id en la base de datos
    /// </summary>
    public abstract class BaseModeloIdDAO : BaseModeloDAO
    {
        /// <summary>
        /// Constante con el nombre de la columna de la tabla, que indica el id de una fila respecto a la API
        /// </summary>
        public const string COLUMNA_ID_APP = "id_app";

        /// <summary>
        /// Id en la base de datos (Clave primaria en las tablas en las que aparezca)
        /// </summary>
        [SQLite.Column(COLUMNA_ID_APP), SQLite.PrimaryKey, SQLite.AutoIncrement, SQLite.NotNull]
        public long? IdApp
        { get; set; }

        /// <summary>
        /// Constructor base
        /// </summary>
        protected BaseModeloIdDAO() : base()
        {
        }
    }
}
