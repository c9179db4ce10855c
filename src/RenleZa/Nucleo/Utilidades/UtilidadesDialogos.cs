/*
 * Shows alerts, toasts, yes/no questions and yes/no/cancel questions through the user-dialog
 * library's shared instance and AlertaDialog. When the caller gives no button texts, they come
 * from Traductor. The shorter overloads only supply these translated defaults and forward to the
 * full versions.
 */
using Akavache;
using CommunityToolkit.Maui.Views;
using RenleZa.Nucleo.Componentes;
using RenleZa.Nucleo.Implementaciones;
using RenleZa.Recursos.Diccionario;
using System.Threading.Tasks;

namespace RenleZa.Nucleo.Utilidades
{
    public static class UtilidadesDialogos
    {
        #region alertas
        public static async Task AlertaAsync(string mensaje, string titulo = null)
        {
            await AlertaAsync(mensaje, titulo, null);
        }

        public static async Task AlertaAsync(string mensaje, string titulo, string textoOk)
        {
            var fdialogs = Controls.UserDialogs.Maui.UserDialogs.Instance;
            await fdialogs.AlertAsync(mensaje, titulo, textoOk);
            return;
        }

        public static void Alerta(string mensaje, string titulo = null)
        {
            Alerta(mensaje, titulo, null);
        }

        public static void Alerta(string mensaje, string titulo, string textoOk)
        {
            var fdialogs = Controls.UserDialogs.Maui.UserDialogs.Instance;
            fdialogs.Alert(mensaje, titulo, textoOk);
            return;
        }

        public static void Toast(string mensaje)
        {
            Controls.UserDialogs.Maui.UserDialogs.Instance.ShowToast(mensaje);
        }

        public static async Task<bool> Pregunta(string mensaje, string titulo = null)
        {
            var textoSi = Traductor.Traducir("general.aceptar");
            var textoNo = Traductor.Traducir("general.cancelar");

            // The short overload takes the message first, while the full one takes the title
            // first, so the arguments are swapped here.
            return await Pregunta(titulo, mensaje, textoSi, textoNo);
        }

        public static async Task<bool> Pregunta(string titulo, string mensaje, string textoSi, string textoNo)
        {
            var config = new Controls.UserDialogs.Maui.ConfirmConfig();
            // A null title leaves the dialog without one, but an empty string is still set.
            if (titulo != null)
            {
                config.SetTitle(titulo);
            }
            config.SetMessage(mensaje);
            config.SetOkText(textoSi);
            config.SetCancelText(textoNo);
            config.PositiveButtonTextColor = Colors.Blue;
            config.NegativeButtonTextColor = Colors.Blue;
            // The confirm dialog is shown on the main thread, and its result is true when the
            // accept button is pressed.
            return await MainThread.InvokeOnMainThreadAsync(async () => await Controls.UserDialogs.Maui.UserDialogs.Instance.ConfirmAsync(config));
        }

        public static async Task<bool?> PreguntaCancelar(string mensaje, string titulo = "")
        {
            var textoSi = Traductor.Traducir("general.si");
            var textoNo = Traductor.Traducir("general.no");
            var textoCancelar = Traductor.Traducir("general.cancelar");
            return await PreguntaCancelar(titulo, mensaje, textoSi, textoNo, textoCancelar);
        }

        public static async Task<bool?> PreguntaCancelar(string titulo, string mensaje, string textoSi, string textoNo, string textoCancelar)
        {
            // AlertaDialog returns the text of the pressed button, which is mapped back by
            // comparing it with the given texts. The yes text gives true, the no text gives false,
            // and anything else, the cancel text included, gives null. If the yes and no texts are
            // equal, true wins.
            var respuesta = await AlertaDialog.PreguntaCancelar(titulo, mensaje, textoSi, textoNo, textoCancelar);

            if (respuesta.Equals(textoSi))
            {
                return true;
            }

            if (respuesta.Equals(textoNo))
            {
                return false;
            }

            return null;
        }
        #endregion

    }
}
