using System;

namespace RenleZa.Nucleo.Implementaciones
{

    public class AlertaDialog
    {
        /// <summary>
        /// Resolved from the running app's service container on every access. Throws
        /// InvalidOperationException when there is no current application or handler yet, or when
        /// the service is not registered.
        /// </summary>
        public static IAlertaDialog Instance => Application.Current?.Handler?.MauiContext?.Services.GetService<IAlertaDialog>()
            ?? throw new InvalidOperationException("IAlertaDialog service is not registered or cannot be resolved.");

        /// <summary>
        /// Método asíncrono para mostrar un prompt con tres opciones al usuario.
        /// </summary>
        /// <param name="titulo">Titulo.</param>
        /// <param name="mensaje">Mensaje.</param>
        /// <param name="textoSi">Texto del botón Sí.</param>
        /// <param name="textoNo">Texto del botón No.</param>
        /// <param name="textoCancelar">Texto del botón Cancelar.</param>
        /// <returns>Task<string> representando la opción seleccionada por el usuario</returns>
        public static async Task<string> PreguntaCancelar(string titulo, string mensaje, string textoSi, string textoNo, string textoCancelar)
        {
            // Any failure to resolve the service surfaces from this call as
            // InvalidOperationException.
            return await Instance.Display(titulo, mensaje, textoSi, textoNo, textoCancelar);
        }
    }

}
