/*
 * Shows one log record in a popup, passing it to the base popup as a one-element argument array.
 */
using RenleZa.Nucleo.Modelo;
using RenleZa.Presentacion.ModeloVista;
using RenleZa.Presentacion.Vista.Elemento;

namespace RenleZa.Presentacion.Vista;

public partial class PopupRegistroLogVista : BasePopup<PopupRegistroLogModeloVista>
{
    public PopupRegistroLogVista(RegistroLog registroLog) : base(new object[] { registroLog })
    {
        // Loads the controls declared in this view's XAML markup.
        InitializeComponent();
    }
}
