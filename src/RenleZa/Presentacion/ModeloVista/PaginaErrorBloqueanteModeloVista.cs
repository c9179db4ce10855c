/*
 * Holds the title, message, icon and optional button text and action that a blocking error page
 * binds to. Pressing the button awaits the async delegate passed to the five-argument constructor.
 * The three-argument constructor sets only the title, message and icon.
 */
using RenleZa.Nucleo.Elementos;
using System;
using System.Threading.Tasks;

namespace RenleZa.Presentacion.ModeloVista
{
    public class PaginaErrorBloqueanteModeloVista : BaseModeloVista
    {

        private string _TituloError;
        public string TituloError
        {
            get => _TituloError;
            set => SetValue(ref _TituloError, value);
        }
        private string _MensajeError;
        public string MensajeError
        {
            get => _MensajeError;
            set => SetValue(ref _MensajeError, value);
        }

        private string _TextoBoton;
        public string TextoBoton
        {
            get => _TextoBoton;
            set => SetValue(ref _TextoBoton, value);
        }

        private string _Icono;
        public string Icono
        {
            get => _Icono;
            set => SetValue(ref _Icono, value);
        }

        /// <summary>
        /// Async action run by BotonPulsado; it is set only through the five-argument constructor.
        /// </summary>
        private Func<Task> CommandButton;


        /// <summary>
        /// The getter creates a new AsyncCommand on each read, each wrapping BotonPulsado.
        /// </summary>
        public IAsyncCommand CommandBoton => new AsyncCommand(BotonPulsado);

        public PaginaErrorBloqueanteModeloVista(String tituloError, string mensajeError, string icono)
        {
            TituloError = tituloError;
            MensajeError = mensajeError;
            Icono = icono;
        }
        public PaginaErrorBloqueanteModeloVista(String tituloError, string mensajeError, string icono, Func<Task> commandButton, string textoBoton)
        {
            TituloError = tituloError;
            MensajeError = mensajeError;
            Icono = icono;
            CommandButton = commandButton;
            TextoBoton = textoBoton;
        }

        /// <summary>
        /// Returns false for every back press, whatever state the page is in.
        /// </summary>
        public override bool OnBackButtonPressed()
        {
            return false;
        }

        public async Task BotonPulsado()
        {
            // The button's work is awaited here, so the command's task completes only when the
            // supplied action completes.
            await CommandButton.Invoke();
        }


    }
}
