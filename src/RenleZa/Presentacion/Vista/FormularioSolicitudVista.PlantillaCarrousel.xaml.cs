/*
 * Builds, in code, the item template for an image carousel on the request form page. Each item
 * becomes a Grid that stacks three frames in the same cell: a camera placeholder, a loading
 * spinner and the picked image. Which frame shows depends on the item's "Imagen", "MostrarImagen"
 * and "MostrarImagenCargando" values, with data triggers fed by converters looked up by key. Tap
 * commands come from the page's FormularioSolicitudModeloVista through an ancestor binding
 * context, because the template's own binding context is the carousel item.
 */
namespace RenleZa.Presentacion.Vista;

using RenleZa.Presentacion.Converter;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using RenleZa.Presentacion.Controles;
using RenleZa.Recursos.Diccionario;
using Microsoft.Maui.Controls.Shapes;

public partial class FormularioSolicitudVista : BaseContentPage<ModeloVista.FormularioSolicitudModeloVista>
{
    /// <summary>
    /// The factory lambda builds a fresh Grid and frames for each realized item. Children added
    /// later draw on top, so the image frame sits above the spinner and the camera frame.
    /// </summary>
    private DataTemplate CrearPlantillaImagenCarrousel()
    {
        return new DataTemplate(() =>
        {
            var contenedor = new Grid();
            // "Activar" is read from the carousel item, so an item can hide its whole cell.
            contenedor.SetBinding(VisualElement.IsVisibleProperty, new Binding("Activar"));
            contenedor.Children.Add(CrearMarcoImagen());
            contenedor.Children.Add(CrearMarcoImagenCargando());
            contenedor.Children.Add(CrearMarcoImagenForm());
            return contenedor;
        });
    }

    /// <summary>
    /// Page resources are searched before application resources, so a page-level entry overrides an
    /// application entry with the same key. Returns null when neither has the key or the entry is
    /// not an IValueConverter; the Binding then passes the raw value to the trigger.
    /// </summary>
    private IValueConverter ObtenerConvertidorRecurso(string clave)
    {
        if (Resources != null && Resources.TryGetValue(clave, out var recurso))
            return recurso as IValueConverter;

        if (Application.Current != null && Application.Current.Resources.TryGetValue(clave, out recurso))
            return recurso as IValueConverter;

        return null;
    }

    private Frame CrearMarcoImagen()
    {
        var toque = new TapGestureRecognizer();
        // The open-selector command lives under CarrouselImagenes on the page view model, not on
        // the item, which is why the source walks up to the ancestor binding context.
        toque.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("CarrouselImagenes.CommandAbrirSelector", source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(ModeloVista.FormularioSolicitudModeloVista))));

        var marco = new Frame
        {
            Margin = 10,
            Padding = 10,
            BorderColor = Colors.Silver,
            CornerRadius = 10,
            HasShadow = false,
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.FillAndExpand,
            Content = new Image()
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Source = ImageSource.FromFile("icono_camara"),
                VerticalOptions = LayoutOptions.CenterAndExpand,
            },

            GestureRecognizers =
            {
                toque
            },

            Triggers =
            {
                new DataTrigger(typeof(Frame))
                {
                    // When the "IsNotNull" converter turns Imagen into a value matching "True",
                    // this setter hides the camera placeholder so it does not cover the image.
                    Setters =
                    {
                        new Setter
                        {
                            Property = VisualElement.IsVisibleProperty,
                            Value = false
                        }
                    },
                    Binding = new Binding("Imagen", converter: ObtenerConvertidorRecurso("IsNotNull")),
                    Value = "True"
                }
            }
        };
        // Visibility is MostrarImagen passed through "InverseBool", so a true MostrarImagen hides
        // the placeholder.
        marco.SetBinding(VisualElement.IsVisibleProperty, new Binding("MostrarImagen", converter: ObtenerConvertidorRecurso("InverseBool")));
        return marco;
    }

    private Frame CrearMarcoImagenForm()
    {
        var toque = new TapGestureRecognizer();
        toque.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(
                                 path: "SeleccionarImagenCommand",
                                 source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(ModeloVista.FormularioSolicitudModeloVista))));
        // Binding to "." passes the carousel item itself, so SeleccionarImagenCommand knows which
        // slot was tapped.
        toque.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));

        var imagen = new Image
        {
            Aspect = Aspect.AspectFill,
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.FillAndExpand,
        };
        // AspectFill with IsClippedToBounds and zero padding crops the picture to the frame's
        // rounded corners.
        imagen.SetBinding(Image.SourceProperty, new Binding("Imagen"));

        return new Frame
        {
            Margin = 10,
            Padding = 0,
            CornerRadius = 10,
            HasShadow = false,
            HorizontalOptions = LayoutOptions.FillAndExpand,
            IsClippedToBounds = true,
            VerticalOptions = LayoutOptions.FillAndExpand,

            Content = imagen,

            GestureRecognizers =
            {
                toque
            },

            Triggers =
            {
                new DataTrigger(typeof(Frame))
                {
                    // Hides the image frame when the "IsNull" converter reports "True" for Imagen,
                    // leaving the placeholder or spinner visible.
                    Setters =
                    {
                        new Setter
                        {
                            Property = VisualElement.IsVisibleProperty,
                            Value = false
                        }
                    },
                    Binding = new Binding("Imagen", converter: ObtenerConvertidorRecurso("IsNull")),
                    Value = "True"
                }
            }
        };
    }

    /// <summary>
    /// The spinner frame has no tap recognizer, so taps do nothing while an image is loading.
    /// </summary>
    private Frame CrearMarcoImagenCargando()
    {
        var marco = new Frame
        {
            Margin = 10,
            Padding = 0,
            CornerRadius = 10,
            HasShadow = false,
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.FillAndExpand,
            Content = new ActivityIndicator()
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                IsRunning = true,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Color = Colors.Silver,
            },
            Triggers =
            {
                new DataTrigger(typeof(Frame))
                {
                    Setters =
                    {
                        new Setter
                        {
                            Property = VisualElement.IsVisibleProperty,
                            Value = false
                        }
                    },
                    Binding = new Binding("Imagen", converter: ObtenerConvertidorRecurso("IsNotNull")),
                    Value = "True"
                }
            }
        };
        // The spinner shows only while MostrarImagenCargando is true, and its trigger also hides
        // it once the "IsNotNull" converter yields "True" for Imagen.
        marco.SetBinding(VisualElement.IsVisibleProperty, new Binding("MostrarImagenCargando"));
        return marco;
    }
}
