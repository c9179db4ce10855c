using System;
using Renrotix.Nucleo.Modelo;
using Renrotix.Persistencia.BaseDatos;
using SQLite;

namespace Renrotix.Persistencia.ModeloDAO
{
    /// <summary>
    /// Clase que registra objetos del tipo entidad.cs en la tabla entidad de 
    /// SQLite local del dispositivo
    /// </summary>
    [Table(NOMBRE_TABLA)]
    public class EntidadDAO : BaseModeloIdDAO
    {
        /// <summary>
        /// Nombre de la tabla
        /// </summary>
        public const string NOMBRE_TABLA = "entidad";

        /// <summary>
        /// Constante con el nombre de la columna id de la tabla
        /// </summary>
        public const string COLUMNA_ID = "id";

        /// <summary>
        /// Constante con el nombre de la columna nombre de la tabla
        /// </summary>
        public const string COLUMNA_NOMBRE = "nombre";

        /// <summary>
        /// Constante con el nombre de la columna timestamp de la tabla
        /// </summary>
        public const string COLUMNA_TIMESTAMP = "timestamp";

        /// <summary>
        /// Constante con el nombre de la columna pendiente de sincronizar de la tabla
        /// </summary>
        public const string COLUMNA_PENDIENTE_SINC = "pendiente_sinc";

        /// <summary>
        /// Constante con el nombre del indice id de la tabla
        /// </summary>
        public const string INDICE_ID = "indice_entidad_id";

        /// <summary>
        /// Nombre de la entidad
        /// </summary>
        [Column(COLUMNA_NOMBRE), Indexed(INDICE_ID, 1, Unique = true)]
        public string Nombre { get; set; }

        /// <summary>
        /// Fecha de la entidad
        /// </summary>
        [Column(COLUMNA_TIMESTAMP)]
        public DateTime Timestamp { get; set; }

        /// <summary>
        /// Indica si es necesario sincronizar la entidad en la api o no
        /// </summary>
        [Column(COLUMNA_PENDIENTE_SINC)]
        public bool PendienteSinc { get; set; }

        /// <summary>
        /// Constructor vacío del DAO
        /// </summary>
        public EntidadDAO()
        {

        }

        /// <summary>
        /// Transforma los datos al DAO
        /// </summary>
        /// <param name="entidad">Nombre de la entidad</param>
        /// <param name="fecha">Fecha de la entidad</param>
        /// <returns>EntidadDAO</returns>
        public static EntidadDAO Parse(string entidad, DateTime fecha)
        {
            //Nombre
            var nombreEntidad = entidad;

            //Fecha
            var fechaEntidad = fecha;


            //Objeto DAO a partir de los datos
            EntidadDAO entidadDAO = new EntidadDAO
            {
                Nombre = nombreEntidad,
                Timestamp = fechaEntidad
            };

            // Only the name and date are set. IdApp stays null, so SQLite-net treats the record as
            // new and the autoincrement column assigns its key. PendienteSinc keeps its default of
            // false. The unique index on Nombre means a second record with the same name is
            // rejected by SQLite instead of being added, so a caller that wants to refresh an
            // entity must work with the stored row.
            return entidadDAO;
        }

        /// <summary>
        /// Crea un objeto con los datos del DAO y el Id del objeto
        /// </summary>
        /// <returns>Entidad</returns>
        public Entidad ToObject()
        {
            //id del objeto
            var idApp = IdApp;

            //Nombre de la entidad
            var entidad = Nombre;

            //Timestamp de la entidad
            var timeStamp = Timestamp;

            //Pendiente sincronizar
            var pendienteSincronizar = PendienteSinc;


            //Creación del objeto Entidad
            Entidad entidadObject = new Entidad
            {
                IdApp = idApp,
                Nombre = entidad,
                Timestamp = timeStamp,
                PendienteSinc = pendienteSincronizar
            };

            // The returned Entidad carries IdApp, so it can be matched to its stored row. No API
            // id is read here, because this record holds no such property.
            return entidadObject;
        }
    }
}
