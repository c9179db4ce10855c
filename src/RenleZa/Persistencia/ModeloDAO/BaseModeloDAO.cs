/*
 * Empty base class at the root of the row types; BaseModeloIdDAO derives from it.
 */
namespace RenleZa.Persistencia.ModeloDAO
{
    public class BaseModeloDAO
    {
        public BaseModeloDAO()
        {
        }
    }
}
