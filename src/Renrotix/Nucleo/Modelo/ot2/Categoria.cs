/*
 * Defines a category with an id and a name, and three shared instances with ids 1 to 3. Their
 * names come from Traductor.Traducir when the class is first initialised, so a later change of
 * language does not update them.
 */
using RenleZa.Recursos.Diccionario;

namespace RenleZa.Nucleo.Modelo.ot2
{
	public class Categoria
	{
		public long? Id { get; set; }
		public string Nombre { get; set; }

		public Categoria()
		{
		}

		public static Categoria Correctivo = new Categoria
		{
			Id = 1,
			Nombre = Traductor.Traducir("categoria.correctivo")
		};

		public static Categoria Preventivo = new Categoria
		{
			Id = 2,
			Nombre = Traductor.Traducir("categoria.preventivo")
		};

		public static Categoria Servicios = new Categoria
		{
			Id = 3,
			Nombre = Traductor.Traducir("categoria.servicios")
		};

	}
}
