/*
 * Holds three id lists of OTs: new, updated and to remove.
 */
namespace RenleZa.Nucleo.Modelo.ot2;

public class ResultadoAsignacionOTs
{
    public List<long> ListaOTsNuevas { get; set; }
    public List<long> ListaOTsActualizadas { get; set; }
    public List<long> ListaOTsEliminar { get; set; }
}
