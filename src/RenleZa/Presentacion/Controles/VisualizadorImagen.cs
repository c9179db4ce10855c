using RenleZa.Nucleo.Utilidades;
using RenleZa.Recursos.Diccionario;

namespace RenleZa.Presentacion.Controles;

/// <summary>
/// Page that shows one image of a carousel at full size. With the delete button on, the toolbar
/// offers to delete it: after the user confirms, EliminarImagen runs and the page closes.
/// </summary>
public class VisualizadorImagen : ContentPage
{
    /// <summary>
    /// Set by whoever opens the viewer; it removes the image from its owner.
    /// </summary>
    public Action EliminarImagen { get; set; }

    public VisualizadorImagen(ImageSource imagen, bool activarBotonEliminar, string titulo = null)
    {
        Title = titulo;
        BackgroundColor = Colors.Black;

        if (imagen != null)
        {
            Content = new Image
            {
                Source = imagen,
                Aspect = Aspect.AspectFit,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill
            };
        }
        else
        {
            Content = new Label
            {
                Text = Traductor.Traducir("visualizadorImagen.noFoto"),
                TextColor = Colors.White,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
        }

        if (activarBotonEliminar)
        {
            ToolbarItems.Add(new ToolbarItem
            {
                Text = Traductor.Traducir("visualizadorImagen.tituloEliminarImagen"),
                IconImageSource = "icono_cancelar",
                Order = ToolbarItemOrder.Primary,
                Command = new Command(async () => await PreguntarEliminarImagen())
            });
        }
    }

    private async Task PreguntarEliminarImagen()
    {
        try
        {
            bool eliminar = await UtilidadesDialogos.Pregunta(Traductor.Traducir("visualizadorImagen.preguntaEliminarImagen"),
                Traductor.Traducir("visualizadorImagen.tituloEliminarImagen"));
            if (eliminar)
            {
                EliminarImagen?.Invoke();
                await Navigation.PopAsync();
            }
        }
        catch (Exception ex)
        {
            Log.e("Error al eliminar la imagen del visualizador.", ex);
            UtilidadesDialogos.Toast(Traductor.Traducir("general.errorInterno"));
        }
    }
}
