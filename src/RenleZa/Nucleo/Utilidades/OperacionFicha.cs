/*
 * The four Ficha operation values have no explicit numbers, so they take 0 to 3 in declared order.
 */
namespace RenleZa.Nucleo.Utilidades
{
    public enum OperacionFicha
    {
        Alta,
        Modificacion,
        Consulta,
        ENTRADA
    }
}
