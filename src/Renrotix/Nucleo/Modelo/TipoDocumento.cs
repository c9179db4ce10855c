/*
 * Represents a document type record with a name and a recursive name; EnLocal becomes true once
 * IdApp is set.
 */
namespace Renrotix.Nucleo.Modelo
{
    public class TipoDocumento
    {
        public long? Id { get; set; }
        public string Nombre { get; set; }
        public string NombreRecursivo { get; set; }

        public long? IdApp { get; set; }
        public bool EnLocal { get { return IdApp != null; } }
    }
}
