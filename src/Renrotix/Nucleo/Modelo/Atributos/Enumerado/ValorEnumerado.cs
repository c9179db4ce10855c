/*
 * Data holder for one enumerated value: id, name, reference and sort order.
 */
namespace Renrotix.Nucleo.Modelo.Atributos.Enumerado;

public class ValorEnumerado
{
    public long? Id { get; set; }
    public string Nombre { get; set; }
    public string Referencia { get; set; }
    public long? Orden { get; set; }

    public ValorEnumerado() { }

    public ValorEnumerado(long? id, string nombre, string referencia, long? orden)
    {
        Id = id;
        Nombre = nombre;
        Referencia = referencia;
        Orden = orden;
    }

    /// <summary>
    /// Builds a new placeholder on each call, with id and order -1 and name and reference a single
    /// space.
    /// </summary>
    public static ValorEnumerado OpcicioNull { get { return new ValorEnumerado(-1, " ", " ", -1); } }
}
