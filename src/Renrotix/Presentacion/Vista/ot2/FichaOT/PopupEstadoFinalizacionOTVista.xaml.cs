/*
 * Shows a popup that, while open, registers required-field notifications for the finish-state and
 * trace-observations controls, each only when its constructor flag is set. When it closes, it
 * removes the same registrations; the readonly flags keep both sets equal.
 */
using CommunityToolkit.Maui.Core;
using CommunityToolkit.Maui.Views;
using RenleZa.Nucleo.Elementos;
using RenleZa.Nucleo.Modelo.ot2;
using RenleZa.Nucleo.Utilidades;
using RenleZa.Presentacion.ModeloVista.ot2.FichaOT;
using RenleZa.Presentacion.Vista.Elemento;
using Microsoft.Extensions.DependencyInjection;

namespace RenleZa.Presentacion.Vista.ot2.FichaOT;

public partial class PopupEstadoFinalizacionOTVista : BasePopup<PopupEstadoFinalizacionOTModeloVista>
{    
    /// <summary>
    /// Set once in the constructor, so the Opened and Closed handlers check the same values.
    /// </summary>
    private readonly bool EstadoFinalizacionObligatorio;
    private readonly bool MotivoObligatorio;
     
    /// <summary>
    /// Passes the four arguments to the base popup, in this order, as an object array, and keeps
    /// both flags for the handlers.
    /// </summary>
    public PopupEstadoFinalizacionOTVista(Interfaz<EstadoFinalizacionOT> iEstadoFinalizacionOT, Interfaz<string> iObservacionesTraza, bool estadoFinalizacionObligatorio, bool motivoObligatorio) : base(new object[] { iEstadoFinalizacionOT, iObservacionesTraza, estadoFinalizacionObligatorio, motivoObligatorio })
    {
        EstadoFinalizacionObligatorio = estadoFinalizacionObligatorio;
        MotivoObligatorio = motivoObligatorio;

        // Builds the XAML controls EstadoFinalizacion and ObservacionesTraza that both handlers
        // use.
        InitializeComponent();

        Opened += PopupEstadoFinalizacionOTVista_Opened;
        Closed += PopupEstadoFinalizacionOTVista_Closed;
    }

    /// <summary>
    /// Unsubscribes exactly the controls that the Opened handler subscribed, checking the same two
    /// flags.
    /// </summary>
    private void PopupEstadoFinalizacionOTVista_Closed(object? sender, PopupClosedEventArgs e)
    {
        if (EstadoFinalizacionObligatorio)
        { 
            UtilidadesPresentacion.UnSubscribirNotificacionCampoObligatorio<PopupEstadoFinalizacionOTModeloVista>(EstadoFinalizacion);
        }

        if (MotivoObligatorio)
        {
            UtilidadesPresentacion.UnSubscribirNotificacionCampoObligatorio<PopupEstadoFinalizacionOTModeloVista>(ObservacionesTraza);
        }
    }

    private void PopupEstadoFinalizacionOTVista_Opened(object? sender, PopupOpenedEventArgs e)
    {
        if (EstadoFinalizacionObligatorio)
        { 
            UtilidadesPresentacion.SubscribirNotificacionCampoObligatorio<PopupEstadoFinalizacionOTModeloVista>(EstadoFinalizacion);
        }
        
        if (MotivoObligatorio)
        {
            UtilidadesPresentacion.SubscribirNotificacionCampoObligatorio<PopupEstadoFinalizacionOTModeloVista>(ObservacionesTraza);
        }
    }
}
