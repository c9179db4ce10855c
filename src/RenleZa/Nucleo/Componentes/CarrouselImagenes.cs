
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Storage;
using Microsoft.Maui.Controls.PlatformConfiguration;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Schema;

using RenleZa.Presentacion.Controles;
using RenleZa.Recursos.Diccionario;
using RenleZa.Nucleo.Modelo;
using RenleZa.Nucleo.Utilidades;
using RenleZa.Nucleo.Elementos;
using Microsoft.Maui.Controls;

namespace RenleZa.Nucleo.Componentes
{
    /// <summary>
    /// Clase que gestiona un carrousel de imágenes de la aplicación.
    /// </summary>
    public class CarrouselImagenes : INotifyPropertyChanged
    {
        #region ATRIBUTOS

        /// <summary>
        /// Page que contiene la creación de la vista del control de imágenes.
        /// </summary>
        private readonly SelectorImagenPage Page;

        #endregion

        #region VARIABLES Y PROPIEDADES

        /// <summary>
        /// Four slots by default. The constructor may replace this once; after that the slot count
        /// never changes.
        /// </summary>
        private readonly int NUMERO_IMAGENES = 4;


        private ObservableCollection<ImagenCarrousel> _Imagenes;
        /// <summary>
        /// Colección de las imágenes.
        /// </summary>
        public ObservableCollection<ImagenCarrousel> Imagenes
        {
            get => _Imagenes;
            set
            {
                if (_Imagenes != value)
                {
                    _Imagenes = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Imagenes)));
                }
            }
        }

        /// <summary>
        /// Comando que abre el selector de imágenes.
        /// </summary>
        public IAsyncCommand CommandAbrirSelector
        {
            get
            {
                // Every read of this property builds a new selector page and a new command.
                var selector = new SelectorImagenPage(AbrirCamara, AbrirGaleria);
                return new AsyncCommand(selector.AbrirPopUp);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion 

        #region CONSTRUCTOR
        /// <summary>
        /// Constructor de la clase <see cref="CarrouselImagenes"/>.
        /// </summary>
        /// <param name="numeroFotos">Número de fotos parametrizadas en el carrousel.</param>
        public CarrouselImagenes(int? numeroFotos = null)
        {
            // A null, zero or negative numeroFotos keeps the default of 4.
            if (numeroFotos != null && numeroFotos > 0)
            {
                NUMERO_IMAGENES = (int)numeroFotos;
            }

            // All slots are created empty up front. Adding an image fills a slot and never grows
            // the collection.
            Imagenes = new ObservableCollection<ImagenCarrousel>();

            for (int i = 0; i < NUMERO_IMAGENES; i++)
            {
                Imagenes.Add(new ImagenCarrousel());
            }

            Page = new SelectorImagenPage(AbrirCamara, AbrirGaleria);
        }
        #endregion

        #region EVENTOS
        /// <summary>
        /// Función que abre la cámara.
        /// </summary>
        public async Task AbrirCamara()
        {
            try
            {
                ControlMultimedia tomar = new ControlMultimedia();
                // The callback is set before the camera opens, so the captured photo goes to
                // AgregarImagen.
                tomar.DocumentoObtenido = AgregarImagen;
                await tomar.AbrirCamara();
            }
            catch (ControlMultimediaPermissionException e)
            {
                Log.e(e.Message, e);
                UtilidadesDialogos.Alerta(e.Message);
            }
            catch (Exception e)
            {
                Log.e(e.Message, e);
                UtilidadesDialogos.Alerta(Traductor.Traducir("general.camaraNoDisponible"));
            }
        }

        /// <summary>
        /// Función que abre el explorador de archivos.
        /// </summary>
        public async Task AbrirGaleria()
        {
            try
            {
                ControlMultimedia tomar = new ControlMultimedia();
                // The callback is set before the gallery opens, so the chosen photo goes to
                // AgregarImagen.
                tomar.DocumentoObtenido = AgregarImagen;
                await tomar.AbrirGaleria();
            }
            catch (ControlMultimediaPermissionException e)
            {
                Log.e(e.Message, e);
                UtilidadesDialogos.Alerta(e.Message);
            }
            catch (Exception e)
            {
                Log.e(e.Message, e);
                UtilidadesDialogos.Alerta(Traductor.Traducir("general.galeriaNoDisponible"));
            }
        }


        /// <summary>
        /// Proceso después de obtener una imagen desde la cámara o la galería.
        /// </summary>
        /// <param name="documentoStream">Imagen obtenida.</param>
        public void AgregarImagen(DocumentoStream documentoStream)
        {
            var documentImageSource = Codificador.StreamToImageSource(documentoStream.Stream);
            // Filling the slot is not awaited. Errors raised there are handled by the catch inside
            // the async overload.
            Task.Run(async () => await AgregarImagen(imageSource: documentImageSource ));
        }

        /// <summary>
        /// Agrega una imagen a la primera posición disponible del carrousel.
        /// </summary>
        /// <param name="imageSource">Imagen a agregar.</param>
        /// <param name="nombreImagen">Nombre de la imagen a agregar.</param>
        /// <param name="idImagen">Id de la imagen</param>
        public async Task AgregarImagen(ImageSource imageSource,  string nombreImagen = null, long? idImagen = null)
        {
            try
            {
                // The free slot is looked up before dispatching to the main thread. When every
                // slot is full (-1), the image is dropped without notice.
                var firstSlotEmpty = PrimeraImagenVacia();
                if (firstSlotEmpty >= 0)
                {
                    await MainThread.InvokeOnMainThreadAsync(() =>
                    {
                        // A copy is assigned back so the Imagenes setter sees a new reference and
                        // raises its change. The slot objects are shared, so their own setters
                        // also notify.
                        var imagenes = new ObservableCollection<ImagenCarrousel>(Imagenes);
                        var imagen = imagenes[firstSlotEmpty];
                        imagen.Id = idImagen;
                        // ddMMyyHHmmss gives 12 digits, so the name has the form IMG_ plus 12
                        // digits plus .jpg. Two images added in the same second get the same name.
                        imagen.Nombre = nombreImagen ?? ("IMG_" + UtilidadesFecha.ObtenerFechaActual().ToString("ddMMyyHHmmss") + ".jpg");//Solo la información la añadimos a la imagen cuando visualmente está completo
                        imagen.Imagen = imageSource ;
                        imagen.MostrarImagenCargando = false;
                        imagen.MostrarImagen = true;//La mostramos para que se active el botón de aceptar 
                        Imagenes = imagenes;
                        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Imagenes)));
                    });
                }
            }
            catch (Exception ex)
            {
                Log.e("Error al agregar una imagen.", ex);
                UtilidadesDialogos.Toast(Traductor.Traducir("general.errorInterno"));
            }
        }

        /// <summary>
        /// Proceso después eliminar una imagen de la posición i del carrousel.
        /// </summary>
        /// <param name="indiceImagen">Array que pertenece a la posición del carrousel donde se quiere eliminar.</param>
        private void EliminarImagen(int indiceImagen)
        {
            try
            {
                // NUMERO_IMAGENES equals Imagenes.Count because the slot count is fixed.
                // Out-of-range indexes are ignored.
                if (indiceImagen >= 0 && indiceImagen < NUMERO_IMAGENES)
                {
                    // Both steps go through the main thread in this order, so the slot is cleared
                    // before compaction moves the filled slots forward.
                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        Imagenes[indiceImagen].Nulificar();
                    });
                    OrdenarImagenesNullAlFinal();
                }
            }
            catch (Exception ex)
            {
                Log.e("Error al eliminar una imagen (id = " + indiceImagen + ").", ex);
                UtilidadesDialogos.Toast(Traductor.Traducir("general.errorInterno"));
            }
        }

        /// <summary>
        /// Ordena la colección de imágenes poniendo como primera opción la que esta disponible.
        /// </summary>
        private void OrdenarImagenesNullAlFinal()
        {
            MainThread.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    // Each empty slot is swapped with the next filled slot after it, which keeps
                    // the images in order. For example, [null, A, null, B] becomes [A, B, null,
                    // null].
                    for (int izq = 0; izq < Imagenes.Count; izq++)
                    {
                        if (Imagenes[izq].Imagen == null)
                        {
                            for (int der = izq + 1; der < Imagenes.Count; der++)
                            {
                                if (Imagenes[der].Imagen != null)
                                {
                                    SwapFoto(izq, der);
                                    break;
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Log.e("Error al ordenar el Grid de imágenes.", ex);
                    UtilidadesDialogos.Toast(Traductor.Traducir("general.errorInterno"));
                }
            });
        }

        /// <summary>
        /// Realiza un swap entre dos imágenes del carrousel.
        /// </summary>
        /// <param name="i">Posición i a cambiar.</param>
        /// <param name="j">Posición j a cambiar.</param>
        private void SwapFoto(int i, int j)
        {
            // Assigning through the indexer raises Replace notifications. The slot objects are
            // swapped, not their contents.
            var temporal = Imagenes[i];
            Imagenes[i] = Imagenes[j];
            Imagenes[j] = temporal;
        }


        /// <summary>
        /// Obtiene la primera posición vacía del carrousel.
        /// </summary>
        /// <returns>Entero –1 cuando no hay espacio disponible.</returns>
        private int PrimeraImagenVacia()
        {
            for (int i = 0; i < Imagenes.Count; i++)
            {
                // A slot counts as free only by its Imagen being null, whatever its Id or flags
                // say.
                if (Imagenes[i].Imagen == null)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Obtiene las imagenes cargadas en la vista y que no tienen identificador.
        /// </summary>
        /// <returns>Lista con las imagenes sin identificador.</returns>
        public List<Documento<ImageSource>> ObtenerNuevasImagenes()
        {
            var imagenes = new List<Documento<ImageSource>>();

            foreach (var documentoCarrousel in Imagenes)
            {
                // Images that were loaded with an Id are existing ones and are left out. Only
                // images added in this session are returned.
                if (documentoCarrousel.Imagen != null && documentoCarrousel.Id == null)
                {
                    var nuevaImagen = new Documento<ImageSource>()
                    {
                        Nombre = UtilidadesArchivos.ObtenerNombreSinExtension(documentoCarrousel.Nombre),
                        Contenido = documentoCarrousel.Imagen,
                        Extension =  UtilidadesArchivos.ObtenerExtension(documentoCarrousel.Nombre)
                    };
                    imagenes.Add(nuevaImagen);
                }
            }
            return imagenes;
        }

        /// <summary>
        /// Obtiene los identificadores de las imágenes que han sido eliminadas del control.
        /// </summary>
        /// <param name="idsOriginales">Lista de ids pertenecientes a las imágenes usados en la carga inicial.</param>
        /// <returns>Lista de Ids eliminados.</returns>
        public List<long?> ObtenerImagenesEliminadas(List<long?> idsOriginales)
        {
            var idsEliminados = new List<long?>();

            // A null or empty list returns an empty list.
            if (idsOriginales != null && idsOriginales.Count > 0)
            {
                foreach (var id in idsOriginales)
                {
                    // A null entry in idsOriginales equals any slot whose Id is null, so it is
                    // reported only when every slot has an Id.
                    if (!Imagenes.Any(documento => documento != null && id.Equals(documento.Id)))
                    {
                        idsEliminados.Add(id);
                    }
                }
            }

            return idsEliminados;
        }

        /// <summary>
        /// Abre el visualizador de imágenes y activa el botón de eliminación.
        /// </summary>
        /// <param name="imagenCarrousel">Imagen a visualizar.</param>
        public async Task AbrirVisualizador(ImagenCarrousel imagenCarrousel, bool activarBotonEliminar)
        {
            int indiceImagen;
            try
            {
                // The index is captured now. The delete callback later clears whatever slot sits
                // at this position when it runs.
                indiceImagen = Imagenes.IndexOf(imagenCarrousel);
                if (imagenCarrousel != null && imagenCarrousel.Imagen != null && indiceImagen >= 0)
                {
                    var visualizador = new VisualizadorImagen(imagenCarrousel.Imagen, activarBotonEliminar)
                    {
                        EliminarImagen = () =>
                        {
                            EliminarImagen(indiceImagen);
                        }
                    };
                    // Pushes onto the navigation stack of Application.Current.MainPage.
                    await Application.Current.MainPage.Navigation.PushAsync(visualizador);
                }
            }
            catch (Exception ex)
            {
                Log.e("Error al abrir el visualizador de imágenes.", ex);
                UtilidadesDialogos.Toast(Traductor.Traducir("general.errorInterno"));
            }
        }

        /// <summary>
        /// Cambia el estado de las imágenes que aparecerán en el carrousel a estado cargando.
        /// </summary>
        /// <param name="numeroImagenes">Número de imágenes cargandose en el carrousel.</param>
        public async Task ImagenesCargando(int numeroImagenes)
        {
            // Loading starts at the first empty slot and the count is clamped to the free slots.
            // For example, on 4 empty slots 6 requested marks 4 as loading; 2 requested marks
            // slots 0–1 as loading and disables slots 2–3. Slots already holding images are kept.
            var inicio = PrimeraImagenVacia();
            if (inicio < 0)
            {
                inicio = Imagenes.Count;
            }
            var fin = (Imagenes.Count - inicio < numeroImagenes) ? Imagenes.Count : inicio + numeroImagenes;

            for (int i = inicio; i < fin; i++)
            {
                // The lambda captures the shared loop variable. Each dispatch is awaited before i
                // advances, so it reads the intended slot.
                await MainThread.InvokeOnMainThreadAsync(() =>
                {
                    Imagenes[i].MostrarImagen = false;
                    Imagenes[i].MostrarImagenCargando = true;
                    Imagenes[i].Activar = true;
                });
            }

            for (int i = fin; i < Imagenes.Count; i++)
            {
                await MainThread.InvokeOnMainThreadAsync(() =>
                {
                    Imagenes[i].MostrarImagen = false;
                    Imagenes[i].MostrarImagenCargando = false;
                    Imagenes[i].Activar = false;
                });
            }
        }

        /// <summary>
        /// Función para añadir varias imágenes al carrousel.
        /// </summary>
        /// <param name="tareasObtenerImagenes">Tareas para obtener cada imagen tipo <see cref="Documento{ImageSource}"/>.</param>
        public async Task AnadirImagenes(IEnumerable<Task<Documento<ImageSource>>> tareasObtenerImagenes)
        {
            // The sequence is enumerated several times (Count twice, ToList and Where), so it must
            // yield the same task objects each time.
            if (tareasObtenerImagenes != null && tareasObtenerImagenes.Count() > 0)
            {
                try
                {
                    await ImagenesCargando(tareasObtenerImagenes.Count());

                    var tareas = tareasObtenerImagenes.ToList();
                    // Images are placed in the order they finish loading, not the order given.
                    while (tareas.Count > 0)
                    {
                        var tareaFinalizada = await Task.WhenAny(tareas);
                        tareas.Remove(tareaFinalizada);
                        // Awaiting a faulted task rethrows its exception, which skips the rest and
                        // goes to the catch.
                        var documentoImagen = await tareaFinalizada;
                        await AgregarImagen(documentoImagen.Contenido, documentoImagen.Nombre, documentoImagen.Id);
                    }
                }
                catch (Exception ex)
                {
                    Log.e("Error al cargar las imágenes al carrousel.", ex);
                    // Every faulted task is logged, and then the current page is closed on any
                    // failure.
                    foreach (var tareaConError in tareasObtenerImagenes.Where(t => t.IsFaulted))
                    {
                        Log.e("Error en la subtarea", tareaConError.Exception);
                    }
                    await Application.Current.MainPage.Navigation.PopAsync();
                }
            }
        }
        #endregion
    }
}
