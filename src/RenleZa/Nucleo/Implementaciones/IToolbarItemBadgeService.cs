/*
 * Contract for putting a badge with text and colors on a page's toolbar item, and for removing it
 * again.
 */
namespace RenleZa.Nucleo.Implementaciones
{
    public interface IToolbarItemBadgeService
       {
           void SetBadge(Microsoft.Maui.Controls.Page page, Microsoft.Maui.Controls.ToolbarItem item, string value,
               Microsoft.Maui.Graphics.Color backgroundColor, Microsoft.Maui.Graphics.Color textColor);
           void RemoveBadge(Microsoft.Maui.Controls.Page page, Microsoft.Maui.Controls.ToolbarItem item);
       }
}
