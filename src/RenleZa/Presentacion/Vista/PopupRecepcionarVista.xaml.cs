using CommunityToolkit.Maui.Views;

using RenleZa.Nucleo.Modelo;
using RenleZa.Nucleo.Utilidades;
using RenleZa.Presentacion.Controles;
using RenleZa.Presentacion.ModeloVista;
using RenleZa.Presentacion.Vista.Elemento;
using RenleZa.Recursos.Diccionario;

namespace RenleZa.Presentacion.Vista;

/// <summary>
/// Modal para recepcionar las solicitudes.
/// </summary>
public partial class PopupRecepcionarVista : BasePopup<PopupRecepcionarModeloVista>
{
    /// <summary>
    /// Propiedad para la recepción.
    /// </summary>
    public static readonly BindableProperty RecepcionAceptadaProperty =
        BindableProperty.Create(
            nameof(RecepcionAceptada),
            typeof(bool),
            typeof(PopupRecepcionarVista),
            default(bool),
            BindingMode.TwoWay,
            propertyChanged: null);

    /// <summary>
    /// Indica si se ha seleccionado la recepción aceptada.
    /// </summary>
    public bool RecepcionAceptada
    {
        get => (bool)GetValue(RecepcionAceptadaProperty);
        set => SetValue(RecepcionAceptadaProperty, value);
    }

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="idSolicitud"> Identificador de la solicitud. </param>
    /// <param name="funcRecargarListaSolicitudes"> Función para recargar las solicitudes. </param>
    /// <param name="funcRecargarFichaSolicitud"> Función para recargar la ficha de la solicitud. </param>
    public PopupRecepcionarVista
        (long? idSolicitud, Func<Task> funcRecargarListaSolicitudes = null, Action<Solicitud> funcRecargarFichaSolicitud = null) : base(idSolicitud, funcRecargarListaSolicitudes, funcRecargarFichaSolicitud)
    {
        InitializeComponent();
        // Binds this property two-way to the model's RecepcionAceptada, so each toggle reaches the
        // model.
        this.SetBinding(RecepcionAceptadaProperty, nameof(RecepcionAceptada));
    }

    /// <summary>
    /// Cambios en los checkbox.
    /// </summary>
    /// <param name="sender"> Lanzador del evento. </param>
    /// <param name="e"> Parámetros del evento. </param>
    private void AceptarChanged (object sender, CheckedChangedEventArgs e)
    {
        // Setting the other box fires its handler, but only when the value actually changes, so
        // the two handlers stop after one round and the boxes stay opposite.
        NoAceptarRecepcion.IsChecked = !e.Value;
        RecepcionAceptada = e.Value;
    }

    /// <summary>
    /// Cambios en los checkbox.
    /// </summary>
    /// <param name="sender"> Lanzador del evento. </param>
    /// <param name="e"> Parámetros del evento. </param>
    private void NoAceptarChanged (object sender, CheckedChangedEventArgs e)
    {
        AceptarRecepcion.IsChecked = !e.Value;

        if (AceptarRecepcion.IsChecked)
        {
            // Reassigns the translated text instead of trimming, which drops the asterisk added
            // when declining.
            LabelObservaciones.Text = Traductor.Traducir("popupRecepcionar.observaciones");
            UtilidadesPresentacion.LimpiarFoco(EditorObservaciones);
        }
        else
        {
            // Appends the required-field mark. The accept branch resets the full text, which
            // removes it, so the mark never stacks up while the boxes alternate.
            LabelObservaciones.Text += "*";
            UtilidadesPresentacion.SubscribirNotificacionCampoObligatorio
                <PopupRecepcionarModeloVista>(EditorObservaciones);
        }

        // Follows the accept box, so the flag matches the boxes whichever handler runs.
        RecepcionAceptada = AceptarRecepcion.IsChecked;
    }

    /// <summary>
    /// Cambio en el texto.
    /// </summary>
    /// <param name="sender"> Lanzador del evento. </param>
    /// <param name="e"> Parámetros del evento. </param>
    private void EditorObservaciones_TextChanged (object sender, TextChangedEventArgs e)
    {
        // Assigning Text raises TextChanged again. The second pass finds nothing left to strip, so
        // it stops there.
        EditorObservaciones.Text = UtilidadesTexto.EliminarEmoticonos(EditorObservaciones.Text);
        // Text may be null before the first input, so it counts as zero. For example, 12
        // characters with a limit of 200 shows "12/200".
        NumeroCaracteresObservaciones.Text =
            (EditorObservaciones.Text ?? "").Length + "/" + EditorObservaciones.MaxLength;
    }
}
