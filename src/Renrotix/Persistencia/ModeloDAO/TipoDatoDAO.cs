using RenleZa.Nucleo.Modelo;
using RenleZa.Persistencia.BaseDatos;
using SQLite;

namespace RenleZa.Persistencia.ModeloDAO
{
    /// <summary>
    /// Clase que registra objetos del tipo TipoDato.cs en la tabla tipo_dato de 
    /// SQLite local del dispositivo
    /// </summary>
    [Table(NOMBRE_TABLA)]
    public class TipoDatoDAO : BaseModeloIdDAO
    {
        /// <summary>
        /// Nombre de la tabla
        /// </summary>
        public const string NOMBRE_TABLA = "tipo_dato";

        /// <summary>
        /// Constante con el nombre de la columna id de la tabla
        /// </summary>
        public const string COLUMNA_ID = "id";

        /// <summary>
        /// Constante con el nombre de la columna nombre de la tabla
        /// </summary>
        public const string COLUMNA_NOMBRE = "nombre";

        /// <summary>
        /// Constante con el nombre de la columna idTipoDatoSencillo de la tabla
        /// </summary>
        public const string COLUMNA_ID_TIPO_DATO_SENCILLO = "id_tipo_dato_sencillo";

        /// <summary>
        /// Constante con el nombre del indice id de la tabla
        /// </summary>
        public const string INDICE_ID = "indice_tipo_dato_id";

        /// <summary>
        /// Id
        /// </summary>
        [Column(COLUMNA_ID), Indexed(INDICE_ID, 1, Unique = true)]
        public long? Id { get; set; }

        /// <summary>
        /// Nombre del tipo de dato
        /// </summary>
        [Column(COLUMNA_NOMBRE)]
        public string Nombre { get; set; }

        /// <summary>
        /// Id del tipo de dato sencillo en la api
        /// </summary>
        [Column(COLUMNA_ID_TIPO_DATO_SENCILLO)]
        public long? IdTipoDatoSencillo { get; set; }


        /// <summary>
        /// Constructor vacío del DAO
        /// </summary>
        public TipoDatoDAO()
        {

        }

        /// <summary>
        /// Transforma el objeto TipoDato al DAO
        /// </summary>
        /// <param name="tipoDato">TipoDato</param>
        /// <returns>TipoDatoDAO</returns>
        public static TipoDatoDAO Parse(TipoDato tipoDato)
        {
            //Base de datos
            BaseDatosTipoDato BDTipoDato = new BaseDatosTipoDato();

            //Id app del objeto
            long? idApp = tipoDato.IdApp ?? BDTipoDato.ObtenerIdApp(tipoDato.Id.Value);

            //Id api
            long? id = tipoDato.Id;

            //Nombre
            var nombre = tipoDato.Nombre;

            //Id tipo dato sencillo
            var idTipoDatoSencillo = tipoDato.IdTipoDatoSencillo;

            //Objeto DAO a partir del objeto TipoDato
            TipoDatoDAO tipoDatoDAO = new TipoDatoDAO
            {
                IdApp = idApp,
                Id = id,
                Nombre = nombre,
                IdTipoDatoSencillo = idTipoDatoSencillo
            };

            // The stored local key is reused, or looked up by the API id when the object has none,
            // so a type that is already stored updates its row. Id.Value is read only when IdApp
            // is null, so in that case the object must carry an API id or
            // InvalidOperationException is thrown. IdTipoDatoSencillo is copied as the referenced
            // API id, not a local key.
            return tipoDatoDAO;
        }

        /// <summary>
        /// Crea un objeto con la información del DAO
        /// </summary>
        /// <returns>TipoDato</returns>
        public TipoDato ToObject()
        {
            //id del objeto
            var idApp = IdApp;

            //Id api
            var id = Id;

            //Nombre
            var nombre = Nombre;

            //Id tipo dato sencillo
            var idTipoDatoSencillo = IdTipoDatoSencillo;

            //Creación del objeto TipoDato
            TipoDato tipoDato = new TipoDato
            {
                IdApp = idApp,
                Id = id,
                Nombre = nombre,
                IdTipoDatoSencillo = idTipoDatoSencillo
            };

            // Copies every column back, including the local key, so a later Parse of the returned
            // object skips the lookup by API id.
            return tipoDato;
        }
    }
}
