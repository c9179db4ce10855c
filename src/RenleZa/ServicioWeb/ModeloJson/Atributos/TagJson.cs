using RenleZa.Nucleo.Modelo;
using RenleZa.Nucleo.Modelo.Atributos;
using System.Collections.Generic;

namespace RenleZa.ServicioWeb.ModeloJson.Atributos
{
    /// <summary>
    /// Modelo que representa la respuesta JSON de un Tag.
    /// </summary>
    public class TagJson : Dictionary<string, string>
    {

		#region Constructores

		/// <summary>
		/// The tag arrives as a free set of key/value pairs, so the JSON object deserialises
		/// straight into this dictionary.
		/// </summary>
		public TagJson()
        {
        }

		#endregion

		#region Public Methods

		/// <summary>
		/// Tag is built from this dictionary itself, with the same keys and values.
		/// </summary>
		public Tag ToObject()
		{
			return new Tag(this);
		}

		#endregion

	}
}
