/*
 * Represents a space record with an optional parent id, coordinates and image id. The constructors
 * set only the id, the name and, optionally, the reference, leaving the other properties null or
 * false.
 */
namespace Renrotix.Nucleo.Modelo
{
	public class Espacio
	{
		public long? Id { get; set; }
		public long? IdPadre { get; set; }
		public string Nombre { get; set; }
		public string NombreIdentificador { get; set; }
		public string Referencia { get; set; }
		public string Direccion { get; set; }
		public double? CoordenadaX { get; set; }
		public double? CoordenadaY { get; set; }
		public long? IdImagen { get; set; }
		/// <summary>
		/// TieneHijos is a stored flag; nothing here computes it from other records.
		/// </summary>
		public bool TieneHijos { get; set; }

		public long? IdApp { get; set; }
		public bool EnLocal { get { return IdApp != null; } }

		public Espacio()
		{
		}

		public Espacio(long? id, string nombre)
		{
			this.Id = id;
			this.Nombre = nombre;
		}

		public Espacio(long? id, string nombre, string referencia)
		{
			this.Id = id;
			this.Nombre = nombre;
			this.Referencia = referencia;
		}
	}
}
