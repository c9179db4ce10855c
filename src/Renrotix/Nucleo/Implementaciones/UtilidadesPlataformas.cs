/*
 * Gives static access to IUtilidadesPlataformas. It is resolved from the running MAUI app's
 * services on every access and throws when it is unavailable.
 */
using Microsoft.Extensions.DependencyInjection;

namespace Renrotix.Nucleo.Implementaciones
{
    public class UtilidadesPlataformas
    {
        public static IUtilidadesPlataformas Instance => Microsoft.Maui.Controls.Application.Current?.Handler?.MauiContext?.Services.GetService<IUtilidadesPlataformas>() ?? throw new InvalidOperationException("IUtilidadesPlataformas service is not registered or cannot be resolved.");
    }
}
