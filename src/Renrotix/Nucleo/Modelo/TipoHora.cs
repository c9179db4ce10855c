/*
 * Represents an hour type record with a name and a description; EnLocal becomes true once IdApp is
 * set.
 */
namespace Renrotix.Nucleo.Modelo
{
    public class TipoHora
    {
        public long? Id { get; set; }
        public string Nombre { get; set; }
        public string Descripcion { get; set; }

        public long? IdApp { get; set; }
        public bool EnLocal { get { return IdApp != null; } }
    }
}
