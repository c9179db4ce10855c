/*
 * Gives static access to IToolbarItemBadgeService. It is looked up in the current MAUI app's
 * services on every access and throws InvalidOperationException when it cannot be resolved.
 */
using Microsoft.Extensions.DependencyInjection;

namespace Renrotix.Nucleo.Implementaciones
{
    public class ToolbarItemBadgeService
    {
        public static IToolbarItemBadgeService Instance => Microsoft.Maui.Controls.Application.Current?.Handler?.MauiContext?.Services.GetService<IToolbarItemBadgeService>() ?? throw new InvalidOperationException("IToolbarItemBadgeService service is not registered or cannot be resolved.");
    }
}
