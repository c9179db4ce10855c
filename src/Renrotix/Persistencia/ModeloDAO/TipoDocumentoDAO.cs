using Renrotix.Nucleo.Modelo;
using Renrotix.Persistencia.BaseDatos;
using SQLite;

namespace Renrotix.Persistencia.ModeloDAO
{
    /// <summary>
    /// Clase que registra objetos del tipo TipoDocumento.cs en la tabla documento_tipo de 
    /// SQLite local del dispositivo
    /// </summary>
    [Table(NOMBRE_TABLA)]
    public class TipoDocumentoDAO : BaseModeloIdDAO
    {
        /// <summary>
        /// Nombre de la tabla
        /// </summary>
        public const string NOMBRE_TABLA = "documento_tipo";

        /// <summary>
        /// Constante con el nombre de la columna id de la tabla
        /// </summary>
        public const string COLUMNA_ID = "id";

        /// <summary>
        /// Constante con el nombre de la columna nombre de la tabla
        /// </summary>
        public const string COLUMNA_NOMBRE = "nombre";

        /// <summary>
        /// Constante con el nombre de la columna nombre recursivo de la tabla
        /// </summary>
        public const string COLUMNA_NOMBRE_RECURSIVO = "nombre_recursivo";

        /// <summary>
        /// Constante con el nombre del indice id de la tabla
        /// </summary>
        public const string INDICE_ID = "indice_documento_tipo_id";

        /// <summary>
        /// Id
        /// </summary>
        [Column(COLUMNA_ID), Indexed(INDICE_ID, 1, Unique = true)]
        public long? Id { get; set; }

        /// <summary>
        /// Nombre del tipo de documento
        /// </summary>
        [Column(COLUMNA_NOMBRE)]
        public string Nombre { get; set; }

        /// <summary>
        /// Nombre recursivo del tipo de documento
        /// </summary>
        [Column(COLUMNA_NOMBRE_RECURSIVO)]
        public string NombreRecursivo { get; set; }


        /// <summary>
        /// Constructor vacío del DAO
        /// </summary>
        public TipoDocumentoDAO()
        {

        }

        /// <summary>
        /// Transforma el objeto TipoDocumento al DAO
        /// </summary>
        /// <param name="tipoDocumento">TipoDocumento</param>
        /// <returns>TipoDocumentoDAO</returns>
        public static TipoDocumentoDAO Parse(TipoDocumento tipoDocumento)
        {
            //Base de datos
            BaseDatosTipoDocumento BDTipoDocumento = new BaseDatosTipoDocumento();

            //Id app del objeto
            long? idApp = tipoDocumento.IdApp ?? BDTipoDocumento.ObtenerIdApp(tipoDocumento.Id.Value);

            //Id api
            long? id = tipoDocumento.Id;

            //Nombre
            var nombre = tipoDocumento.Nombre;

            //Nombre recursivo
            var nombreRecursivo = tipoDocumento.NombreRecursivo;

            //Objeto DAO a partir del objeto TipoDocumento
            TipoDocumentoDAO tipoDocumentoDAO = new TipoDocumentoDAO
            {
                IdApp = idApp,
                Id = id,
                Nombre = nombre,
                NombreRecursivo = nombreRecursivo
            };

            // Reuses the local key, or looks it up by API id when it is missing, so a document
            // type that is already stored updates its row. Id.Value means that an object with
            // neither a local key nor an API id throws InvalidOperationException. NombreRecursivo
            // is copied as given.
            return tipoDocumentoDAO;
        }

        /// <summary>
        /// Crea un objeto con la información del DAO
        /// </summary>
        /// <returns>TipoDocumento</returns>
        public TipoDocumento ToObject()
        {
            //id del objeto
            var idApp = IdApp;

            //Id api
            var id = Id;

            //Nombre
            var nombre = Nombre;

            //Nombre recursivo
            var nombreRecursivo = NombreRecursivo;

            //Creación del objeto TipoDocumento
            TipoDocumento tipoDocumento = new TipoDocumento
            {
                IdApp = idApp,
                Id = id,
                Nombre = nombre,
                NombreRecursivo = nombreRecursivo
            };

            // Copies every column back, including the local key and NombreRecursivo, so a later
            // Parse of the result keeps the same row.
            return tipoDocumento;
        }
    }
}
