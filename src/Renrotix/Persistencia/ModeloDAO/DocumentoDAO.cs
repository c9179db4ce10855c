using Renrotix.Nucleo.Modelo;
using Renrotix.Persistencia.BaseDatos;
using SQLite;

namespace Renrotix.Persistencia.ModeloDAO
{
    /// <summary>
    /// Clase que registra objetos del tipo Documento.cs en la tabla documento de 
    /// SQLite local del dispositivo
    /// </summary>
    [Table(NOMBRE_TABLA)]
    public class DocumentoDAO : BaseModeloIdDAO
    {
        /// <summary>
        /// Nombre de la tabla
        /// </summary>
        public const string NOMBRE_TABLA = "documento";

        /// <summary>
        /// Constante con el nombre de la columna id de la tabla
        /// </summary>
        public const string COLUMNA_ID = "id";

        /// <summary>
        /// Constante con el nombre de la columna nombre de la tabla
        /// </summary>
        public const string COLUMNA_NOMBRE = "nombre";

        /// <summary>
        /// Constante con el nombre de la columna refererencia de la tabla
        /// </summary>
        public const string COLUMNA_REFERENCIA = "referencia";

        /// <summary>
        /// Constante con el nombre de la columna extension de la tabla
        /// </summary>
        public const string COLUMNA_EXTENSION = "extension";

        /// <summary>
        /// Constante con el nombre de la columna descripcion de la tabla
        /// </summary>
        public const string COLUMNA_DESCRIPCION = "descripcion";

        /// <summary>
        /// Constante con el nombre de la columna path de la tabla
        /// </summary>
        public const string COLUMNA_PATH = "path";

        /// <summary>
        /// Constante con el nombre de la columna id_tipo_documento de la tabla
        /// </summary>
        public const string COLUMNA_ID_TIPO_DOCUMENTO = "id_tipo_documento";

        /// <summary>
        /// Constante con el nombre de la columna nombre_tipo_documento de la tabla
        /// </summary>
        public const string COLUMNA_NOMBRE_TIPO_DOCUMENTO = "nombre_tipo_documento";

        /// <summary>
        /// Constante con el nombre de la columna nombre_recursivo_tipo_documento de la tabla
        /// </summary>
        public const string COLUMNA_NOMBRE_RECURSIVO_TIPO_DOCUMENTO = "nombre_recursivo_tipo_documento";

        /// <summary>
        /// Constante con el nombre de la columna pendiente_sinc de la tabla
        /// </summary>
        public const string COLUMNA_PENDIENTE_SINC = "pendiente_sinc";

        /// <summary>
        /// Constante con el nombre del indice id de la tabla
        /// </summary>
        public const string INDICE_ID = "indice_documento_id";

        /// <summary>
        /// Id
        /// </summary>
        [Column(COLUMNA_ID), Indexed(INDICE_ID, 1, Unique = true)]
        public long? Id { get; set; }

        /// <summary>
        /// Nombre del documento
        /// </summary>
        [Column(COLUMNA_NOMBRE)]
        public string Nombre { get; set; }

        /// <summary>
        /// Referencia del documento
        /// </summary>
        [Column(COLUMNA_REFERENCIA)]
        public string Referencia { get; set; }

        /// <summary>
        /// Extensión del fichero del documento
        /// </summary>
        [Column(COLUMNA_EXTENSION)]
        public string Extension { get; set; }

        /// <summary>
        /// Descripción del documento
        /// </summary>
        [Column(COLUMNA_DESCRIPCION)]
        public string Descripcion { get; set; }

        /// <summary>
        /// Path del documento
        /// </summary>
        [Column(COLUMNA_PATH)]
        public string Path { get; set; }

        /// <summary>
        /// Id del tipo del documento
        /// </summary>
        [Column(COLUMNA_ID_TIPO_DOCUMENTO)]
        public long? IdTipoDocumento { get; set; }

        /// <summary>
        /// Nombre del tipo del documento
        /// </summary>
        [Column(COLUMNA_NOMBRE_TIPO_DOCUMENTO)]
        public string NombreTipoDocumento { get; set; }

