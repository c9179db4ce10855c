/*
 * Data holder for one option of an enumerated free attribute.
 */
namespace Renrotix.Nucleo.Modelo.AtributosLibres;

public class ValorEnumeradoAtributoLibre
{
    public long? IdApp { get; set; }
    public long? Id { get; set; }
    public string Valor { get; set; }
    public long? Orden { get; set; }

    public long? IdTipoDato { get; set; }


    /// <summary>
    /// Builds a new placeholder on each call, with Id and Orden -1, Valor a single space and the
    /// other properties null.
    /// </summary>
    public static ValorEnumeradoAtributoLibre OpcicioNull { get { return new ValorEnumeradoAtributoLibre() { Id = -1, Valor = " ", Orden = -1 }; } }
}
