/*
 * Code-behind for a popup that edits one task of a work-order sheet, keeping field labels and
 * required-field notifications in step with a PopupTareaModeloVista. The constructors bind this
 * view's bindable properties to view-model paths and then write the required-field flags passed
 * in. The static property-changed callbacks pass each new value to an instance method, which
 * toggles a trailing asterisk on a translated label and subscribes or unsubscribes that field's
 * view through UtilidadesPresentacion. Observations become required for any of three reasons: the
 * chosen state is incorrect, the reading is out of range, or a task-level flag is set. The
 * handlers for a new state or a new reading re-check all three. Opening the popup re-applies the
 * reading's required state, and closing it unsubscribes all three fields.
 */
using CommunityToolkit.Maui.Views;
using RenleZa.Nucleo.Modelo.ot2;
using RenleZa.Nucleo.Utilidades;
using RenleZa.Presentacion.Vista.Elemento;
using RenleZa.Presentacion.ModeloVista.Elemento;
using RenleZa.Recursos.Diccionario;
using RenleZa.Presentacion.ModeloVista.ot2;
using RenleZa.Presentacion.ModeloVista.ot2.FichaOT;
using RenleZa.Presentacion.Interfaz.ot2;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace RenleZa.Presentacion.Vista.ot2.FichaOT;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class PopupTareaVista : BasePopup<PopupTareaModeloVista>
{
    /// <summary>
    /// Operation received by the constructor; the same value is also passed to the base popup.
    /// </summary>
    public OperacionFicha Operacion;

    /// <summary>
    /// When true, CambiarObligatoriedadCampoEstadoRealizacion marks the Realizacion field as
    /// required on its label and in the notifications.
    /// </summary>
    public bool EstadoRealizacionObligatorio
    {
        get => (bool)GetValue(EstadoRealizacionObligatorioProperty);
        set => SetValue(EstadoRealizacionObligatorioProperty, value);
    }

    public bool ValorLecturaObligatorio
    {
        get => (bool)GetValue(ValorLecturaObligatorioProperty);
        set => SetValue(ValorLecturaObligatorioProperty, value);
    }

    /// <summary>
    /// State chosen for the task. Null, or an instance whose Id is null, means no state is chosen:
    /// this leaves Realizada unchecked and never counts as an incorrect state.
    /// </summary>
    public TareaRealizacion TareaRealizacion
    {
        get => (TareaRealizacion)GetValue(TareaRealizacionProperty);
        set => SetValue(TareaRealizacionProperty, value);
    }

    /// <summary>
    /// Bounds of the accepted reading. Comparisons are strict, so with Min 10 and Max 20 a reading
    /// of exactly 20 is in range and 20.5 is not.
    /// </summary>
    public double ValorLecturaMax
    {
        get => (double)GetValue(ValorLecturaMaxProperty);
        set => SetValue(ValorLecturaMaxProperty, value);
    }
    public double ValorLecturaMin
    {
        get => (double)GetValue(ValorLecturaMinProperty);
        set => SetValue(ValorLecturaMinProperty, value);
    }

    /// <summary>
    /// Nullable flag, and every check in this class treats null as false. It makes observations
    /// required only while the reading is outside ValorLecturaMin..ValorLecturaMax.
    /// </summary>
    public bool? ObligarCampoObservaciones
    {
        get => (bool?)GetValue(ObligarCampoObservacionesProperty);
        set => SetValue(ObligarCampoObservacionesProperty, value);
    }

    /// <summary>
    /// Makes observations required whatever the state or reading are.
    /// </summary>
    public bool? ObservacionesTareaObligadas
    {
        get => (bool?)GetValue(ObservacionesTareaObligadasProperty);
        set => SetValue(ObservacionesTareaObligadasProperty, value);
    }

    /// <summary>
    /// Makes observations required when the chosen state is not Correcto.
    /// </summary>
    public bool? ObligarCampoObservacionesEstadoIncorrecto
    {
        get => (bool?)GetValue(ObligarCampoObservacionesEstadoIncorrectoProperty);
        set => SetValue(ObligarCampoObservacionesEstadoIncorrectoProperty, value);
    }

    /// <summary>
    /// Unit shown next to the reading and its bounds; its length picks the large or small label
    /// variants.
    /// </summary>
    public string UnidadMedida
    {
        get => (string)GetValue(UnidadMedidaProperty);
        set => SetValue(UnidadMedidaProperty, value);
    }

    /// <summary>
    /// Builds the popup without an InterfazTarea; apart from the base call, the body matches the
    /// other constructor.
    /// </summary>
    public PopupTareaVista(FichaOTModeloVista fichaOTModeloVista, OperacionFicha operacion, bool otPendienteSincronizar,
        bool estadoRealizacionObligatorio, bool valorLecturaObligatorio, bool observacionesObligadas,
        long idEstadoRealizacionDefecto, bool obligarCampoObservacionesEstadoIncorrecto, bool observacionesTareaObligadas)
        : base(fichaOTModeloVista, operacion, otPendienteSincronizar, estadoRealizacionObligatorio, valorLecturaObligatorio,
        observacionesObligadas, idEstadoRealizacionDefecto, obligarCampoObservacionesEstadoIncorrecto, observacionesTareaObligadas)
	{
		InitializeComponent();
        
        // The view-model path here differs from this property's name, so it is given as a string
        // rather than with nameof.
        this.SetBinding(ObligarCampoObservacionesEstadoIncorrectoProperty,
                    "ObligarCampoObservacionesEstadoRealizacionIncorrecto");
        this.SetBinding(ObligarCampoObservacionesProperty, nameof(PopupTareaModeloVista.ObligarCampoObservaciones));
        this.SetBinding(ObservacionesTareaObligadasProperty, "ObservacionesTareaObligadas");
        this.SetBinding(TareaRealizacionProperty, nameof(PopupTareaModeloVista.TareaRealizacion));
        this.SetBinding(ValorLecturaProperty, nameof(PopupTareaModeloVista.ValorLectura));
        this.SetBinding(ValorLecturaMaxProperty, nameof(PopupTareaModeloVista.ValorLecturaMaximo));
        this.SetBinding(ValorLecturaMinProperty, nameof(PopupTareaModeloVista.ValorLecturaMinimo));
        this.SetBinding(UnidadMedidaProperty, nameof(PopupTareaModeloVista.UnidadMedida));
        this.Operacion = operacion;

        // These two bind to paths named like the view properties themselves. The constructor
        // arguments are then written directly to both.
        this.SetBinding(EstadoRealizacionObligatorioProperty, nameof(EstadoRealizacionObligatorio));
        this.SetBinding(ValorLecturaObligatorioProperty, nameof(ValorLecturaObligatorio));

        this.EstadoRealizacionObligatorio = estadoRealizacionObligatorio;
        this.ValorLecturaObligatorio = valorLecturaObligatorio;
        
        // Only these two observation flags are written from the arguments. observacionesObligadas
        // goes only to the base, and ObligarCampoObservaciones comes from its binding alone.
        this.ObservacionesTareaObligadas = observacionesTareaObligadas;
        this.ObligarCampoObservacionesEstadoIncorrecto = obligarCampoObservacionesEstadoIncorrecto;

        // Opening re-applies the reading's required state, and closing drops the subscriptions.
        this.Opened += PopupTareaVista_Opened;
        this.Closed += PopupTareaVista_Closed;
    }

    /// <summary>
    /// Same setup as the first constructor, but also hands interfazTarea to the base.
    /// </summary>
    public PopupTareaVista(InterfazTarea interfazTarea, FichaOTModeloVista fichaOTModeloVista, OperacionFicha operacion, bool otPendienteSincronizar,
        bool estadoRealizacionObligatorio, bool valorLecturaObligatorio, bool observacionesObligadas,
        long idEstadoRealizacionDefecto, bool obligarCampoObservacionesEstadoIncorrecto, bool observacionesTareaObligadas)
        : base(interfazTarea, fichaOTModeloVista, operacion, otPendienteSincronizar, estadoRealizacionObligatorio, valorLecturaObligatorio,
        observacionesObligadas, idEstadoRealizacionDefecto, obligarCampoObservacionesEstadoIncorrecto, observacionesTareaObligadas)
    {
        InitializeComponent();

        this.SetBinding(ObligarCampoObservacionesEstadoIncorrectoProperty,
                    "ObligarCampoObservacionesEstadoRealizacionIncorrecto");
        this.SetBinding(ObligarCampoObservacionesProperty, nameof(PopupTareaModeloVista.ObligarCampoObservaciones));
        this.SetBinding(ObservacionesTareaObligadasProperty, "ObservacionesTareaObligadas");
        this.SetBinding(TareaRealizacionProperty, nameof(PopupTareaModeloVista.TareaRealizacion));
        this.SetBinding(ValorLecturaProperty, nameof(PopupTareaModeloVista.ValorLectura));
        this.SetBinding(ValorLecturaMaxProperty, nameof(PopupTareaModeloVista.ValorLecturaMaximo));
        this.SetBinding(ValorLecturaMinProperty, nameof(PopupTareaModeloVista.ValorLecturaMinimo));
        this.SetBinding(UnidadMedidaProperty, nameof(PopupTareaModeloVista.UnidadMedida));
        this.Operacion = operacion;

        this.SetBinding(EstadoRealizacionObligatorioProperty, nameof(EstadoRealizacionObligatorio));
        this.SetBinding(ValorLecturaObligatorioProperty, nameof(ValorLecturaObligatorio));

        this.EstadoRealizacionObligatorio = estadoRealizacionObligatorio;
        this.ValorLecturaObligatorio = valorLecturaObligatorio;
        
        this.ObservacionesTareaObligadas = observacionesTareaObligadas;
        this.ObligarCampoObservacionesEstadoIncorrecto = obligarCampoObservacionesEstadoIncorrecto;

        this.Opened += PopupTareaVista_Opened;
        this.Closed += PopupTareaVista_Closed;
    }

    /// <summary>
    /// Unsubscribes every view the methods below may have subscribed, so no required-field
    /// notification stays attached to them after the popup closes.
    /// </summary>
    void PopupTareaVista_Closed(object sender, CommunityToolkit.Maui.Core.PopupClosedEventArgs e)
    {
        UtilidadesPresentacion.UnSubscribirNotificacionCampoObligatorio<PopupTareaModeloVista>(EditorObservaciones);
        UtilidadesPresentacion.UnSubscribirNotificacionCampoObligatorio<PopupTareaModeloVista>(Realizacion);
        UtilidadesPresentacion.UnSubscribirNotificacionCampoObligatorio<PopupTareaModeloVista>(ValorLectura);
    }

    /// <summary>
    /// Only the reading field is re-applied here. Realizacion and the observations are subscribed
    /// again only when their own flags or inputs are handled.
    /// </summary>
    void PopupTareaVista_Opened(object sender, CommunityToolkit.Maui.Core.PopupOpenedEventArgs e)
    {
        this.CambiarObligatoriedadCampoValorLectura(this.ValorLecturaObligatorio);
    }

    void EditorObservaciones_TextChanged(object sender, TextChangedEventArgs e)
	{
        // Writes the text back without emoticons. The counter below is computed from the cleaned
        // text, and null text counts as zero: for example, 12 characters with MaxLength 250 shows
        // "12/250".
        EditorObservaciones.Text = UtilidadesTexto.EliminarEmoticonos(EditorObservaciones.Text);
        this.NumeroCaracteresObservaciones.Text = (EditorObservaciones.Text ?? "").Length.ToString() + "/" + EditorObservaciones.MaxLength.ToString();
    }

    private static void OnTareaRealizacionPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        // Uses the new state to update both the observations requirement and the Realizada
        // checkbox; both methods accept null.
        if (bindable is PopupTareaVista popupTareaVista)
        {
            popupTareaVista.ObligaCampoObservacionesTareaRealizacionChanged((TareaRealizacion)newValue);
            popupTareaVista.InformaCheckRealizada((TareaRealizacion)newValue);
        }
    }

    private static void OnValorLecturaPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        // Casts the new value to double and checks again whether observations are required.
        if (bindable is PopupTareaVista popupTareaVista)
        {
            popupTareaVista.ValorLecturaChanged((double)newValue);
        }
    }

    private static void OnObligaCampoObservacionesPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        // Applies the raw flag alone, without the state and reading conditions that the other two
        // handlers combine.
        if (bindable is PopupTareaVista popupTareaVista)
        {
            popupTareaVista.ObligaCampoObservaciones((bool)newValue);
        }
    }

    private static void OnUnidadMedidaPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is PopupTareaVista popupTareaVista)
        {
            // A null unit becomes an empty string, so the small labels are shown.
            popupTareaVista.CambiaVisibilidadCamposUnidadMedida(newValue?.ToString() ?? string.Empty);
        }
    }

    private static void OnEstadoRealizacionObligatorioPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is PopupTareaVista popupEditarTarea)
        {
            popupEditarTarea.CambiarObligatoriedadCampoEstadoRealizacion((bool)newValue);
        }
    }

    private static void OnValorLecturaObligatorioPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is PopupTareaVista popupEditarTarea)
        {
            popupEditarTarea.CambiarObligatoriedadCampoValorLectura((bool)newValue);
        }
    }

    /// <summary>
    /// When required, subscribes the Realizacion view to required-field notifications and appends
    /// an asterisk to the translated label. Otherwise it unsubscribes and restores the plain label.
    /// </summary>
    public void CambiarObligatoriedadCampoEstadoRealizacion(bool estadoRealizacionObligatorio)
    {
        if (estadoRealizacionObligatorio)
        {
            View viewRealizacion = (View)this.FindByName("Realizacion");

            UtilidadesPresentacion.SubscribirNotificacionCampoObligatorio<PopupTareaModeloVista>(viewRealizacion);

            LabelRealizacion.Text = Traductor.Traducir("popupTarea.realizacion") + "*";
        }
        else
        {
            View viewRealizacion = (View)this.FindByName("Realizacion");

            UtilidadesPresentacion.UnSubscribirNotificacionCampoObligatorio<PopupTareaModeloVista>(viewRealizacion);

            LabelRealizacion.Text = Traductor.Traducir("popupTarea.realizacion");
        }
    }

    /// <summary>
    /// Same pattern for the reading field; the Opened handler also calls it with the current flag.
    /// </summary>
    public void CambiarObligatoriedadCampoValorLectura(bool valorLecturaObligatorio)
    {
        if (valorLecturaObligatorio)
        {
            View viewValorLectura = (View)this.FindByName("ValorLectura");

            UtilidadesPresentacion.SubscribirNotificacionCampoObligatorio<PopupTareaModeloVista>(viewValorLectura);

            LabelValorLectura.Text = Traductor.Traducir("popupTarea.valorLectura") + "*";
        }
        else
        {
            View viewValorLectura = (View)this.FindByName("ValorLectura");

            UtilidadesPresentacion.UnSubscribirNotificacionCampoObligatorio<PopupTareaModeloVista>(viewValorLectura);

            LabelValorLectura.Text = Traductor.Traducir("popupTarea.valorLectura");
        }
    }

    public void CambiaVisibilidadCamposUnidadMedida(string valorUnidadMedida)
    {
        // A unit longer than 10 characters shows the large labels, otherwise the small ones. Each
        // of the three pairs (reading, minimum, maximum) has exactly one label visible. For
        // example, "kWh" (3 characters) gives small labels, a 10-character unit is still small,
        // and 11 characters switches to large.
        if(valorUnidadMedida.Length > 10)
        {
            this.UnidadMedidaGrandeValorLectura.IsVisible = true;
            this.UnidadMedidaPequenaValorLectura.IsVisible = false;

            this.UnidadMedidaGrandeValorLecturaMinimo.IsVisible = true;
            this.UnidadMedidaPequenaValorLecturaMinimo.IsVisible = false;

            this.UnidadMedidaGrandeValorLecturaMaximo.IsVisible = true;
            this.UnidadMedidaPequenaValorLecturaMaximo.IsVisible = false;
        }
        else
        {
            this.UnidadMedidaGrandeValorLectura.IsVisible = false;
            this.UnidadMedidaPequenaValorLectura.IsVisible = true;

            this.UnidadMedidaGrandeValorLecturaMinimo.IsVisible = false;
            this.UnidadMedidaPequenaValorLecturaMinimo.IsVisible = true;

            this.UnidadMedidaGrandeValorLecturaMaximo.IsVisible = false;
            this.UnidadMedidaPequenaValorLecturaMaximo.IsVisible = true;
        }
    }

    /// <summary>
    /// Sets the observations requirement from the flag alone. This method,
    /// ObligaCampoObservacionesTareaRealizacionChanged and ValorLecturaChanged each overwrite both
    /// the label and the subscription, so whichever runs last decides the result.
    /// </summary>
    public void ObligaCampoObservaciones(bool obligarCampoObservaciones)
    {
        if (obligarCampoObservaciones)
        {
            this.TituloObservaciones.Text = Traductor.Traducir("popupTarea.observaciones") + "*";

            View viewObservaciones = (View)this.FindByName("EditorObservaciones");
            UtilidadesPresentacion.SubscribirNotificacionCampoObligatorio<PopupTareaModeloVista>(viewObservaciones);
        }
        else
        {
            this.TituloObservaciones.Text = Traductor.Traducir("popupTarea.observaciones");
            // The placeholder colour is reset only when the field stops being required.
            this.EditorObservaciones.PlaceholderColor = UtilidadesPresentacion.ColorPlaceHolder;
            View viewObservaciones = (View)this.FindByName("EditorObservaciones");
            UtilidadesPresentacion.UnSubscribirNotificacionCampoObligatorio<PopupTareaModeloVista>(viewObservaciones);

        }
    }

    /// <summary>
    /// Takes the current reading from ValorLecturaProperty and combines it with the new state. For
    /// example, with Min 10, Max 20, a reading of 25 and ObligarCampoObservaciones true,
    /// observations are required even when the state is correct.
    /// </summary>
    public void ObligaCampoObservacionesTareaRealizacionChanged(TareaRealizacion tareaRealizacion)
    {
        // A state only counts as incorrect once one is actually chosen (non-null with an Id). The
        // task-level flag forces observations regardless of the state, and so does an out-of-range
        // reading while range enforcement is on.
        double valorLecturaActual = (double)GetValue(ValorLecturaProperty);
        if ((tareaRealizacion != null && tareaRealizacion.Id != null && !tareaRealizacion.Correcto &&
            (this.ObligarCampoObservacionesEstadoIncorrecto ?? false)) ||
            ((valorLecturaActual < ValorLecturaMin || valorLecturaActual > ValorLecturaMax) && (ObligarCampoObservaciones ?? false)) ||
            (this.ObservacionesTareaObligadas ?? false))
        {
            this.TituloObservaciones.Text = Traductor.Traducir("popupTarea.observaciones") + "*";

            View viewObservaciones = (View)this.FindByName("EditorObservaciones");
            UtilidadesPresentacion.SubscribirNotificacionCampoObligatorio<PopupTareaModeloVista>(viewObservaciones);
        }
        else
        {
            this.TituloObservaciones.Text = Traductor.Traducir("popupTarea.observaciones");
            this.EditorObservaciones.PlaceholderColor = UtilidadesPresentacion.ColorPlaceHolder;

            View viewObservaciones = (View)this.FindByName("EditorObservaciones");
            UtilidadesPresentacion.UnSubscribirNotificacionCampoObligatorio<PopupTareaModeloVista>(viewObservaciones);
        }
    }

    public void InformaCheckRealizada(TareaRealizacion tareaRealizacion)
    {
        // Checks Realizada exactly when a state with a non-null Id is chosen and unchecks it
        // otherwise, so the checkbox follows the state.
        if (tareaRealizacion != null && tareaRealizacion.Id != null)
        {
            this.Realizada.IsChecked = true;
        }
        else
        {
            this.Realizada.IsChecked = false;
        }
    }

    public void ValorLecturaChanged(double valorLectura)
    {
        // Same three conditions as ObligaCampoObservacionesTareaRealizacionChanged, but it takes
        // the new reading as an argument and the state from TareaRealizacion, so both reach the
        // same result for the same inputs. For example, a reading of 5 with Min 10 and
        // ObligarCampoObservaciones null is not required when the other flags are false, because
        // null counts as false.
        if (((valorLectura < ValorLecturaMin || valorLectura > ValorLecturaMax) && (ObligarCampoObservaciones ?? false)) ||
            (ObservacionesTareaObligadas ?? false)
            || (TareaRealizacion != null && TareaRealizacion.Id != null && !TareaRealizacion.Correcto
            && (ObligarCampoObservacionesEstadoIncorrecto ?? false)))
        {
            this.TituloObservaciones.Text = Traductor.Traducir("popupTarea.observaciones") + "*";

            View viewObservaciones = (View)this.FindByName("EditorObservaciones");
            UtilidadesPresentacion.SubscribirNotificacionCampoObligatorio<PopupTareaModeloVista>(viewObservaciones);
        }
        else
        {
            this.TituloObservaciones.Text = Traductor.Traducir("popupTarea.observaciones");
            // As in ObligaCampoObservaciones, the placeholder colour is reset only on this branch.
            this.EditorObservaciones.PlaceholderColor = UtilidadesPresentacion.ColorPlaceHolder;

            View viewObservaciones = (View)this.FindByName("EditorObservaciones");
            UtilidadesPresentacion.UnSubscribirNotificacionCampoObligatorio<PopupTareaModeloVista>(viewObservaciones);
        }
    }

    /// <summary>
    /// Normalises the reading when focus leaves the entry. Text that parses as a double in the
    /// current culture is rewritten in the default format, so "0012" becomes "12"; text that does
    /// not parse is left untouched.
    /// </summary>
    private void DecimalUnfocused(object sender, FocusEventArgs e)
    {
        if (double.TryParse(((Entry)sender).Text, out double valor))
        {
            // The result is always written to ValorLectura, whichever Entry raised the event.
            this.ValorLectura.Text = valor.ToString();
        }
    }
}
