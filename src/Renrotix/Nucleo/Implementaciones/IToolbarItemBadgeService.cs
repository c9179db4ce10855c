using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace Renrotix.Nucleo.Implementaciones;

public interface IToolbarItemBadgeService
{
    /*
        Añade un Badge sobre un elemento del tipo ToolbarItem, para que pueda mostrar un número
        sobreimpresionado. No reconoce los textos muy largos.
    */
    void SetBadge(Page page, ToolbarItem item, string value, Color backgroundColor, Color textColor);

    //Elimina el badge
    void RemoveBadge(Page page, ToolbarItem item);
}
