/*
 * Contract with a single operation that clears stored cookies.
 */
namespace RenleZa.Nucleo.Implementaciones
{
    public interface ICookies
    {
        void Clear();
    }
}
