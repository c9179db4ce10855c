/*
 * Gives each row class derived from it an id_app column as its auto-incremented, non-null SQLite
 * primary key.
 */
using SQLite;

namespace RenleZa.Persistencia.ModeloDAO
{
    public abstract class BaseModeloIdDAO : BaseModeloDAO
    {
        public const String COLUMNA_ID_APP = "id_app";

        [Column(COLUMNA_ID_APP), PrimaryKey, AutoIncrement, NotNull]
        public long? IdApp { get; set; }

        protected BaseModeloIdDAO()
        {
        }
    }
}
