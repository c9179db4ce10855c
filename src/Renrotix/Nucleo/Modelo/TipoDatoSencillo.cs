/*
 * Represents a simple data type record. The constants give fixed id values 1 to 5, named for text,
 * number, date, boolean and enumerated types.
 */
namespace RenleZa.Nucleo.Modelo
{
    public class TipoDatoSencillo
    {
        public const long id_texto = 1;
        public const long id_numero = 2;
        public const long id_fecha = 3;
        public const long id_booleano = 4;
        public const long id_enumerado = 5;

        public long? Id { get; set; }
        public string Nombre { get; set; }

        public long? IdApp { get; set; }
        public bool EnLocal { get { return IdApp != null; } }
    }
}
