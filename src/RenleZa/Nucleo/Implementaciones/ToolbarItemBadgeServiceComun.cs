namespace RenleZa.Nucleo.Implementaciones
{
    /// <summary>
    /// Insignia de un elemento de la barra para plataformas sin barra nativa propia: el valor se
    /// muestra como texto del elemento.
    /// </summary>
    public class ToolbarItemBadgeServiceComun : IToolbarItemBadgeService
    {
        public void SetBadge(Page page, ToolbarItem item, string value, Color backgroundColor, Color textColor)
        {
            page.Dispatcher.Dispatch(() => item.Text = value);
        }

        public void RemoveBadge(Page page, ToolbarItem item)
        {
            page.Dispatcher.Dispatch(() => item.Text = null);
        }
    }
}
