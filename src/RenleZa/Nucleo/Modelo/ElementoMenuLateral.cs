using System;

namespace RenleZa.Nucleo.Modelo
{
    /// <summary>
    /// Elemento del menú lateral
    /// </summary>
    public class ElementoMenuLateral
    {
        /// <summary>
        /// Fixed ids of the built-in entries. Id is the only identifying value an entry carries, so
        /// a new entry needs an id distinct from these.
        /// </summary>
        public const long ID_CONTACTO = 0;
        public const long ID_ACERCA_DE = 1;
        public const long ID_LOGOUT = 2;
        public const long ID_REGISTRO_LOG = 3;
        public const long ID_CAMBIAR_PASSWORD = 4;
        public const long ID_MIS_SOLICITUDES = 41;

        /// <summary>
        /// Id del elemento
        /// </summary>
        public long Id { get; set; } = 0;
        /// <summary>
        /// Icono del elemento
        /// </summary>
        public string Icono { get; set; }
        /// <summary>
        /// TagTitulo del elemento. El titulo será su traducción
        /// </summary>
        public string TagTitulo { get; set; }

        /// <summary>
        /// tagTitulo is a translation tag, not display text. The visible title is its translation.
        /// </summary>
        public ElementoMenuLateral(long id, string icono, string tagTitulo)
        {
            Id = id;
            Icono = icono;
            TagTitulo = tagTitulo;
        }
    }

    /// <summary>
    /// Elemento del menú por url
    /// </summary>
    public class ElementoMenuLateralUrl : ElementoMenuLateral
    {
        /// <summary>
        /// Url a la que lleva el elemento
        /// </summary>
        public string Url { get; set; }
        /// <summary>
        /// titulo is passed on as the base TagTitulo, so it must also be a translation tag.
        /// </summary>
        public ElementoMenuLateralUrl(long id, string icono, string titulo, string url) : base(id, icono, titulo)
        {
            Url = url;
        }
    }

    /// <summary>
    /// Elemento del menú por página
    /// </summary>
    public class ElementoMenuLateralPagina : ElementoMenuLateral
    {
        /// <summary>
        /// Página a lanzar
        /// </summary>
        public Type Pagina { get; set; }
        /// <summary>
        /// true - navega a la página pasada
        /// false - hace un push de la página pasada
        /// </summary>
        public bool NavegarPagina { get; set; }
        public object[] Parametros;

        /// <summary>
        /// With no trailing arguments, params gives an empty array, not null. Only an explicit null
        /// leaves Parametros null.
        /// </summary>
        public ElementoMenuLateralPagina(long id, string icono, string titulo, Type pagina, bool navegarPagina, params object[] parametros) : base(id, icono, titulo)
        {         
            Pagina = pagina;
            NavegarPagina = navegarPagina;
            Parametros = parametros;
        }
    }

    public class ElementoMenuLateralPopup : ElementoMenuLateral
    {
        /// <summary>
        /// Página a lanzar
        /// </summary>
        public Type Pagina { get; set; }
        public object[] Parametros;

        /// <summary>
        /// Same params rule as the page entry: omitted arguments give an empty array.
        /// </summary>
        public ElementoMenuLateralPopup(long id, string icono, string titulo, Type pagina, params object[] parametros) : base(id, icono, titulo)
        {
            Pagina = pagina;
            Parametros = parametros;
        }
    }

    public class ElementoMenuLateralAccion : ElementoMenuLateral
    {
        /// <summary>
        /// Acción a ejecutar
        /// </summary>
        public Action Accion { get; set; }

        /// <summary>
        /// Accion is stored as given, and nothing here rejects null.
        /// </summary>
        public ElementoMenuLateralAccion(long id, string icono, string titulo, Action accion) : base(id, icono, titulo)
        {
            Accion = accion;
        }
    }
}
