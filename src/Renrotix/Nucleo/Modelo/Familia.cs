/*
 * Represents a family record whose recursive name falls back to its plain name when none is set.
 */
namespace Renrotix.Nucleo.Modelo
{
	public class Familia
	{
		public long? Id { get; set; }
		public string Nombre { get; set; }
		private string _NombreRecursivo;
		/// <summary>
		/// Reads return Nombre while the backing field is null, and assigning null brings that
		/// fallback back. For example, Nombre "Bombas" with no recursive name reads as "Bombas".
		/// </summary>
		public string NombreRecursivo { get { return this._NombreRecursivo ?? this.Nombre; } set { this._NombreRecursivo = value; } }
		public long? IdApp { get; set; }
		public bool EnLocal { get { return IdApp != null; } }

		public Familia()
		{

		}

		public Familia(long? id, string nombre, string nombreRecursivo)
		{
			Id = id;
			Nombre = nombre;
			NombreRecursivo = nombreRecursivo;
		}
	}
}
