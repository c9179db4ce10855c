/*
 * Gives static access to the ICookies service. It is resolved from the running MAUI app's services
 * on each access and throws if unavailable.
 */
using Microsoft.Extensions.DependencyInjection;

namespace Renrotix.Nucleo.Implementaciones
{
    public class Cookies
    {
        public static ICookies Instance => Microsoft.Maui.Controls.Application.Current?.Handler?.MauiContext?.Services.GetService<ICookies>() ?? throw new InvalidOperationException("ICookies service is not registered or cannot be resolved.");
    }
}
