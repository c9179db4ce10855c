/*
 * Gives static access to the IUtilidadesPlataformas registered in the running application's
 * service container, resolving it again on every read of Instance.
 */
using RenleZa.Nucleo.Utilidades;
using System;
namespace RenleZa.Nucleo.Implementaciones
{
    public class UtilidadesPlataformas
    {
        public UtilidadesPlataformas() { }
        public static IUtilidadesPlataformas Instance
        {
            get
            {
                // A null at any link in this chain, such as before the application has a handler,
                // ends as null and raises the not-registered error.
                var service = Application.Current?.Handler?.MauiContext?.Services.GetService<IUtilidadesPlataformas>();
                if (service == null)
                {
                    throw new InvalidOperationException("IUtilidadesPlataformas service is not registered or cannot be resolved.");
                }
                return service;
            }
        }
    }
}
