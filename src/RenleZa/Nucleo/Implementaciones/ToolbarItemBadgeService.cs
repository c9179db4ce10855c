/*
 * Resolves the IToolbarItemBadgeService registered in the running application's service container
 * each time Instance is read.
 */
using RenleZa.Nucleo.Utilidades;
using System;

namespace RenleZa.Nucleo.Implementaciones
{
    public class ToolbarItemBadgeService
    {

        public static IToolbarItemBadgeService Instance
        {
            get
            {
                // A null at any link, from Application.Current down to the services, ends as null
                // here and is reported as the not-registered error.
                var service = Application.Current?.Handler?.MauiContext?.Services.GetService<IToolbarItemBadgeService>();
                if (service == null)
                {
                    throw new InvalidOperationException("IToolbarItemBadgeService service is not registered or cannot be resolved.");
                }
                return service;
            }
        }

    }
}
