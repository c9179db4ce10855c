/*
 * Maps a document between the Documento model and a row of the documento table, field by field in
 * both directions. Parse may query BaseDatosDocumento to recover a stored IdApp, while ToObject
 * only copies values back, so reading rows needs no extra queries.
 */
using RenleZa.Persistencia.BaseDatos;
using RenleZa.Nucleo.Modelo;
using SQLite;

namespace RenleZa.Persistencia.ModeloDAO
{
    /// <summary>
    /// Besides the inherited IdApp primary key, rows carry the document's own Id under a unique
    /// index, so two rows cannot share one non-null Id.
    /// </summary>
    [Table(NOMBRE_TABLA)]
    public class DocumentoDAO : BaseModeloIdDAO
    {
        public const String NOMBRE_TABLA = "documento";

        public const String COLUMNA_ID = "id";
        public const String COLUMNA_NOMBRE = "nombre";
        public const String COLUMNA_REFERENCIA = "referencia";
        public const String COLUMNA_EXTENSION = "extension";
        public const String COLUMNA_DESCRIPCION = "descripcion";
        public const String COLUMNA_PATH = "path";
        public const String COLUMNA_ID_TIPO_DOCUMENTO = "id_tipo_documento";
        public const String COLUMNA_NOMBRE_TIPO_DOCUMENTO = "nombre_tipo_documento";
        /// <summary>
        /// The type names are stored on the document row next to IdTipoDocumento, so ToObject
        /// returns them without reading the documento_tipo table.
        /// </summary>
        public const String COLUMNA_NOMBRE_RECURSIVO_TIPO_DOCUMENTO = "nombre_recursivo_tipo_documento";
        public const String COLUMNA_PENDIENTE_SINC = "pendiente_sinc";
        public const String INDICE_ID = "indice_documento_id";

        [Column(COLUMNA_ID), Indexed(INDICE_ID, 1, Unique = true)]
        public long? Id { get; set; }

        /// <summary>
        /// These string properties are declared non-nullable, but nothing here checks them, so a
        /// model with a null Nombre or Path is copied as null.
        /// </summary>
        [Column(COLUMNA_NOMBRE)]
        public String Nombre { get; set; }

        [Column(COLUMNA_REFERENCIA)]
        public String Referencia { get; set; }

        [Column(COLUMNA_EXTENSION)]
        public String Extension { get; set; }

        [Column(COLUMNA_DESCRIPCION)]
        public String Descripcion { get; set; }

        [Column(COLUMNA_PATH)]
        public String Path { get; set; }

        [Column(COLUMNA_ID_TIPO_DOCUMENTO)]
        public long? IdTipoDocumento { get; set; }

        [Column(COLUMNA_NOMBRE_TIPO_DOCUMENTO)]
        public String NombreTipoDocumento { get; set; }

        [Column(COLUMNA_NOMBRE_RECURSIVO_TIPO_DOCUMENTO)]
        public String NombreRecursivoTipoDocumento { get; set; }

        /// <summary>
        /// Set from the model in Parse and returned unchanged by ToObject; this class never changes
        /// it.
        /// </summary>
        [Column(COLUMNA_PENDIENTE_SINC)]
        public bool PendienteSinc { get; set; }

        public DocumentoDAO() : base()
        {
        }

        /// <summary>
        /// Builds a row from the model; only IdApp may come from the database rather than from the
        /// model.
        /// </summary>
        public static DocumentoDAO Parse(Documento documento)
        {
            BaseDatosDocumento baseDatosDocumento = new();
            // Example: a Documento with IdApp null and Id 12 gets ObtenerIdApp(12); with IdApp 3
            // the stored value is not consulted and 3 is kept, although the helper on the previous
            // line is still constructed.
            long? idApp = documento.IdApp ?? baseDatosDocumento.ObtenerIdApp(documento.Id);
            long? id = documento.Id;
            String nombre = documento.Nombre;
            String referencia = documento.Referencia;
            String extension = documento.Extension;
            String descripcion = documento.Descripcion;
            String path = documento.Path;
            long? idTipoDocumento = documento.IdTipoDocumento;
            String nombreTipoDocumento = documento.NombreTipoDocumento;
            String nombreRecursivoTipoDocumento = documento.NombreRecursivoTipoDocumento;
            bool pendienteSinc = documento.PendienteSinc;

            return new DocumentoDAO() { IdApp = idApp, Id = id, Nombre = nombre, Referencia = referencia,
                Extension = extension, Descripcion = descripcion, Path = path, IdTipoDocumento = idTipoDocumento,
                NombreTipoDocumento = nombreTipoDocumento, NombreRecursivoTipoDocumento = nombreRecursivoTipoDocumento,
                PendienteSinc = pendienteSinc };
        }

        /// <summary>
        /// Rebuilds the model from the row's eleven columns with no lookups, doing the reverse of
        /// Parse.
        /// </summary>
        public Documento ToObject()
        {
            long? idApp = IdApp;
            long? id = Id;
            String nombre = Nombre;
            String referencia = Referencia;
            String extension = Extension;
            String decripcion = Descripcion;
            String path = Path;
            long? idTipoDocumento = IdTipoDocumento;
            String nombreTipoDocumento = NombreTipoDocumento;
            String nombreRecursivoTipoDocumento = NombreRecursivoTipoDocumento;
            bool pendienteSinc = PendienteSinc;

            return new Documento() { IdApp = idApp, Id = id, Nombre = nombre, Referencia = referencia,
                Extension = extension, Descripcion = decripcion, Path = path, IdTipoDocumento = idTipoDocumento,
                NombreTipoDocumento = nombreTipoDocumento, NombreRecursivoTipoDocumento = nombreRecursivoTipoDocumento,
                PendienteSinc = pendienteSinc };
        }
    }
}
