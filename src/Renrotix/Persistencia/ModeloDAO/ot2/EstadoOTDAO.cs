using SQLite;
using RenleZa.Nucleo.Modelo.ot2;
using RenleZa.Persistencia.BaseDatos.ot2;


namespace RenleZa.Persistencia.ModeloDAO.ot2
{
    /// <summary>
    /// Clase que registra objetos del tipo EstadoOT.cs en la tabla estado_ot de 
    /// SQLite local del dispositivo
    /// </summary>
    [Table(EstadoOTDAO.NOMBRE_TABLA)]
    public class EstadoOTDAO : BaseModeloIdDAO
    {
        /// <summary>
        /// Nombre de la tabla
        /// </summary>
        public const string NOMBRE_TABLA = "estado_ot";

        /// <summary>
        /// Constante con el nombre de la columna id de la tabla
        /// </summary>
        public const string COLUMNA_ID = "id";

        /// <summary>
        /// Constante con el nombre de la columna nombre de la tabla
        /// </summary>
        public const string COLUMNA_NOMBRE = "nombre";

        /// <summary>
        /// Constante con el nombre de la columna descripcion de la tabla
        /// </summary>
        public const string COLUMNA_DESCRIPCION = "descripcion";

        /// <summary>
        /// Constante con el nombre de la columna tag_nombre de la tabla
        /// </summary>
        public const string COLUMNA_TAG_NOMBRE = "tag_nombre";

        /// <summary>
        /// Constante con el nombre del indice id de la tabla
        /// </summary>
        public const string INDICE_ID = "indice_estado_ot_id";


        /// <summary>
        /// Id
        /// </summary>
        [Column(COLUMNA_ID), Indexed(INDICE_ID, 1, Unique = true)]
        public long? Id { get; set; }

        /// <summary>
        /// Nombre del estado de ot
        /// </summary>
        [Column(COLUMNA_NOMBRE)]
        public string Nombre { get; set; }

        /// <summary>
        /// Descripcion del estado de ot
        /// </summary>
        [Column(COLUMNA_DESCRIPCION)]
        public string Descripcion { get; set; }


        /// <summary>
        /// Tag del nombre del estado de ot
        /// </summary>
        [Column(COLUMNA_TAG_NOMBRE)]
        public string TagNombre { get; set; }

        /// <summary>
        /// Parameterless constructor used for rows read from the estado_ot table.
        /// </summary>
        public EstadoOTDAO()
        {

        }

        /// <summary>
        /// Transforma el objeto EstadoOT al DAO
        /// </summary>
        /// <param name="estadoOT">EstadoOT</param>
        /// <returns>EstadoOTDAO</returns>
        public static EstadoOTDAO Parse(EstadoOT estadoOT)
        {
            //Base de datos
            BaseDatosEstadoOT BDEstadoOT = new BaseDatosEstadoOT();

            //Id app del objeto
            long? idApp = estadoOT.IdApp ?? BDEstadoOT.ObtenerIdApp(estadoOT.Id);

            //Id api
            long? id = estadoOT.Id;

            //Nombre
            var nombre = estadoOT.Nombre;

            //Descripcion
            var descripcion = estadoOT.Descripcion;

            // TagNombre is copied as given, with no other step applied.
            var tagNombre = estadoOT.TagNombre;


            //Objeto DAO a partir del objeto EstadoOT
            EstadoOTDAO estadoOTDAO = new EstadoOTDAO
            {
                IdApp = idApp,
                Id = id,
                Nombre = nombre,
                Descripcion = descripcion,
                TagNombre = tagNombre
            };

            // Reuses the local key, or looks it up by the nullable API id, so a missing API id
            // does not throw. When no key is found, IdApp stays null and SQLite-net inserts a new
            // row.
            return estadoOTDAO;
        }

        /// <summary>
        /// Crea un objeto con la información del DAO
        /// </summary>
        /// <returns>EstadoOT</returns>
        public EstadoOT ToObject()
        {
            //id del objeto
            var idApp = IdApp;

            //Id api
            var id = Id;

            //Nombre
            var nombre = Nombre;

            //Descripcion
            var descripcion = Descripcion;

            // TagNombre is read back exactly as it was stored.
            var tagNombre = TagNombre;

            //Creación del objeto EstadoOT
            EstadoOT EstadoOT = new EstadoOT
            {
                IdApp = idApp,
                Id = id,
                Nombre = nombre,
                Descripcion = descripcion,
                TagNombre = tagNombre
            };

            // Copies every column back, including the local key, so a later Parse of the returned
            // object keeps the same row.
            return EstadoOT;
        }
    }
}
