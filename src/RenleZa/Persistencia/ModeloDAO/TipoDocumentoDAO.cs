/*
 * Maps a document type between the TipoDocumento model and the documento_tipo table, with a unique
 * index on Id next to the IdApp primary key.
 */
using RenleZa.Persistencia.BaseDatos;
using RenleZa.Nucleo.Modelo;
using SQLite;

namespace RenleZa.Persistencia.ModeloDAO
{
    [Table(NOMBRE_TABLA)]
    public class TipoDocumentoDAO : BaseModeloIdDAO
    {
        public const String NOMBRE_TABLA = "documento_tipo";

        public const String COLUMNA_ID = "id";
        public const String COLUMNA_NOMBRE = "nombre";
        public const String COLUMNA_NOMBRE_RECURSIVO = "nombre_recursivo";
        public const String INDICE_ID = "indice_documento_tipo_id";

        [Column(COLUMNA_ID), Indexed(INDICE_ID, 1, Unique = true)]
        public long? Id { get; set; }

        [Column(COLUMNA_NOMBRE)]
        public String Nombre { get; set; }

        [Column(COLUMNA_NOMBRE_RECURSIVO)]
        public String NombreRecursivo { get; set; }

        public TipoDocumentoDAO() : base()
        {
        }

        public static TipoDocumentoDAO Parse(TipoDocumento tipoDocumento)
        {
            BaseDatosTipoDocumento baseDatosTipoDocumento = new();
            // Id.Value is read only when IdApp is null, and then Id must be set: with IdApp null
            // and Id 4 the result is ObtenerIdApp(4), but if both are null, reading Value throws
            // InvalidOperationException.
            long? idApp = tipoDocumento.IdApp ?? baseDatosTipoDocumento.ObtenerIdApp(tipoDocumento.Id.Value);
            long? id = tipoDocumento.Id;
            String nombre = tipoDocumento.Nombre;
            String nombreRecursivo = tipoDocumento.NombreRecursivo;

            return new TipoDocumentoDAO() { IdApp = idApp, Id = id, Nombre = nombre, NombreRecursivo = nombreRecursivo };
        }

        /// <summary>
        /// Copies the four columns back into a new model without lookups.
        /// </summary>
        public TipoDocumento ToObject()
        {
            long? idApp = IdApp;
            long? id = Id;
            String nombre = Nombre;
            String nombreRecursivo = NombreRecursivo;

            return new TipoDocumento() { IdApp = idApp, Id = id, Nombre = nombre, NombreRecursivo = nombreRecursivo };
        }
    }
}
