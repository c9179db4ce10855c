/*
 * Code-behind for a popup where hours are logged for a technician, built on a popup base class
 * typed to its view model. Two of the three constructors attach Opened and Closed handlers.
 * Opening subscribes the technician and date fields to required-field notifications and marks
 * three labels with "*" when the operation is Alta or Modificacion. Closing unsubscribes the same
 * two fields. The hour and minute entries clamp typed values and select their whole text when
 * focused.
 */
using CommunityToolkit.Maui.Core;
using RenleZa.Nucleo.Modelo.ot2;
using RenleZa.Nucleo.Utilidades;
using RenleZa.Presentacion.Controles;
using RenleZa.Presentacion.Interfaz.ot2;
using RenleZa.Presentacion.ModeloVista.ot2;
using RenleZa.Presentacion.ModeloVista.ot2.FichaOT;
using RenleZa.Presentacion.Vista.Elemento;
using RenleZa.Recursos.Diccionario;
using Microsoft.VisualBasic;

namespace RenleZa.Presentacion.Vista.ot2.FichaOT;

public partial class PopupRegistroHorasTecnicoVista : BasePopup<PopupRegistroHorasTecnicoModeloVista>
{
    /// <summary>
    /// Operation passed to the base constructor, kept here so the Opened handler can choose between
    /// required and plain labels.
    /// </summary>
    private readonly OperacionFicha Operacion;
    /// <summary>
    /// Starts false and becomes true on the first integer the hours entry reports, so only that
    /// first value may stay above 23.
    /// </summary>
    private bool CampoHorasCargadoPrimeraVez = false;
    /// <summary>
    /// Same as the hours flag, for the minutes entry and its limit of 59.
    /// </summary>
    private bool CampoMinutosCargadoPrimeraVez = false;
    /// <summary>
    /// Unlike the other two constructors, this one attaches no Opened or Closed handler, so its
    /// popup never subscribes the fields or relabels anything.
    /// </summary>
    public PopupRegistroHorasTecnicoVista(InterfazRegistroHorasTecnico interfazRegistroHorasTecnico, OperacionFicha operacion, Func<Operario> obtenerOperarioDeOtAction, Action marcarModificadaAction, FichaOTModeloVista fichaOTModeloVista, bool registroCumplimentadoAlFinalizarOCerrarOt, long numeroRegistro) : base(interfazRegistroHorasTecnico, operacion, obtenerOperarioDeOtAction, marcarModificadaAction, fichaOTModeloVista, registroCumplimentadoAlFinalizarOCerrarOt, numeroRegistro)
    {
        Operacion = operacion;
        InitializeComponent();
    }

    public PopupRegistroHorasTecnicoVista(InterfazRegistroHorasTecnico interfazRegistroHorasTecnico, OperacionFicha operacion, Func<Operario> obtenerOperarioDeOtAction, Action marcarModificadaAction, FichaOTModeloVista fichaOTModeloVista) : base(interfazRegistroHorasTecnico, operacion, obtenerOperarioDeOtAction, marcarModificadaAction, fichaOTModeloVista)
    {
        Operacion = operacion;
        InitializeComponent();
        Opened += PopupRegistroHorasTecnicoVista_Opened;
        Closed += PopupRegistroHorasTecnicoVista_Closed;
    }

    public PopupRegistroHorasTecnicoVista(OperacionFicha operacion, Func<Operario> obtenerOperarioDeOtAction, Action marcarModificadaAction, FichaOTModeloVista fichaOTModeloVista) : base(operacion, obtenerOperarioDeOtAction, marcarModificadaAction, fichaOTModeloVista)
    {
        Operacion = operacion;
        InitializeComponent();
        Opened += PopupRegistroHorasTecnicoVista_Opened;
        Closed += PopupRegistroHorasTecnicoVista_Closed;
    }

    private void PopupRegistroHorasTecnicoVista_Closed(object? sender, PopupClosedEventArgs e)
    {
        // Looks the fields up by name, where the Opened handler uses the generated fields; both
        // paths reach the views named CampoTecnico and CampoFecha.
        UtilidadesPresentacion.UnSubscribirNotificacionCampoObligatorio<PopupRegistroHorasTecnicoModeloVista>(((Microsoft.Maui.Controls.View)FindByName("CampoTecnico")));            
        UtilidadesPresentacion.UnSubscribirNotificacionCampoObligatorio<PopupRegistroHorasTecnicoModeloVista>(((Microsoft.Maui.Controls.View)FindByName("CampoFecha")));            
    }

