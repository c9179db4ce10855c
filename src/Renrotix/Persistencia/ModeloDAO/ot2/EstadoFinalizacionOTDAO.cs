using RenleZa.Nucleo.Modelo.ot2;
using RenleZa.Persistencia.BaseDatos.ot2;
using SQLite;

namespace RenleZa.Persistencia.ModeloDAO.ot2
{
    /// <summary>
    /// Clase que registra objetos del tipo EstadoFinalizacionOT.cs en la tabla estado_finalizacion_ot de 
    /// SQLite local del dispositivo
    /// </summary>
    [Table(EstadoFinalizacionOTDAO.NOMBRE_TABLA)]
    public class EstadoFinalizacionOTDAO : BaseModeloIdDAO
    {
        /// <summary>
        /// Nombre de la tabla
        /// </summary>
        public const string NOMBRE_TABLA = "estado_finalizacion_ot";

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
        /// Constante con el nombre del indice id de la tabla
        /// </summary>
        public const string INDICE_ID = "indice_estado_finalizacion_ot_id";


        /// <summary>
        /// Id
        /// </summary>
        [Column(COLUMNA_ID), Indexed(INDICE_ID, 1, Unique = true)]
        public long? Id { get; set; }

        /// <summary>
        /// Nombre del estado de finalizacion de ot
        /// </summary>
        [Column(COLUMNA_NOMBRE)]
        public string Nombre { get; set; }

        /// <summary>
        /// Descripcion del estado de finalizacion de ot
        /// </summary>
        [Column(COLUMNA_DESCRIPCION)]
        public string Descripcion { get; set; }


        /// <summary>
        /// Parameterless constructor used for rows read from the estado_finalizacion_ot table.
        /// </summary>
        public EstadoFinalizacionOTDAO()
        {

        }

        /// <summary>
        /// Transforma el objeto EstadoFinalizacionOT al DAO
        /// </summary>
        /// <param name="EstadoFinalizacionOT">EstadoFinalizacionOT</param>
        /// <returns>EstadoFinalizacionOTDAO</returns>
        public static EstadoFinalizacionOTDAO Parse(EstadoFinalizacionOT EstadoFinalizacionOT)
        {
            //Base de datos
            BaseDatosEstadoFinalizacionOT BDEstadoFinalizacionOT = new BaseDatosEstadoFinalizacionOT();

            //Id app del objeto
            long? idApp = EstadoFinalizacionOT.IdApp ?? BDEstadoFinalizacionOT.ObtenerIdApp(EstadoFinalizacionOT.Id);

            //Id api
            long? id = EstadoFinalizacionOT.Id;

            //Nombre
            var nombre = EstadoFinalizacionOT.Nombre;

            //Descripcion
            var descripcion = EstadoFinalizacionOT.Descripcion;


            //Objeto DAO a partir del objeto EstadoFinalizacionOT
            EstadoFinalizacionOTDAO EstadoFinalizacionOTDAO = new EstadoFinalizacionOTDAO
            {
                IdApp = idApp,
                Id = id,
                Nombre = nombre,
                Descripcion = descripcion
            };

            // Reuses the local key, or looks it up by API id. The id is passed as a nullable
            // value, so unlike the Preferencias records a missing API id does not throw here. When
            // neither lookup gives a key, IdApp stays null and the row is inserted as new.
            return EstadoFinalizacionOTDAO;
        }

        /// <summary>
        /// Crea un objeto con la información del DAO
        /// </summary>
        /// <returns>EstadoFinalizacionOT</returns>
        public EstadoFinalizacionOT ToObject()
        {
            //id del objeto
            var idApp = IdApp;

            //Id api
            var id = Id;

            //Nombre
            var nombre = Nombre;

            //Descripcion
            var descripcion = Descripcion;

            //Creación del objeto EstadoFinalizacionOT
            EstadoFinalizacionOT EstadoFinalizacionOT = new EstadoFinalizacionOT
            {
                IdApp = idApp,
                Id = id,
                Nombre = nombre,
                Descripcion = descripcion
            };

            // Copies every column back, including the local key, so a later Parse of the returned
            // object keeps the same row.
            return EstadoFinalizacionOT;
        }
    }
}
