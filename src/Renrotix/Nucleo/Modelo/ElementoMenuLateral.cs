/*
 * Models side-menu entries. The base class holds an id, an icon and a title tag, and each subclass
 * adds what selecting the entry means: a URL, a page type with arguments, a popup page type, or a
 * delegate to run. Code that handles the menu must check the concrete subclass to know which of
 * these is present.
 */
using System;

namespace Renrotix.Nucleo.Modelo
{
	public class ElementoMenuLateral
	{
		/// <summary>
		/// These are fixed ids for built-in entries. Nothing in these classes checks that an
		/// entry's id is unique.
		/// </summary>
		public const long ID_CONTACTO = 0;

		public const long ID_ACERCA_DE = 1;

		public const long ID_LOGOUT = 2;

		public const long ID_REGISTRO_LOG = 3;
		public const long ID_CAMBIAR_PASSWORD = 4;

		public const long ID_PREFERENCIAS = 14;

		public long Id { get; set; }
		public string Icono { get; set; }
		public string TagTitulo { get; set; }
		
		public ElementoMenuLateral(long id, string icono, string tagTitulo)
		{
			this.Id = id;
			this.Icono = icono;
			this.TagTitulo = tagTitulo;
		}
	}

	public class ElementoMenuLateralUrl : ElementoMenuLateral
	{
		public string Url { get; set; }

		public ElementoMenuLateralUrl(long id, string icono, string titulo, string url) : base(id, icono, titulo)
		{
			this.Url = url;
		}
	}

	public class ElementoMenuLateralPagina : ElementoMenuLateral
	{
		public Type Pagina { get; set; }
		public bool NavegarPagina { get; set; }

		/// <summary>
		/// Parametros is a public field, not a property, in both page subclasses.
		/// </summary>
		public object[] Parametros;

		/// <summary>
		/// Because parametros is a params array, a call with no extra arguments stores an empty
		/// array rather than null.
		/// </summary>
		public ElementoMenuLateralPagina(long id, string icono, string titulo, Type pagina, bool navegarPagina, params object[] parametros) : base(id, icono, titulo)
		{
			this.Pagina = pagina;
			this.NavegarPagina = navegarPagina;
			this.Parametros = parametros;
		}
	}

	public class ElementoMenuLateralPopup : ElementoMenuLateral
	{
		public Type Pagina { get; set; }

		public object[] Parametros;

		public ElementoMenuLateralPopup(long id, string icono, string titulo, Type pagina, params object[] parametros) : base(id, icono, titulo)
		{
			this.Pagina = pagina;
			this.Parametros = parametros;
		}
	}

	public class ElementoMenuLateralAccion : ElementoMenuLateral
	{
		public Action Accion { get; set; }

		/// <summary>
		/// The delegate is stored as given; passing null is not rejected here.
		/// </summary>
		public ElementoMenuLateralAccion(long id, string icono, string titulo, Action accion) : base(id, icono, titulo)
		{
			this.Accion = accion;
		}
	}
}
