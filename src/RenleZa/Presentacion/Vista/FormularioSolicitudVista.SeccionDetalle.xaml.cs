/*
 * Builds one section of the request form in C# code instead of markup, as a single vertical stack
 * of blocks that appear top to bottom in the order they are added at the end. Each block binds its
 * visibility or enabled state to a flag on FormularioSolicitudModeloVista and wraps controls bound
 * to that view model's values, so the view model alone decides what shows and what can be edited.
 * Binding paths come from nameof, which keeps renames checked at compile time, but they only
 * resolve if the inherited BindingContext is that view model.
 */
using RenleZa.Nucleo.Elementos;
using RenleZa.Presentacion.ModeloVista;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Win32;
using RenleZa.Nucleo.Componentes;
using RenleZa.Nucleo.Modelo;

namespace RenleZa.Presentacion.Vista;

public partial class FormularioSolicitudVista : BaseContentPage<FormularioSolicitudModeloVista>
{
    /// <summary>
    /// Construye la sección del formulario con la hora de entrega prevista, el registro,
    /// el estado, los atributos de la solicitud, las fotos y los botones de acción
    /// </summary>
    View CrearSeccionDetalleSolicitud()
    {
        var contenedorHoraEntregaPrevista = new Grid();
        // The grid and the picker inside it both bind to ActivarFechaEntregaPrevista, so they
        // switch on and off together.
        contenedorHoraEntregaPrevista.SetBinding(VisualElement.IsEnabledProperty, nameof(FormularioSolicitudModeloVista.ActivarFechaEntregaPrevista));

        var horaEntregaPrevista = new TimePicker();
        horaEntregaPrevista.SetBinding(VisualElement.IsEnabledProperty, nameof(FormularioSolicitudModeloVista.ActivarFechaEntregaPrevista));
        // TimePicker.Time is a TimeSpan, so HoraEntregaPrevista must be a TimeSpan or convert to
        // one.
        horaEntregaPrevista.SetBinding(TimePicker.TimeProperty, nameof(FormularioSolicitudModeloVista.HoraEntregaPrevista));
        contenedorHoraEntregaPrevista.Children.Add(horaEntregaPrevista);

        var contenedorRegistro = new VerticalStackLayout();
        // MostrarFechaRegistro hides the whole date and time group. Inside it, only the date has
        // its own enabled flag, so the time picker stays editable whenever the group is shown.
        contenedorRegistro.SetBinding(VisualElement.IsVisibleProperty, nameof(FormularioSolicitudModeloVista.MostrarFechaRegistro));

        var fechaRegistro = new DatePicker();
        fechaRegistro.SetBinding(VisualElement.IsEnabledProperty, nameof(FormularioSolicitudModeloVista.ActivarFechaRegistro));
        fechaRegistro.SetBinding(DatePicker.DateProperty, nameof(FormularioSolicitudModeloVista.FechaRegistro));
        contenedorRegistro.Children.Add(fechaRegistro);

        var horaRegistro = new TimePicker();
        horaRegistro.SetBinding(TimePicker.TimeProperty, nameof(FormularioSolicitudModeloVista.HoraRegistro));
        contenedorRegistro.Children.Add(horaRegistro);

        var contenedorEstado = new VerticalStackLayout();
        contenedorEstado.SetBinding(VisualElement.IsVisibleProperty, nameof(FormularioSolicitudModeloVista.MostrarEstado));

        var nombreEstado = new Label();
        nombreEstado.SetBinding(Label.TextProperty, nameof(FormularioSolicitudModeloVista.NombreEstado));
        contenedorEstado.Children.Add(nombreEstado);

        var contenedorInmueble = new VerticalStackLayout();
        contenedorInmueble.SetBinding(VisualElement.IsVisibleProperty, nameof(FormularioSolicitudModeloVista.MostrarInmueble));

        var selectorInmueble = new Picker();
        // SelectedItem binds two-way by default, so choosing an entry writes Inmueble back to the
        // view model.
        selectorInmueble.SetBinding(Picker.SelectedItemProperty, nameof(FormularioSolicitudModeloVista.Inmueble));
        // The title is the prompt text the picker shows when no item is selected.
        selectorInmueble.SetBinding(Picker.TitleProperty, nameof(FormularioSolicitudModeloVista.TextoInmueble));
        contenedorInmueble.Children.Add(selectorInmueble);

        var contenedorZona = new VerticalStackLayout();
        contenedorZona.SetBinding(VisualElement.IsVisibleProperty, nameof(FormularioSolicitudModeloVista.MostrarZona));

        var textoZona = new Label();
        textoZona.SetBinding(Label.TextProperty, nameof(FormularioSolicitudModeloVista.TextoZona));
        contenedorZona.Children.Add(textoZona);

        var contenedorElemento = new VerticalStackLayout();
        contenedorElemento.SetBinding(VisualElement.IsVisibleProperty, nameof(FormularioSolicitudModeloVista.MostrarElemento));

        var textoElemento = new Label();
        textoElemento.SetBinding(Label.TextProperty, nameof(FormularioSolicitudModeloVista.TextoElemento));
        contenedorElemento.Children.Add(textoElemento);

        var contenedorUbicacion = new VerticalStackLayout();
        contenedorUbicacion.SetBinding(VisualElement.IsVisibleProperty, nameof(FormularioSolicitudModeloVista.MostrarUbicacion));

        var etiquetaUbicacion = new Label();
        // The label's text comes from the view model, so the field caption can change at run time
        // rather than being fixed here.
        etiquetaUbicacion.SetBinding(Label.TextProperty, nameof(FormularioSolicitudModeloVista.TagCampoUbicacion));
        contenedorUbicacion.Children.Add(etiquetaUbicacion);

        var ubicacion = new Entry();
        ubicacion.SetBinding(VisualElement.IsEnabledProperty, nameof(FormularioSolicitudModeloVista.ActivarUbicacion));
        // Only the placeholder colour is bound. It changes together with the other attribute
        // fields through PlaceHolderColorAtributos.
        ubicacion.SetBinding(Entry.PlaceholderColorProperty, nameof(FormularioSolicitudModeloVista.PlaceHolderColorAtributos));
        ubicacion.SetBinding(Entry.TextProperty, nameof(FormularioSolicitudModeloVista.Ubicacion));
        contenedorUbicacion.Children.Add(ubicacion);

        var contenedorFotos = new VerticalStackLayout();
        contenedorFotos.SetBinding(VisualElement.IsVisibleProperty, nameof(FormularioSolicitudModeloVista.MostrarFotos));

        var carruselFotos = new CarouselView();
        // This is a compound path. If CarrouselImagenes is null, the path resolves to null and the
        // carousel stays empty. It refreshes when either level raises a property change.
        carruselFotos.SetBinding(ItemsView.ItemsSourceProperty, $"{nameof(FormularioSolicitudModeloVista.CarrouselImagenes)}.{nameof(CarrouselImagenes.Imagenes)}");
        // The item template is built by another method of this same partial class.
        carruselFotos.ItemTemplate = CrearPlantillaImagenCarrousel();
        contenedorFotos.Children.Add(carruselFotos);

        var indicadorFotos = new IndicatorView();
        // The indicator's context is the same CarrouselImagenes object. Assigning it to the
        // carousel's IndicatorView then lets the carousel supply the dot count and the current
        // position.
        indicadorFotos.SetBinding(BindableObject.BindingContextProperty, nameof(FormularioSolicitudModeloVista.CarrouselImagenes));
        carruselFotos.IndicatorView = indicadorFotos;
        contenedorFotos.Children.Add(indicadorFotos);

        // The two transparent 10-unit spacers share MostrarLineaVacia, so they add 20 units of gap
        // together or none at all.
        var lineaVaciaSuperior = new BoxView { HeightRequest = 10, Color = Colors.Transparent };
        lineaVaciaSuperior.SetBinding(VisualElement.IsVisibleProperty, nameof(FormularioSolicitudModeloVista.MostrarLineaVacia));

        var lineaVaciaInferior = new BoxView { HeightRequest = 10, Color = Colors.Transparent };
        lineaVaciaInferior.SetBinding(VisualElement.IsVisibleProperty, nameof(FormularioSolicitudModeloVista.MostrarLineaVacia));

        var botonLeerQR = new Button { Text = "Leer QR" };
        // The QR button appears only when MostrarQR is true. What it does is left entirely to
        // CommandLeerQR.
        botonLeerQR.SetBinding(VisualElement.IsVisibleProperty, nameof(FormularioSolicitudModeloVista.MostrarQR));
        botonLeerQR.SetBinding(Button.CommandProperty, nameof(FormularioSolicitudModeloVista.CommandLeerQR));

        var botonEnviar = new Button { Text = "Enviar" };
        // The send button has no visibility binding, so it is always shown. Its command's
        // CanExecute is the only thing that can disable it.
        botonEnviar.SetBinding(Button.CommandProperty, nameof(FormularioSolicitudModeloVista.CommandEnviarSolicitud));

        var botonRecepcionar = new Button { Text = "Recepcionar" };
        botonRecepcionar.SetBinding(VisualElement.IsVisibleProperty, nameof(FormularioSolicitudModeloVista.MostrarBotonRecepcionar));
        // This opens the reception popup through the view model command rather than handling the
        // click in the view.
        botonRecepcionar.SetBinding(Button.CommandProperty, nameof(FormularioSolicitudModeloVista.CommandAbrirPopupRecepcionarSolicitud));

        // In a VerticalStackLayout, a hidden child takes no space, so blocks turned off by their
        // Mostrar flags collapse and the blocks below them move up.
        return new VerticalStackLayout
        {
            Children =
            {
                contenedorHoraEntregaPrevista,
                contenedorRegistro,
                contenedorEstado,
                contenedorInmueble,
                contenedorZona,
                contenedorElemento,
                contenedorUbicacion,
                contenedorFotos,
                lineaVaciaSuperior,
                lineaVaciaInferior,
                botonLeerQR,
                botonEnviar,
                botonRecepcionar
            }
        };
    }
}
