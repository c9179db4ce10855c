/*
 * Sets up a flyout page whose side menu receives this page and whose detail is a navigation stack
 * rooted at the main page. RefrescarToolbarItems rebuilds the toolbar on the UI thread with one
 * secondary item that opens or closes the flyout, then reassigns the title so the bar lays it out
 * again.
 */
using RenleZa.Presentacion.Vista.Elemento;
using Microsoft.Maui.Controls.PlatformConfiguration;
using Microsoft.Maui.Controls.PlatformConfiguration.AndroidSpecific;
using Microsoft.Maui.ApplicationModel;
using System.Linq;
using RenleZa.Recursos;
using Microsoft.Maui.Graphics.Text;
using RenleZa.Recursos.Diccionario;
using Microsoft.Maui.Platform;
using Colors = Microsoft.Maui.Graphics.Colors;

namespace RenleZa.Presentacion.Vista;

public partial class PaginaBaseVista : FlyoutPage
{
    public PaginaBaseVista()
    {
        InitializeComponent();

        this.InicializarComponentes();

    }


    private void InicializarComponentes()
    {
        //Crea el menú lateral y lo añade al control principal.
        Flyout = new MenuLateralVista(this);
        // Wrapping the main page in a NavigationPage gives it a bar in these colors, also used by
        // pages pushed on top.
        Detail = new NavigationPage(new PaginaPrincipalVista())
        {
            BarTextColor = RecursosInfo.LilaOBNEVO,
            BarBackgroundColor = RecursosInfo.GrisRenrotix
        };
    }



    #region Refescar ToolbarItems (Menú lateral
    public void RefrescarToolbarItems()
    {
        MainThread.InvokeOnMainThreadAsync(async () =>
        {
            ToolbarItems.Clear();
            //Menú lateral
            if (!ToolbarItems.Any(toolbarItem => toolbarItem.StyleId == "Menu"))
            {
                ToolbarItem toolbarItemMenu = new ToolbarItem
                {
                    StyleId = "Menu",
                    IconImageSource = "icono_menu_blanco",
                    Order = ToolbarItemOrder.Secondary,
                    Command = new Command(() =>
                    {
                        // Toggles the flyout, so one item both opens and closes the menu.
                        IsPresented = !IsPresented;
                    }),
                    Priority = 0
                };
                ToolbarItems.Add(toolbarItemMenu);
            }

            //Ini: Evitar que se solapa el título el botón de atrás
            string titulo = Title;
            // Setting a different value and then the original raises two property changes;
            // reassigning the same title alone would raise none, and the bar would not lay it out
            // again.
            Title = Title + " ";
            Title = titulo;
            //Fin: Evitar que se solapa el título el botón de atrás
               
        });
    }
    #endregion
}