        /// <summary>
        /// Nombre recursivo del tipo del documento
        /// </summary>
        [Column(COLUMNA_NOMBRE_RECURSIVO_TIPO_DOCUMENTO)]
        public string NombreRecursivoTipoDocumento { get; set; }

        /// <summary>
        /// Indica si es necesario sincronizar el documento en la api o no
        /// </summary>
        [Column(COLUMNA_PENDIENTE_SINC)]
        public bool PendienteSinc { get; set; }

        /// <summary>
        /// Constructor vacío del DAO
        /// </summary>
        public DocumentoDAO()
        {

        }

        /// <summary>
        /// Transforma el objeto Documento al DAO
        /// </summary>
        /// <param name="documento">Documento</param>
        /// <returns>DocumentoDAO</returns>
        public static DocumentoDAO Parse(Documento documento)
        {
            //Base de datos
            BaseDatosDocumento BDDocumento = new BaseDatosDocumento();

            //Id app del objeto
            long? idApp = documento.IdApp ?? BDDocumento.ObtenerIdApp(documento.Id);

            //Id api
            long? id = documento.Id;

            //Nombre
            var nombre = documento.Nombre;

            //Referencia
            var referencia = documento.Referencia;

            //Extensión
            var extension = documento.Extension;

            //Descripción
            var descripcion = documento.Descripcion;

            //Path
            var path = documento.Path;

            //Id tipo documento
            var idTipoDocumento = documento.IdTipoDocumento;

            //Nombre tipo documento
            var nombreTipoDocumento = documento.NombreTipoDocumento;

            //Nombre recursivo tipo documento
            var nombreRecursivoTipoDocumento = documento.NombreRecursivoTipoDocumento;

            //Pendiente sincronizar
            var pendienteSincronizar = documento.PendienteSinc;


            //Objeto DAO a partir del objeto Documento
            DocumentoDAO documentoDAO = new DocumentoDAO
            {
                IdApp = idApp,
                Id = id,
                Nombre = nombre,
                Referencia = referencia,
                Extension = extension,
                Descripcion = descripcion,
                Path = path,
                IdTipoDocumento = idTipoDocumento,
                NombreTipoDocumento = nombreTipoDocumento,
                NombreRecursivoTipoDocumento = nombreRecursivoTipoDocumento,
                PendienteSinc = pendienteSincronizar
            };

            // The local key given on the Documento wins; only when it is null is the stored key
            // looked up by the API id, so an existing row is reused instead of a second one being
            // inserted. Documento.Id is passed as a nullable value here, so the lookup also runs
            // when the API id is null. If no stored key is found, IdApp stays null and SQLite-net
            // treats the row as new, letting the autoincrement column assign the key. All other
            // fields are copied one to one, including the pending-sync flag.
            return documentoDAO;
        }

        /// <summary>
        /// Crea un objeto con la información del DAO
        /// </summary>
        /// <returns>Documento</returns>
        public Documento ToObject()
        {
            //id del objeto
            var idApp = IdApp;

            //Id api
            var id = Id;

            //Nombre
            var nombre = Nombre;

            //Referencia
            var referencia = Referencia;

            //Extensión
            var extension = Extension;

            //Descripción
            var descripcion = Descripcion;

            //Path
            var path = Path;

            //Id tipo documento
            var idTipoDocumento = IdTipoDocumento;

            //Nombre tipo documento
            var nombreTipoDocumento = NombreTipoDocumento;

            //Nombre recursivo tipo documento
            var nombreRecursivoTipoDocumento = NombreRecursivoTipoDocumento;

            //Pendiente sincronizar
            var pendienteSincronizar = PendienteSinc;

            //Creación del objeto Documento
            Documento documento = new Documento
            {
                IdApp = idApp,
                Id = id,
                Nombre = nombre,
                Referencia = referencia,
                Extension = extension,
                Descripcion = descripcion,
                Path = path,
                IdTipoDocumento = idTipoDocumento,
                NombreTipoDocumento = nombreTipoDocumento,
                NombreRecursivoTipoDocumento = nombreRecursivoTipoDocumento,
                PendienteSinc = pendienteSincronizar
            };

            // Copies every column back onto a new Documento, including the local key, so a later
            // Parse of the returned object keeps its IdApp and never needs to look it up again. No
            // value is transformed on the way back.
            return documento;
        }
    }
}
