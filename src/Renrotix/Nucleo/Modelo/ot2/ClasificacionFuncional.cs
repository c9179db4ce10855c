/*
 * Represents a functional classification whose NombreRecursivo falls back to Nombre while no
 * recursive name is set.
 */
using System;


namespace RenleZa.Nucleo.Modelo.ot2
{
	public class ClasificacionFuncional
	{
		public Int64? Id { get; set; }
		public string Nombre { get; set; }
		private string _NombreRecursivo;
		public string NombreRecursivo { get { return this._NombreRecursivo ?? this.Nombre; } set { this._NombreRecursivo = value; } }
	}
}