    private void PopupRegistroHorasTecnicoVista_Opened(object? sender, PopupOpenedEventArgs e)
    {
        UtilidadesPresentacion.SubscribirNotificacionCampoObligatorio<PopupRegistroHorasTecnicoModeloVista>(CampoTecnico);

        // Alta and Modificacion get a translated label ending in "*"; any other operation gets the
        // plain translated text.
        if (Operacion == OperacionFicha.Modificacion || Operacion == OperacionFicha.Alta)
            LabelTecnico.Text = Traductor.Traducir("popupRegistroHorasTecnico.tecnico") + "*";
        else
            LabelTecnico.Text = Traductor.Traducir("popupRegistroHorasTecnico.tecnico");

        if (Operacion == OperacionFicha.Modificacion || Operacion == OperacionFicha.Alta)
            LabelHoras.Text = Traductor.Traducir("popupRegistroHorasTecnico.horas") + "*";
        else
            LabelHoras.Text = Traductor.Traducir("popupRegistroHorasTecnico.horas");

        UtilidadesPresentacion.SubscribirNotificacionCampoObligatorio<PopupRegistroHorasTecnicoModeloVista>(CampoFecha);

        if (Operacion == OperacionFicha.Modificacion || Operacion == OperacionFicha.Alta)
            LabelFecha.Text = Traductor.Traducir("popupRegistroHorasTecnico.fecha") + "*";
        else
            LabelFecha.Text = Traductor.Traducir("popupRegistroHorasTecnico.fecha");
    }

    private void CampoHoras_Changed(object sender, TextChangedEventArgs e)
    {
        // Empty or non-integer text such as "1a" falls to the else branch; a negative value such
        // as "-5" parses, is not above 23, and is kept.
        if (!string.IsNullOrEmpty(e.NewTextValue) && int.TryParse(e.NewTextValue, out int resultado))
        {
            if (resultado > 23)
            {
                // The first value the field gets is the loaded one: over 23 it is kept as it is,
                // and every later value over 23 is clamped to 23.
                if (CampoHorasCargadoPrimeraVez == false)
                {
                    CampoHorasCargadoPrimeraVez = true;
                    return;
                }
                else
                {
                    // Setting Text raises this handler again with "23", which is not above 23, so
                    // the chain stops. Example: loaded "30" is kept, a later "25" becomes "23".
                    CampoHoras.Text = "23";
                    return;
                }
            }
            else
            {
                CampoHorasCargadoPrimeraVez = true;
            }
        }
        else
        {
            // The reassigned "0" raises the handler again, parses as 0 and marks the field as
            // loaded.
            CampoHoras.Text = "0";
            return;
        }
    }

    private void CampoMinutos_Changed(object sender, TextChangedEventArgs e)
    {
        // Same checks as for hours, with 59 as the limit and "0" as the reset for empty or
        // non-integer text.
        if (!string.IsNullOrEmpty(e.NewTextValue) && int.TryParse(e.NewTextValue, out int resultado))
        {
            if (resultado > 59)
            {
                // Same rule as for hours: a first, loaded value over 59 is left alone, and every
                // later one is clamped to 59.
                if (CampoMinutosCargadoPrimeraVez == false)
                {
                    CampoMinutosCargadoPrimeraVez = true;
                    return;
                }
                else
                {
                    CampoMinutos.Text = "59";
                    return;
                }
            }
            else
            {
                CampoMinutosCargadoPrimeraVez = true;
            }
        }
        else
        {
            CampoMinutos.Text = "0";
            return;
        }
    }

    private void CampoMinutos_Focused(object sender, FocusEventArgs e)
    {
        // Queued on the main thread, so the selection is applied after the focus event returns
        // rather than inside it.
        MainThread.BeginInvokeOnMainThread(() =>
        {
            this.CampoMinutos.CursorPosition = 0;
            // Selects the whole text, so typing replaces the value; a null Text gives a selection
            // length of 0.
            this.CampoMinutos.SelectionLength = this.CampoMinutos.Text?.Length ?? 0;
        });
    }

    private void TapGestureMinutos_Tapped(object sender, EventArgs e)
    {
        // A tap on the surrounding area moves focus to the entry, which then runs the Focused
        // handler's selection.
        CampoMinutos.Focus();
    }

    private void CampoHoras_Focused(object sender, FocusEventArgs e)
    {
        MainThread.BeginInvokeOnMainThread(() =>
        {
            this.CampoHoras.CursorPosition = 0;
            this.CampoHoras.SelectionLength = this.CampoHoras.Text?.Length ?? 0;
        });
    }

    private void TapGestureHoras_Tapped(object sender, EventArgs e)
    {
        // Same forwarding as for minutes, so the hours text is selected on tap.
        CampoHoras.Focus();
    }
}
