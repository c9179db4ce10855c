/*
 * Each read of Instance resolves ICookies from the running MAUI app's services, throwing
 * InvalidOperationException if it is unavailable.
 */
using System;

namespace RenleZa.Nucleo.Implementaciones
{
    public class Cookies
    {
        public static ICookies Instance => Application.Current?.Handler?.MauiContext?.Services.GetService<ICookies>()
            ?? throw new InvalidOperationException("ICookies service is not registered or cannot be resolved.");
    }
}
