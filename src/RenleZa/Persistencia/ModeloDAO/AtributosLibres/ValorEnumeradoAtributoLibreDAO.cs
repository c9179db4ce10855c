/*
 * Maps an enumerated value of a free attribute between the ValorEnumeradoAtributoLibre model and
 * the valor_enumerado_atributo_libre table. Each row holds a Valor, an Orden and the IdTipoDato it
 * belongs to. AtributoLibreDAO.ToObject reads these rows through ObtenerPorIdTipoDato.
 */
using RenleZa.Persistencia.BaseDatos.AtributosLibres;
using RenleZa.Nucleo.Modelo.AtributosLibres;
using SQLite;

namespace RenleZa.Persistencia.ModeloDAO.AtributosLibres
{
    [Table(NOMBRE_TABLA)]
    public class ValorEnumeradoAtributoLibreDAO : BaseModeloIdDAO
    {
        public const String NOMBRE_TABLA = "valor_enumerado_atributo_libre";

        public const String COLUMNA_ID = "id";
        public const String COLUMNA_VALOR = "valor";
        public const String COLUMNA_ORDEN = "orden";
        public const String COLUMNA_ID_TIPO_DATO = "id_tipo_dato";
        public const String INDICE_ID = "indice_valor_enumerado_atributo_libre_id";

        /// <summary>
        /// Unique index on Id, separate from the inherited IdApp primary key.
        /// </summary>
        [Column(COLUMNA_ID), Indexed(INDICE_ID, 1, Unique = true)]
        public long? Id { get; set; }

        [Column(COLUMNA_VALOR)]
        public String? Valor { get; set; }

        [Column(COLUMNA_ORDEN)]
        public long? Orden { get; set; }

        /// <summary>
        /// Links the value to a data type; this is the key that AtributoLibreDAO passes to
        /// ObtenerPorIdTipoDato.
        /// </summary>
        [Column(COLUMNA_ID_TIPO_DATO)]
        public long? IdTipoDato { get; set; }

        public ValorEnumeradoAtributoLibreDAO() : base()
        {
        }

        public static ValorEnumeradoAtributoLibreDAO Parse(ValorEnumeradoAtributoLibre valorEnumeradoAtributoLibre)
        {
            BaseDatosValorEnumeradoAtributoLibre baseDatosValorEnumeradoAtributoLibre = new();

            // Keeps the model's IdApp when it is set; otherwise asks the database for the IdApp
            // stored against the model's Id, so for IdApp null and Id 5 the result is
            // ObtenerIdApp(5).
            long? idApp = valorEnumeradoAtributoLibre.IdApp ?? baseDatosValorEnumeradoAtributoLibre.ObtenerIdApp(valorEnumeradoAtributoLibre.Id);
            long? id = valorEnumeradoAtributoLibre.Id;
            String? valor = valorEnumeradoAtributoLibre.Valor;
            long? orden = valorEnumeradoAtributoLibre.Orden;
            long? idTipoDato = valorEnumeradoAtributoLibre.IdTipoDato;

            return new ValorEnumeradoAtributoLibreDAO()
            {
                IdApp = idApp,
                Id = id,
                Valor = valor,
                Orden = orden,
                IdTipoDato = idTipoDato
            };
        }

        /// <summary>
        /// Copies the five columns back into a new model with no lookups or conversions.
        /// </summary>
        public ValorEnumeradoAtributoLibre ToObject()
        {
            long? idApp = IdApp;
            long? id = Id;
            String? valor = Valor;
            long? orden = Orden;
            long? idTipoDato = IdTipoDato;

            return new ValorEnumeradoAtributoLibre()
            {
                IdApp = idApp,
                Id = id,
                Valor = valor,
                Orden = orden,
                IdTipoDato = idTipoDato
            };
        }
    }
}
