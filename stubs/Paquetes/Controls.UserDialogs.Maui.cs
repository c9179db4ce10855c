// Stands in for the package Controls.UserDialogs.Maui: alerts, confirmations, toasts and the
// loading indicator. Only the members the program calls. The host sets UserDialogs.Instance.
using Microsoft.Maui.Graphics;

namespace Controls.UserDialogs.Maui
{
    public enum MaskType
    {
        Black,
        Clear,
        Gradient
    }

    /// <summary>
    /// A loading indicator on screen; disposing it hides it.
    /// </summary>
    public interface IHudDialog : IDisposable
    {
    }

    public interface IUserDialogs
    {
        Task AlertAsync(string message, string title = null, string okText = null);
        void Alert(string message, string title = null, string okText = null);
        void ShowToast(string message);
        Task<bool> ConfirmAsync(ConfirmConfig config);
        IHudDialog Loading(string message = null, Action onCancel = null, bool show = true, MaskType? maskType = null);
        void ShowLoading(string message = null, MaskType? maskType = null);
        void HideHud();
    }

    public static class UserDialogs
    {
        /// <summary>
        /// The dialogs in use. By default they are written to the console.
        /// </summary>
        public static IUserDialogs Instance { get; set; } = new UserDialogsConsola();
    }

    public class ConfirmConfig
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public string OkText { get; set; }
        public string CancelText { get; set; }
        public Color PositiveButtonTextColor { get; set; }
        public Color NegativeButtonTextColor { get; set; }

        public ConfirmConfig SetTitle(string title)
        {
            Title = title;
            return this;
        }

        public ConfirmConfig SetMessage(string message)
        {
            Message = message;
            return this;
        }

        public ConfirmConfig SetOkText(string okText)
        {
            OkText = okText;
            return this;
        }

        public ConfirmConfig SetCancelText(string cancelText)
        {
            CancelText = cancelText;
            return this;
        }
    }

    /// <summary>
    /// Writes every dialog to the console. A confirmation prints its question and answers no.
    /// </summary>
    public class UserDialogsConsola : IUserDialogs
    {
        public Task AlertAsync(string message, string title = null, string okText = null)
        {
            // The task is already complete when it is returned, and okText is never shown. The
            // package's AlertAsync completes only once the user dismisses the alert.
            Alert(message, title, okText);
            return Task.CompletedTask;
        }

        public void Alert(string message, string title = null, string okText = null)
        {
            Console.Out.WriteLine(string.IsNullOrEmpty(title) ? $"[Alerta] {message}" : $"[Alerta] {title}: {message}");
        }

        public void ShowToast(string message)
        {
            Console.Out.WriteLine($"[Aviso] {message}");
        }

        public Task<bool> ConfirmAsync(ConfirmConfig config)
        {
            Console.Out.WriteLine(string.IsNullOrEmpty(config.Title)
                ? $"[Pregunta] {config.Message} ({config.OkText}/{config.CancelText}) -> {config.CancelText}"
                : $"[Pregunta] {config.Title}: {config.Message} ({config.OkText}/{config.CancelText}) -> {config.CancelText}");
            return Task.FromResult(false);
        }

        /// <summary>
        /// onCancel and maskType go unused here, so this indicator cannot be cancelled. The
        /// package's indicator can offer a cancel and masks the screen by mask type.
        /// </summary>
        public IHudDialog Loading(string message = null, Action onCancel = null, bool show = true, MaskType? maskType = null)
        {
            var dialogo = new CargandoConsola(message);
            if (show)
            {
                dialogo.Mostrar();
            }
            return dialogo;
        }

        public void ShowLoading(string message = null, MaskType? maskType = null)
        {
            Console.Out.WriteLine($"[Cargando] {message}");
        }

        /// <summary>
        /// HideHud only prints here and leaves a dialog from Loading unchanged, so disposing that
        /// dialog later still prints its own end. In the package, HideHud hides whatever indicator
        /// is showing.
        /// </summary>
        public void HideHud()
        {
            Console.Out.WriteLine("[Cargando] fin");
        }

        private class CargandoConsola : IHudDialog
        {
            private readonly string _Mensaje;
            private bool _Visible;

            public CargandoConsola(string mensaje)
            {
                _Mensaje = mensaje;
            }

            public void Mostrar()
            {
                _Visible = true;
                Console.Out.WriteLine($"[Cargando] {_Mensaje}");
            }

            public void Dispose()
            {
                if (_Visible)
                {
                    _Visible = false;
                    Console.Out.WriteLine($"[Cargando] fin: {_Mensaje}");
                }
            }
        }
    }
}
