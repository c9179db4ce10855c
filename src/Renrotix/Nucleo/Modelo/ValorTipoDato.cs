/*
 * Represents a data type value record that refers to its data type through IdTipoDato; EnLocal
 * becomes true once IdApp is set.
 */
namespace RenleZa.Nucleo.Modelo
{
    public class ValorTipoDato
    {
        public long? Id { get; set; }
        public string Nombre { get; set; }
        public long? IdTipoDato { get; set; }

        public long? IdApp { get; set; }
        public bool EnLocal { get { return IdApp != null; } }

    }
}
