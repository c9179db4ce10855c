/*
 * Represents a data type record that refers to a simple type through IdTipoDatoSencillo; EnLocal
 * becomes true once IdApp is set.
 */
namespace RenleZa.Nucleo.Modelo
{
    public class TipoDato
    {
        public long? Id { get; set; }
        public string Nombre { get; set; }
        public long? IdTipoDatoSencillo { get; set; }

        public long? IdApp { get; set; }
        public bool EnLocal { get { return IdApp != null; } }
    }
}
