namespace RenleZa.Nucleo.Modelo.AtributosLibres
{
    /// <summary>
    /// Modelo de los datos de los valores de un atributo libre enumerado.
    /// </summary>
    public class ValorEnumeradoAtributoLibre
    {

        public long? IdApp { get; set; } = null;

        /// <summary>
        /// Id del valor enumerado en el servidor
        /// </summary>
        public long? Id { get; set; }

        /// <summary>
        /// Nombre del valor
        /// </summary>
        public string Valor { get; set; }
        /// <summary>
        /// Orden del valor dentro de los demas valor
        /// </summary>
        public long? Orden { get; set; }
        /// <summary>
        /// Id del tipo de dato sencillo en el servidor
        /// </summary>
        public long? IdTipoDato { get; set; }

        public static ValorEnumeradoAtributoLibre OpcicioNull
        {
            // Builds a new instance on every access, with Id -1 and Orden -1; IdApp and IdTipoDato
            // stay null. Compare it by Id, since no two instances are the same reference.
            get { return new ValorEnumeradoAtributoLibre { Id = -1, Valor = " ", Orden = -1 }; }

        }
    }
}
