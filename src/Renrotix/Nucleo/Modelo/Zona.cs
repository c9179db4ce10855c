/*
 * Represents a zone record that refers to a space through IdEspacio. The constructors set only the
 * id, the name and, optionally, the reference.
 */
using System;

namespace Renrotix.Nucleo.Modelo
{
	public class Zona
	{
		public long? Id { get; set; }
		public string Nombre { get; set; }
		public string NombreIdentificador { get; set; }
		public string Referencia { get; set; }
		/// <summary>
		/// Int64? is the same type as the long? used for the other ids.
		/// </summary>
		public Int64? IdEspacio { get; set; }

		public long? IdApp { get; set; }
		public bool EnLocal { get { return IdApp != null; } }

		public Zona() { }

		public Zona(Int64? id, string nombre)
		{
			this.Id = id;
			this.Nombre = nombre;
		}
		public Zona(Int64? id, string nombre, string referencia)
		{
			this.Id = id;
			this.Nombre = nombre;
			this.Referencia = referencia;
		}
	}
}
