using RenleZa.Nucleo.Modelo;
using RenleZa.Persistencia.BaseDatos;
using SQLite;

namespace RenleZa.Persistencia.ModeloDAO
{
    /// <summary>
    /// Clase que registra objetos del tipo ValorTipoDato.cs en la tabla valor_tipo_dato de 
    /// SQLite local del dispositivo
    /// </summary>
    [Table(NOMBRE_TABLA)]
    public class ValorTipoDatoDAO : BaseModeloIdDAO
    {
        /// <summary>
        /// Nombre de la tabla
        /// </summary>
        public const string NOMBRE_TABLA = "valor_tipo_dato";

        /// <summary>
        /// Constante con el nombre de la columna id de la tabla
        /// </summary>
        public const string COLUMNA_ID = "id";

        /// <summary>
        /// Constante con el nombre de la columna nombre de la tabla
        /// </summary>
        public const string COLUMNA_NOMBRE = "nombre";

        /// <summary>
        /// Constante con el nombre de la columna idTipoDato de la tabla
        /// </summary>
        public const string COLUMNA_ID_TIPO_DATO = "id_tipo_dato";

        /// <summary>
        /// Constante con el nombre del indice id de la tabla
        /// </summary>
        public const string INDICE_ID = "indice_valor_tipo_dato_id";

        /// <summary>
        /// Id
        /// </summary>
        [Column(COLUMNA_ID), Indexed(INDICE_ID, 1, Unique = true)]
        public long? Id { get; set; }

        /// <summary>
        /// Nombre del valor del tipo de dato
        /// </summary>
        [Column(COLUMNA_NOMBRE)]
        public string Nombre { get; set; }

        /// <summary>
        /// Id del tipo de dato en la api
        /// </summary>
        [Column(COLUMNA_ID_TIPO_DATO)]
        public long? IdTipoDato { get; set; }


        /// <summary>
        /// Constructor vacío del DAO
        /// </summary>
        public ValorTipoDatoDAO()
        {

        }

        /// <summary>
        /// Transforma el objeto ValorTipoDato al DAO
        /// </summary>
        /// <param name="valorTipoDato">ValorTipoDato</param>
        /// <returns>ValorTipoDatoDAO</returns>
        public static ValorTipoDatoDAO Parse(ValorTipoDato valorTipoDato)
        {
            //Base de datos
            BaseDatosValorTipoDato BDValorTipoDato = new BaseDatosValorTipoDato();

            //Id app del objeto
            long? idApp = valorTipoDato.IdApp ?? BDValorTipoDato.ObtenerIdApp(valorTipoDato.Id.Value);

            //Id api
            long? id = valorTipoDato.Id;

            //Nombre
            var nombre = valorTipoDato.Nombre;

            //Id tipo de dato
            var idTipoDato = valorTipoDato.IdTipoDato;

            //Objeto DAO a partir del objeto ValorTipoDato
            ValorTipoDatoDAO valorTipoDatoDAO = new ValorTipoDatoDAO
            {
                IdApp = idApp,
                Id = id,
                Nombre = nombre,
                IdTipoDato = idTipoDato
            };

            // Reuses the local key, or looks it up by API id when it is missing. Id.Value throws
            // InvalidOperationException when both ids are null. IdTipoDato holds the API id of the
            // parent data type, not its local key.
            return valorTipoDatoDAO;
        }

        /// <summary>
        /// Crea un objeto con la información del DAO
        /// </summary>
        /// <returns>ValorTipoDato</returns>
        public ValorTipoDato ToObject()
        {
            //id del objeto
            var idApp = IdApp;

            //Id api
            var id = Id;

            //Nombre
            var nombre = Nombre;

            //Id tipo de dato
            var idTipoDato = IdTipoDato;

            //Creación del objeto ValorTipoDato
            ValorTipoDato valorTipoDato = new ValorTipoDato
            {
                IdApp = idApp,
                Id = id,
                Nombre = nombre,
                IdTipoDato = idTipoDato
            };

            // Copies every column back, including the local key, so a later Parse of the returned
            // object skips the lookup.
            return valorTipoDato;
        }
    }
}
