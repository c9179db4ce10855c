/*
 * Form modes: create (Alta), edit (Modificacion) or view (Consulta).
 */
namespace Renrotix.Nucleo.Utilidades;

public enum OperacionFicha
{
    Alta,
    Modificacion,
    Consulta,
}
