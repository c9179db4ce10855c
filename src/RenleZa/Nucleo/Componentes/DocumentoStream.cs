/*
 * Bundles an open stream with its path, extension and name.
 */
namespace RenleZa.Nucleo.Componentes
{
    public class DocumentoStream
    {
        public Stream Stream;
        public string Path;
        public string Extension;
        public string Nombre;
    }
}
