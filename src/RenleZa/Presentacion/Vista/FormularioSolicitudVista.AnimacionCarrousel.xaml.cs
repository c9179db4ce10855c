/*
 * Supplies the carousel item template and reacts when a carousel image becomes active. Images are
 * subscribed to when added to the page and unsubscribed when removed. On activation, the view
 * model receives a new ImagenCarrousel holding the same image with both display flags off, and the
 * image is then animated toward the frame.
 */
using CommunityToolkit.Maui.Views;
using CommunityToolkit.Maui.Core;
using AppValvaLix.Presentacion.Vista.solicitudes;
using RenleZa.Nucleo;
using RenleZa.Nucleo.Componentes;
using RenleZa.Presentacion.ModeloVista;

namespace RenleZa.Presentacion.Vista;

public partial class FormularioSolicitudVista : BaseContentPage<FormularioSolicitudModeloVista>
{
    #region --Propiedades-
    private Storyboard _storyboard;
    #endregion

    #region -- Plantillas --
    private static DataTemplate CrearPlantillaImagenCarrousel()
    {
        return new DataTemplate(() =>
        {
            var imagenCarrousel = new ImagenCarrousel();
            imagenCarrousel.SetBinding(ImagenCarrousel.ActivarProperty, nameof(ImagenCarrousel.Activar));
            imagenCarrousel.SetBinding(ImagenCarrousel.MostrarImagenProperty, nameof(ImagenCarrousel.MostrarImagen));
            imagenCarrousel.SetBinding(ImagenCarrousel.MostrarImagenCargandoProperty, nameof(ImagenCarrousel.MostrarImagenCargando));
            // With the item itself as context, each of the other bindings reads the same-named
            // property of the bound item.
            imagenCarrousel.SetBinding(BindingContextProperty, ".");
            imagenCarrousel.SetBinding(ImagenCarrousel.ImagenProperty, nameof(ImagenCarrousel.Imagen));
            return imagenCarrousel;
        });
    }
    #endregion

    #region -- Eventos Personalizados -- 
    protected override void OnControlAdded(IView control, int controlIndex)
    {
        if (control is ImagenCarrousel imagenCarrousel)
        {
            imagenCarrousel.IsActivoChanged += ImagenCarrouselOnIsActivoChanged;
        }
    }

    protected override void OnControlRemoved(IView control, int controlIndex)
    {
        if (control is ImagenCarrousel imagenCarrousel)
        {
            // Detaching here stops removed images from starting animations.
            imagenCarrousel.IsActivoChanged -= ImagenCarrouselOnIsActivoChanged;
        }
        base.OnControlRemoved(control, controlIndex);
    }

    private async void ImagenCarrouselOnIsActivoChanged(object sender, EventArgs e)
    {
        if (sender is ImagenCarrousel carrousel)
        {
            // Only a change to active does anything; a change to inactive is ignored.
            if (carrousel.IsActivo)
            {
                ViewModel.ImagenCarrouselActivo = new ImagenCarrousel
                    { Imagen = carrousel.Imagen, MostrarImagen = false, MostrarImagenCargando = false };
                // The frame animation starts about 200 ms after the view model is updated.
                await Task.Delay(200);
                AnimarImagenHaciaFrame(carrousel, imagenArchivo);
            }
        }
    }
    #endregion
}
