/*
 * Shows the general tab of a work-order form and keeps its field states in step with the
 * BindingContext. The constructor binds seven bindable properties to same-named paths. Static
 * change callbacks then pass each new value, along with the current values of the other
 * properties, to instance methods. Those methods decide whether the stop reason, service type,
 * zone and technician comment fields are required, marking required labels with an asterisk. They
 * also decide whether the object field can be edited, cleared or shown as locked. Every decision
 * depends on the current Operacion, and Consulta never makes a field required.
 */
using RenleZa.Nucleo.Modelo;
using RenleZa.Nucleo.Utilidades;
using RenleZa.Presentacion.ModeloVista.ot2;
using RenleZa.Recursos.Diccionario;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using ControlesRenrotix = RenleZa.Presentacion.Controles;

namespace RenleZa.Presentacion.Vista.ot2.FichaOT;

public partial class SolapaGeneralVista : ContentView
{
    /// <summary>
    /// Mode of the form; the methods below test it against Modificacion and Consulta.
    /// </summary>
    public OperacionFicha Operacion
    {
        get { return (OperacionFicha)GetValue(OperacionProperty); }
        set { SetValue(OperacionProperty, value); }
    }

    public Objeto Objeto
    {
        get { return (Objeto)GetValue(ObjetoProperty); }
        set { SetValue(ObjetoProperty, value); }
    }

    /// <summary>
    /// True when the work order has several objects; the object field is then never editable and,
    /// in Modificacion, gets the locked background.
    /// </summary>
    public bool MasDeUnObjeto
    {
        get { return (bool)GetValue(MasDeUnObjetoProperty); }
        set { SetValue(MasDeUnObjetoProperty, value); }
    }

    public bool MotivoParadaObligatorio
    {
        get { return (bool)GetValue(MotivoParadaObligatorioProperty); }
        set { SetValue(MotivoParadaObligatorioProperty, value); }
    }

    public bool TipoServicioObligatorio
    {
        get { return (bool)GetValue(TipoServicioObligatorioProperty); }
        set { SetValue(TipoServicioObligatorioProperty, value); }
    }

    public bool ZonaObligatoria
    {
        get { return (bool)GetValue(ZonaObligatoriaProperty); }
        set { SetValue(ZonaObligatoriaProperty, value); }
    }

    public bool ComentarioTecnicosObligatorio
    {
        get { return (bool)GetValue(ComentarioTecnicosObligatorioProperty); }
        set { SetValue(ComentarioTecnicosObligatorioProperty, value); }
    }

    public SolapaGeneralVista()
    {
        InitializeComponent();

        // Each path is resolved against the inherited BindingContext, so these properties follow
        // the form's view model rather than being set directly.
        this.SetBinding(OperacionProperty, "Operacion");
        this.SetBinding(MasDeUnObjetoProperty, "MasDeUnObjeto");
        this.SetBinding(ObjetoProperty, "Objeto");

        this.SetBinding(MotivoParadaObligatorioProperty, "MotivoParadaObligatorio");
        this.SetBinding(TipoServicioObligatorioProperty, "TipoServicioObligatorio");
        this.SetBinding(ComentarioTecnicosObligatorioProperty, "ComentarioTecnicosObligatorio");
        this.SetBinding(ZonaObligatoriaProperty, "ZonaObligatoria");
    }

