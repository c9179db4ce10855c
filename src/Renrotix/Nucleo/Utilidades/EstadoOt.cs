/*
 * OT states as explicit ints, from 0 (Vacio) to 8 (Cumplimentada).
 */
namespace RenleZa.Nucleo.Utilidades;

public enum EstadoOt: int
{
    Vacio = 0,
    Pendiente = 1,
    Ejecucion = 2,
    Parada = 3,
    Finalizada = 4,
    Anulada = 5,
    Cerrada = 6,
    Elaboracion = 7,
    Cumplimentada = 8
}
