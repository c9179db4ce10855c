using RenleZa.Nucleo.Modelo;
using RenleZa.Persistencia.BaseDatos;
using SQLite;

namespace RenleZa.Persistencia.ModeloDAO
{
    /// <summary>
    /// Clase que registra objetos del tipo TipoDatoSencillo.cs en la tabla tipo_dato_sencillo de 
    /// SQLite local del dispositivo
    /// </summary>
    [Table(NOMBRE_TABLA)]
    public class TipoDatoSencilloDAO : BaseModeloIdDAO
    {
        /// <summary>
        /// Nombre de la tabla
        /// </summary>
        public const string NOMBRE_TABLA = "tipo_dato_sencillo";

        /// <summary>
        /// Constante con el nombre de la columna id de la tabla
        /// </summary>
        public const string COLUMNA_ID = "id";

        /// <summary>
        /// Constante con el nombre de la columna nombre de la tabla
        /// </summary>
        public const string COLUMNA_NOMBRE = "nombre";

        /// <summary>
        /// Constante con el nombre del indice id de la tabla
        /// </summary>
        public const string INDICE_ID = "indice_tipo_dato_sencillo_id";

        /// <summary>
        /// Id 
        /// </summary>
        [Column(COLUMNA_ID), Indexed(INDICE_ID, 1, Unique = true)]
        public long? Id { get; set; }

        /// <summary>
        /// Nombre del tipo de dato sencillo
        /// </summary>
        [Column(COLUMNA_NOMBRE)]
        public string Nombre { get; set; }


        /// <summary>
        /// Constructor vacío del DAO
        /// </summary>
        public TipoDatoSencilloDAO()
        {

        }

        /// <summary>
        /// Transforma el objeto TipoDatoSencillo al DAO
        /// </summary>
        /// <param name="tipoDatoSencillo">TipoDatoSencillo</param>
        /// <returns>TipoDatoSencilloDAO</returns>
        public static TipoDatoSencilloDAO Parse(TipoDatoSencillo tipoDatoSencillo)
        {
            //Base de datos
            BaseDatosTipoDatoSencillo BDTipoDatoSencillo = new BaseDatosTipoDatoSencillo();

            //Id app del objeto
            long? idApp = tipoDatoSencillo.IdApp ?? BDTipoDatoSencillo.ObtenerIdApp(tipoDatoSencillo.Id.Value);

            //Id api
            long? id = tipoDatoSencillo.Id;

            //Nombre
            var nombre = tipoDatoSencillo.Nombre;

            //Objeto DAO a partir del objeto TipoDatoSencillo
            TipoDatoSencilloDAO tipoDatoSencilloDAO = new TipoDatoSencilloDAO
            {
                IdApp = idApp,
                Id = id,
                Nombre = nombre
            };

            // Reuses the known local key, or looks it up by API id so the unique index on id never
            // sees a duplicate insert. Id.Value is read only when IdApp is null; in that case a
            // missing API id throws InvalidOperationException.
            return tipoDatoSencilloDAO;
        }

        /// <summary>
        /// Crea un objeto con la información del DAO
        /// </summary>
        /// <returns>TipoDatoSencillo</returns>
        public TipoDatoSencillo ToObject()
        {
            //id del objeto
            var idApp = IdApp;

            //Id api
            var id = Id;

            //Nombre
            var nombre = Nombre;

            //Creación del objeto TipoDatoSencillo
            TipoDatoSencillo tipoDatoSencillo = new TipoDatoSencillo
            {
                IdApp = idApp,
                Id = id,
                Nombre = nombre,
            };

            // Returns the stored values unchanged, including IdApp, so the object keeps its row
            // identity when it is saved again.
            return tipoDatoSencillo;
        }
    }
}
