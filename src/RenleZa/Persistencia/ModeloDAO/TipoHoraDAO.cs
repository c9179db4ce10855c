/*
 * Maps an hour type between the TipoHora model and the hora_tipo table, with Id under a unique
 * index, a non-nullable Nombre and a nullable Descripcion.
 */
using RenleZa.Persistencia.BaseDatos;
using RenleZa.Nucleo.Modelo;
using SQLite;

namespace RenleZa.Persistencia.ModeloDAO
{
    [Table(NOMBRE_TABLA)]
    public class TipoHoraDAO : BaseModeloIdDAO
    {
        public const String NOMBRE_TABLA = "hora_tipo";

        public const String COLUMNA_ID = "id";
        public const String COLUMNA_NOMBRE = "nombre";
        public const String COLUMNA_DESCRIPCION = "descripcion";
        public const String INDICE_ID = "indice_hora_tipo_id";

        [Column(COLUMNA_ID), Indexed(INDICE_ID, 1, Unique = true)]
        public long? Id { get; set; }

        [Column(COLUMNA_NOMBRE)]
        public String Nombre { get; set; }

        [Column(COLUMNA_DESCRIPCION)]
        public String? Descripcion { get; set; }

        public TipoHoraDAO() : base()
        {
        }

        public static TipoHoraDAO Parse(TipoHora tipoHora)
        {
            BaseDatosTipoHora baseDatosTipoHora = new();
            // As in TipoDocumentoDAO, the lookup reads Id.Value, so a model with both IdApp and Id
            // null throws InvalidOperationException; a model with IdApp 6 keeps 6 and no lookup
            // runs.
            long? idApp = tipoHora.IdApp ?? baseDatosTipoHora.ObtenerIdApp(tipoHora.Id.Value);
            long? id = tipoHora.Id;
            String nombre = tipoHora.Nombre;
            String? descripcion = tipoHora.Descripcion;

            return new TipoHoraDAO() { IdApp = idApp, Id = id, Nombre = nombre, Descripcion = descripcion };
        }

        /// <summary>
        /// Copies the four columns back into a model with no lookups.
        /// </summary>
        public TipoHora ToObject()
        {
            long? idApp = IdApp;
            long? id = Id;
            String nombre = Nombre;
            String? descripcion = Descripcion;

            return new TipoHora() { IdApp = idApp, Id = id, Nombre = nombre,  Descripcion = descripcion };
        }
    }
}
