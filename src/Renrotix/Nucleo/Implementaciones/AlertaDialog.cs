/*
 * Resolves the platform's IAlertaDialog from the running MAUI app's services and offers a question
 * dialog with three buttons.
 */
using Microsoft.Extensions.DependencyInjection;

namespace Renrotix.Nucleo.Implementaciones
{
    public class AlertaDialog
    {
        /// <summary>
        /// Resolved on each access. Throws if there is no current app, handler, context or
        /// registration.
        /// </summary>
        public static IAlertaDialog Instance => Microsoft.Maui.Controls.Application.Current?.Handler?.MauiContext?.Services.GetService<IAlertaDialog>() ?? throw new InvalidOperationException("IAlertaDialog service is not registered or cannot be resolved.");

        public static async Task<string?> PreguntaCancelar(string titulo, string mensaje, string textoSi, string textoNo, string textoCancelar)
        {
            // Returns whatever the resolved service's Display returns.
            return await Instance.Display(titulo, mensaje, textoSi, textoNo, textoCancelar);
        }
    }
}
