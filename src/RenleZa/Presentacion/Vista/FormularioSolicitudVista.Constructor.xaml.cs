using RenleZa.Modelo;
using RenleZa.Presentacion.ModeloVista;

namespace RenleZa.Presentacion.Vista;

public partial class FormularioSolicitudVista : BaseContentPage<FormularioSolicitudModeloVista>
{
    #region Clase publica FormularioSolicitudVista
    public FormularioSolicitudVista()
    {
        // Builds the controls declared in the page markup before the view model callback is
        // attached.
        InitializeComponent();                  
        // The view model invokes this callback with the control that raised the event; it forwards
        // only that control to CambioEditor and ignores the event arguments.
        VistaModelo.alPulsarET = (IControlPlantilla control, EventArgs e) => {            
            CambioEditor(control);          
        };
    }
    #endregion
}
