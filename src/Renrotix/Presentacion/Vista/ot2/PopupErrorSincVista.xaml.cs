/*
 * Popup view that passes a message string to its generic base popup, typed to
 * PopupErrorSincModeloVista, then loads its compiled XAML layout.
 */
using CommunityToolkit.Maui.Views;
using Microsoft.Maui.Controls.Xaml;
using RenleZa.Presentacion.ModeloVista.ot2;
using RenleZa.Presentacion.Vista.Elemento;

namespace RenleZa.Presentacion.Vista.ot2;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class PopupErrorSincVista : BasePopup<PopupErrorSincModeloVista>
{
    public PopupErrorSincVista(String mensaje) : base(mensaje)
    {
        // Builds the XAML-declared controls, which happens after the base constructor has already
        // received the message.
        InitializeComponent();
    }
}