    /// <summary>
    /// The other inputs are read from the view's current property values, so whichever bound
    /// property arrives last recomputes the field state with all current values.
    /// </summary>
    private static void OnOperacionPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is SolapaGeneralVista vista)
        {
            // Each new operation starts the tab scrolled back to the top.
            vista.ScrollUp();
            vista.CambiarVisibilidadCampoObjeto(vista.MasDeUnObjeto, (OperacionFicha)newValue, vista.Objeto);
            vista.CambiarObligatoriedadCampoMotivoParada(vista.MotivoParadaObligatorio, (OperacionFicha)newValue);
        }
    }

    private static void OnObjetoPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is SolapaGeneralVista vista)
        {
            vista.CambiarVisibilidadCampoObjeto(vista.MasDeUnObjeto, vista.Operacion, (Objeto)newValue);
        }
    }

    private static void OnMasDeUnObjetoPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is SolapaGeneralVista vista)
        {
            vista.CambiarVisibilidadCampoObjeto((bool)newValue, vista.Operacion, vista.Objeto);
        }
    }

    private static void OnMotivoParadaObligatorioPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is SolapaGeneralVista vista)
        {
            vista.CambiarObligatoriedadCampoMotivoParada((bool)newValue, vista.Operacion);
        }
    }

    private static void OnTipoServicioObligatorioPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is SolapaGeneralVista vista)
        {
            vista.CambiarObligatoriedadCampoTipoServicio((bool)newValue, vista.Operacion);
        }
    }

    private static void OnComentarioTecnicosObligatorioPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is SolapaGeneralVista vista)
        {
            vista.CambiarObligatoriedadCampoComentarioTecnicos((bool)newValue, vista.Operacion);
        }
    }

    private static void OnZonaObligatorioObligatorioPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is SolapaGeneralVista vista)
        {
            vista.CambiarObligatoriedadCampoZona((bool)newValue, vista.Operacion);
        }
    }

    /// <summary>
    /// Required only when the flag is set and the form is not in Consulta. For example, a true flag
    /// with Consulta takes the else branch: the field is unsubscribed and the label shows without
    /// the asterisk.
    /// </summary>
    public void CambiarObligatoriedadCampoMotivoParada(bool motivoParadaObligatorio, OperacionFicha operacion)
    {
        if (motivoParadaObligatorio && !operacion.Equals(OperacionFicha.Consulta))
        {
            // Registers the control for required-field notifications tied to FichaOTModeloVista;
            // the else branch undoes this, so toggling the flag keeps the registration in step
            // with the label.
            UtilidadesPresentacion.SubscribirNotificacionCampoObligatorio<FichaOTModeloVista>(MotivoParada);
            LabelMotivoParada.Text = Traductor.Traducir("fichaOT.general.OtSubestado") + "*";
        }
        else
        {
            UtilidadesPresentacion.UnSubscribirNotificacionCampoObligatorio<FichaOTModeloVista>(MotivoParada);
            LabelMotivoParada.Text = Traductor.Traducir("fichaOT.general.OtSubestado");
        }
    }

    /// <summary>
    /// Same rule as the stop reason field, applied to the service type placeholder and its label.
    /// </summary>
    public void CambiarObligatoriedadCampoTipoServicio(bool tipoServicioObligatorio, OperacionFicha operacion)
    {
        if (tipoServicioObligatorio && !operacion.Equals(OperacionFicha.Consulta))
        {
            UtilidadesPresentacion.SubscribirNotificacionCampoObligatorio<FichaOTModeloVista>(PlaceHolderTipoServicio);
            LabelTipoServicio.Text = Traductor.Traducir("fichaOT.general.servicioTipo") + "*";
        }
        else
        {
            UtilidadesPresentacion.UnSubscribirNotificacionCampoObligatorio<FichaOTModeloVista>(PlaceHolderTipoServicio);
            LabelTipoServicio.Text = Traductor.Traducir("fichaOT.general.servicioTipo");
        }
    }

    /// <summary>
    /// Same rule, applied to the technician comment editor; the asterisk goes on its label.
    /// </summary>
    public void CambiarObligatoriedadCampoComentarioTecnicos(bool comentarioTecnicosObligatorio, OperacionFicha operacion)
    {
        if (comentarioTecnicosObligatorio && !operacion.Equals(OperacionFicha.Consulta))
        {
            UtilidadesPresentacion.SubscribirNotificacionCampoObligatorio<FichaOTModeloVista>(EditorComentarios);
            LabelComentariosTecnico.Text = Traductor.Traducir("fichaOT.general.comentarios") + "*";
        }
        else
        {
            UtilidadesPresentacion.UnSubscribirNotificacionCampoObligatorio<FichaOTModeloVista>(EditorComentarios);
            LabelComentariosTecnico.Text = Traductor.Traducir("fichaOT.general.comentarios");
        }
    }

    /// <summary>
    /// Same rule, applied to the zone placeholder and its label.
    /// </summary>
    public void CambiarObligatoriedadCampoZona(bool zonaObligatoria, OperacionFicha operacion)
    {
        if (zonaObligatoria && !operacion.Equals(OperacionFicha.Consulta))
        {
            UtilidadesPresentacion.SubscribirNotificacionCampoObligatorio<FichaOTModeloVista>(PlaceHolderZona);
            LabelZona.Text = Traductor.Traducir("fichaOT.general.zona") + "*";
        }
        else
        {
            UtilidadesPresentacion.UnSubscribirNotificacionCampoObligatorio<FichaOTModeloVista>(PlaceHolderZona);
            LabelZona.Text = Traductor.Traducir("fichaOT.general.zona");
        }
    }

    /// <summary>
    /// Two independent decisions: first whether the field is editable and clearable, then which
    /// background colour it shows.
    /// </summary>
    public void CambiarVisibilidadCampoObjeto(bool masDeUnObjeto, OperacionFicha operacion, Objeto objeto)
    {

        // Editable only for a single object in Modificacion whose object is absent or not
        // validated, meaning Validado is null or false. For example, one object with Validado true
        // in Modificacion goes to the else branch and is locked.
        if (!masDeUnObjeto && operacion == OperacionFicha.Modificacion && (objeto == null || (objeto != null && (!objeto.Validado.HasValue || (objeto.Validado.HasValue && !objeto.Validado.Value)))))
        {
            // The clear button appears only when there is an object to remove.
            BotonEliminarObjetoSeleccionado.IsVisible = objeto != null;
            EnableCampoObjeto.IsEnabled = true;
            // Inside this branch any non-null object is already unvalidated, so the label is
            // underlined whenever an object is present.
            if (objeto != null && !(objeto.Validado.HasValue && objeto.Validado.Value))
            {
                LabelObjeto.TextDecorations = TextDecorations.Underline;
            }
        }
        else
        {
            // Locked state: no clear button, input disabled, no underline.
            BotonEliminarObjetoSeleccionado.IsVisible = false;
            EnableCampoObjeto.IsEnabled = false;
            LabelObjeto.TextDecorations = TextDecorations.None;
        }

        // The grey locked background is used only in Modificacion, and only for several objects or
        // a validated one. Consulta always gets white, even though the field is disabled there.
        if (operacion == OperacionFicha.Modificacion && (masDeUnObjeto || ObjetoValidado(objeto)))
        {
            CampoObjeto.BackgroundColor = UtilidadesPresentacion.ColorBackroundCampoBloqueado;
        }
        else
        {
            CampoObjeto.BackgroundColor = Colors.White;
        }
    }

    /// <summary>
    /// A null object, or a Validado with no value, counts as not validated.
    /// </summary>
    private bool ObjetoValidado(Objeto objeto)
    {
        if (objeto != null && objeto.Validado.HasValue)
        {
            return objeto.Validado.Value;
        }

        return false;
    }

    private void EditorComentarios_TextChanged(object sender, TextChangedEventArgs e)
    {
        // Strips emoticons from the typed text. Assigning Text here raises this handler again only
        // when stripping changed the text, so the counter below always reflects the cleaned value.
        EditorComentarios.Text = UtilidadesTexto.EliminarEmoticonos(EditorComentarios.Text);
        // A null text counts as zero. For example, 12 characters with MaxLength 500 shows
        // "12/500".
        NumeroCaracteresComentarios.Text = (EditorComentarios.Text ?? "").Length.ToString() + "/" + EditorComentarios.MaxLength.ToString();
    }

    /// <summary>
    /// Called from the Operacion change callback, so the tab returns to the top whenever the form's
    /// mode is set.
    /// </summary>
    private void ScrollUp() //Si no se hace el scroll porque al crearse el control el formulario aun no esta cargado, se hara cuando se refresquen los bindings 
    {
        // Looks up the scroll container by its registered name rather than through a generated
        // field.
        ScrollView solapaGeneral = this.FindByName("ScrollView") as ScrollView;
        // Keeps the current horizontal offset and jumps to the top without animation. The returned
        // task is not awaited, so this method returns before the scroll finishes.
        solapaGeneral.ScrollToAsync(solapaGeneral.ScrollX, 0, false);
    }

}
