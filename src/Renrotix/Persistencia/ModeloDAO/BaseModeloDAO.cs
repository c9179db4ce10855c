/*
 * Empty base class with no members; BaseModeloIdDAO derives from it and adds the shared IdApp key.
 */
namespace Renrotix.Persistencia.ModeloDAO
{
    public class BaseModeloDAO
    {
    }
}
