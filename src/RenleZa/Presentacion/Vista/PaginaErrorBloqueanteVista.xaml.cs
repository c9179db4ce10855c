/*
 * A page whose two constructors pass an error title, message and icon, plus optionally an async
 * button action and its label, to the generic base page, then build the XAML layout.
 */
using RenleZa.Presentacion.ModeloVista;

namespace RenleZa.Presentacion.Vista
{
    public partial class PaginaErrorBloqueanteVista : BaseContentPage<PaginaErrorBloqueanteModeloVista>
    {
        public PaginaErrorBloqueanteVista(string tituloError, string mensajeError, string icono) : base(tituloError, mensajeError, icono)
        {
            InitializeComponent();
        }

        /// <summary>
        /// This overload is for errors that offer a button; the caller supplies the asynchronous
        /// action the button runs and the text it shows.
        /// </summary>
        public PaginaErrorBloqueanteVista(string tituloError, string mensajeError, string icono, Func<Task> commandButton, string textoBoton) : base(tituloError, mensajeError, icono, commandButton, textoBoton)
        {
            InitializeComponent();
        }
    }
}
