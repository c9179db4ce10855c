/*
 * Plain option record holding an id, name, reference and order; OpcicioNull builds a new blank
 * entry with id and order -1 on each read.
 */
namespace RenleZa.Nucleo.Modelo.Atributos.Enumerado
{
    public class ValorEnumerado
    {
        public long? Id { get; set; }
        public string Nombre { get; set; }
        public string Referencia { get; set; }
        public long? Orden { get; set; }


        public ValorEnumerado() { }

        public ValorEnumerado(long? id, string nombre, string referencia, long? orden)
        {
            Id = id;
            Nombre = nombre;
            Referencia = referencia;
            Orden = orden;
        }


        public static ValorEnumerado OpcicioNull
        {
            get { return new ValorEnumerado(-1, " ", " ", -1); }
        }


    }
}
