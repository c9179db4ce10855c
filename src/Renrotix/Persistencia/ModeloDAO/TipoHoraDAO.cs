using Renrotix.Nucleo.Modelo;
using Renrotix.Persistencia.BaseDatos;
using SQLite;

namespace Renrotix.Persistencia.ModeloDAO
{
    /// <summary>
    /// Clase que registra objetos del tipo Tipo de Hora en la tabla hora_tipo de 
    /// SQLite local del dispositivo
    /// </summary>
    [Table(NOMBRE_TABLA)]
    public class TipoHoraDAO : BaseModeloIdDAO
    {
        /// <summary>
        /// Nombre de la tabla
        /// </summary>
        public const string NOMBRE_TABLA = "hora_tipo";

        /// <summary>
        /// Constante con el nombre de la columna id de la tabla
        /// </summary>
        public const string COLUMNA_ID = "id";

        /// <summary>
        /// Constante con el nombre de la columna nombre de la tabla
        /// </summary>
        public const string COLUMNA_NOMBRE = "nombre";

        /// <summary>
        /// Constante con el nombre de la columna descripción de la tabla
        /// </summary>
        public const string COLUMNA_DESCRIPCION = "descripcion";

        /// <summary>
        /// Constante con el nombre del indice id de la tabla
        /// </summary>
        public const string INDICE_ID = "indice_hora_tipo_id";

        /// <summary>
        /// Id
        /// </summary>
        [Column(COLUMNA_ID), Indexed(INDICE_ID, 1, Unique = true)]
        public long? Id { get; set; }

        /// <summary>
        /// Nombre del tipo de hora
        /// </summary>
        [Column(COLUMNA_NOMBRE)]
        public string Nombre { get; set; }

        /// <summary>
        /// Descripción del tipo de hora
        /// </summary>
        [Column(COLUMNA_DESCRIPCION)]
        public string Descripcion { get; set; }


        /// <summary>
        /// Constructor vacío del DAO
        /// </summary>
        public TipoHoraDAO()
        {

        }

        /// <summary>
        /// Transforma el objeto TipoHora al DAO
        /// </summary>
        /// <param name="tipoHora">TipoHora</param>
        /// <returns>TipoHoraDAO</returns>
        public static TipoHoraDAO Parse(TipoHora tipoHora)
        {
            //Base de datos
            BaseDatosTipoHora BDTipoHora = new BaseDatosTipoHora();

            //Id app del objeto
            long? idApp = tipoHora.IdApp ?? BDTipoHora.ObtenerIdApp(tipoHora.Id.Value);

            //Id api
            long? id = tipoHora.Id;

            //Nombre
            var nombre = tipoHora.Nombre;

            //Descripción
            var descripcion = tipoHora.Descripcion;

            //Objeto DAO a partir del objeto TipoHora
            TipoHoraDAO tipoHoraDAO = new TipoHoraDAO
            {
                IdApp = idApp,
                Id = id,
                Nombre = nombre,
                Descripcion = descripcion
            };

            // Reuses the local key, or looks it up by API id so that the row is updated instead of
            // duplicated. Id.Value is read only when IdApp is null, and in that case a missing API
            // id throws InvalidOperationException.
            return tipoHoraDAO;
        }

        /// <summary>
        /// Crea un objeto con la información del DAO
        /// </summary>
        /// <returns>TipoHora</returns>
        public TipoHora ToObject()
        {
            //id del objeto
            var idApp = IdApp;

            //Id api
            var id = Id;

            //Nombre
            var nombre = Nombre;

            //Descripción
            var descripcion = Descripcion;

            //Creación del objeto TipoHora
            TipoHora tipoHora = new TipoHora
            {
                IdApp = idApp,
                Id = id,
                Nombre = nombre,
                Descripcion = descripcion
            };

            // Returns the stored values unchanged, including IdApp, so the object keeps its row
            // identity when it is saved again.
            return tipoHora;
        }
    }
}
