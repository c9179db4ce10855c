using System.Threading.Tasks;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Media;
using Microsoft.Maui.Storage;
using SkiaSharp;
using RenleZa.Nucleo.Elementos;
using RenleZa.Nucleo.Implementaciones;
using RenleZa.Nucleo.Utilidades;
using RenleZa.Recursos.Diccionario;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;

namespace RenleZa.Nucleo.Componentes;

public class ControlMultimedia{
    /// <summary>
    /// When this is false, ComprobarTamanoArchivo never rejects a file, whatever the configured
    /// maximum.
    /// </summary>
    public bool LimitarTamanoMaximoArchivo = false;
    
    /// <summary>
    /// Abre la cámara para obtener una imagen y la entrega mediante <see cref="DocumentoObtenido"/>.<br/><br/>
    /// Lanza <see cref="ControlMultimediaPermissionException"/> en caso de no tener permisos.<br/>
    /// Lanza <see cref="ControlMultimediaNotSupportedException"/> en caso de no conceder el permiso.<br/>
    /// Lanza <see cref="ControlMultimediaNotAvaiableException"/> en caso de que no se soporte la funcionalidad.<br/>
    /// Lanza <see cref="ControlMultimediaException"/> en caso de error al obtener la imagen.
    /// </summary>
    /// <exception cref="ControlMultimediaException"></exception>
    public async Task AbrirCamara()
    {
        try
        {
            // Comprobamos el permiso
            if (!await UtilidadesPermisos.ComprobarYSolicitarPermisoCamara())
            {
                // This is thrown inside the try, so the ControlMultimediaException handler
                // rethrows it unchanged instead of wrapping it in a generic error.
                throw new ControlMultimediaPermissionException(Traductor.Traducir("permisos.appNoTienePermisoCamara"));
            }
            
            // The name has one-second resolution. Two captures within the same second get the same
            // name, and File.Create overwrites the earlier copy in the cache directory.
            string nombreImagen = "IMG_" + UtilidadesFecha.ObtenerFechaActual().ToString("ddMMyyHHmmss") + ".jpg";
            
            // Capturamos la foto
            FileResult imagen = await MediaPicker.Default.CapturePhotoAsync(new MediaPickerOptions()
            {
                Title = nombreImagen
            });
            
            // A null result means the user cancelled. The method returns normally and
            // DocumentoObtenido is not invoked.
            if (imagen == null)
            {
                // Si no se realiza ninguna captura se sale de manera correcta
                return;
            }
            
            // Generamos la ruta path temporal donde guardarla
            string localPath = Path.Combine(FileSystem.CacheDirectory, nombreImagen);

            // Si el fichero es muy grande cancelamos la operación
            ComprobarTamanoArchivo(await imagen.OpenReadAsync());
            
            // Guardamos el fichero en disco
            using (var stream = await imagen.OpenReadAsync())
            using (var fileStream = File.Create(localPath))
                await stream.CopyToAsync(fileStream);
            
            // Redimensionar y comprimir la imagen original
            ResizeImage(localPath, localPath, 2000, 40);

            // Generamos el objeto de documento que devolveremos a través de la interfaz 
            var documento = new DocumentoStream
            {
                Nombre = UtilidadesArchivos.ObtenerNombreSinExtension(nombreImagen),
                Path = localPath,
                Stream = Codificador.MemoryStreamFromPath(localPath)
            };
            
            // The callback runs inside the try. Anything the handler throws is logged and rethrown
            // as ControlMultimediaException with the camera-unavailable message, unless it already
            // derives from ControlMultimediaException.
            DocumentoObtenido(documento);
        } catch (ControlMultimediaException e)
        {
            // Las excepciones controladas se relanzan
            await Task.Delay(100); // Delay necesario en iOS para evitar burbuja flotante
            // The same instance is rethrown, so controlled errors, including the size limit from
            // ComprobarTamanoArchivo, reach the caller with their own subtype and message.
            throw e;
        }
        catch (FeatureNotSupportedException fnsEx)
        {
            // En caso de no ser compatible, lanzamos una excepción
            await Task.Delay(100); // Delay necesario en iOS para evitar burbuja flotante
            Log.e("Cámara no soportada.", fnsEx);
            // The mapping here is: unsupported feature becomes
            // ControlMultimediaNotAvaiableException, and a denied permission below becomes
            // ControlMultimediaNotSupportedException. Callers must match the types in that order,
            // the same as AbrirGaleria and AbrirExplorador.
            throw new ControlMultimediaNotAvaiableException(Traductor.Traducir("general.camaraNoDisponible"));
        }
        catch (PermissionException pEx)
        {
            // En caso de no conceder el permiso, lanzamos una excepción
            await Task.Delay(100); // Delay necesario en iOS para evitar burbuja flotante
            Log.e("No se han otorgado permisos correctamente.", pEx);
            throw new ControlMultimediaNotSupportedException(Traductor.Traducir("permisos.appNoTienePermisoCamara"));
        }
        catch (Exception e)
        {
            await Task.Delay(100); // Delay necesario en iOS para evitar burbuja flotante
            Log.e("Error al obtener una imagen de la cámara.", e);
            // The original error is kept only as the inner exception; the message is the
            // camera-unavailable text whatever the cause.
            throw new ControlMultimediaException(Traductor.Traducir("general.camaraNoDisponible"), e);
        }
    }
    
    /// <summary>
    /// Reduce el tamaño de una imagen respetando la proporción de aspecto.
    /// </summary>
    /// <param name="sourcePath">Ruta de la imagen original.</param>
    /// <param name="destinationPath">Ruta de destino para la imagen redimensionada.</param>
    /// <param name="maxWidth">Ancho máximo permitido para la imagen.</param>
    /// <param name="compressionQuality">Calidad a configurar para la compresión.</param>
    public void ResizeImage(string sourcePath, string destinationPath, int maxWidth, int compressionQuality)
    {
        // The whole file is read into memory before anything is written, so the source is already
        // closed when the destination is created. That is what lets AbrirCamara pass the same path
        // as both source and destination.
        using var inputStream = new MemoryStream(File.ReadAllBytes(sourcePath));
        // SKBitmap.Decode yields null for data it cannot decode, and the height calculation then
        // throws; inside AbrirCamara this ends up wrapped as ControlMultimediaException.
        using var original = SKBitmap.Decode(inputStream);

        // Calcular nuevas dimensiones, respetando la proporción
        var proporcional = (int)(original.Height * (float)maxWidth / original.Width);

        // The width is always set to maxWidth and the height is scaled to match. For example,
        // 4000x3000 with maxWidth 2000 gives 2000x1500. Narrower images are scaled up: 1000x750
        // gives 2000x1500 as well.
        using var resized = original.Resize(new SKImageInfo(maxWidth, proporcional), SKFilterQuality.Medium);
        using var image = SKImage.FromBitmap(resized);
        // The output is always JPEG, whatever the source format, and compressionQuality is the
        // JPEG quality on a 0 to 100 scale.
        using var data = image.Encode(SKEncodedImageFormat.Jpeg, compressionQuality);
        using var outputStream = File.Create(destinationPath);
        data.SaveTo(outputStream);
    }

    /// <summary>
    /// Abre la galería para obtener una imagen y la entrega mediante <see cref="DocumentoObtenido"/>.<br/><br/>
    /// Lanza <see cref="ControlMultimediaPermissionException"/> en caso de no tener permisos.<br/>
    /// Lanza <see cref="ControlMultimediaNotSupportedException"/> en caso de no conceder el permiso.<br/>
    /// Lanza <see cref="ControlMultimediaNotAvaiableException"/> en caso de que no se soporte la funcionalidad.<br/>
    /// Lanza <see cref="ControlMultimediaException"/> en caso de error al obtener la imagen.
    /// </summary>
    /// <exception cref="ControlMultimediaException"></exception>
    public async Task AbrirGaleria()
    {
        // This lookup is outside the try, so a failure here reaches the caller unwrapped. If the
        // service is not registered, the iOS branch fails when it is used and that failure is
        // wrapped as ControlMultimediaException.
        IPhotoPickerService photoPickerService = Application.Current.Handler.MauiContext.Services.GetService<IPhotoPickerService>();
        FileResult imagen;
        try
        {
            
            // Comprobamos el permiso
            if (!await UtilidadesPermisos.ComprobarYSolicitarPermisoPhotos())
            {
                throw new ControlMultimediaPermissionException(Traductor.Traducir("permisos.appNoTienePermisoAlmacenamiento"));
            }
            
            string nombre;
            Stream stream;
            
            // On iOS the picker comes from the injected IPhotoPickerService; every other platform
            // uses MediaPicker.
            if (DeviceInfo.Platform == DevicePlatform.iOS)
            {
                imagen = await photoPickerService.PickPhotoAsync();
                if (imagen == null)
                {
                    return;
                }
                
                // The size is measured on a stream loaded from FullPath, not on the picker stream,
                // so FullPath must point to a readable file at this point.
                ComprobarTamanoArchivo(Codificador.MemoryStreamFromPath(imagen.FullPath));
                
                // The stream is opened after the size check and handed to the callback without
                // being disposed here, so the receiver of DocumentoObtenido owns it.
                stream = await imagen.OpenReadAsync();
                nombre = imagen.FileName;
            }
            else
            {
                imagen = await MediaPicker.PickPhotoAsync();
                if (imagen == null)
                {
                    return;
                }
                
                ComprobarTamanoArchivo(Codificador.MemoryStreamFromPath(imagen.FullPath));

                stream = await imagen.OpenReadAsync();
                nombre = imagen.FileName;
            }
            
            // Generamos el objeto de documento que devolveremos a través de la interfaz 
            var documento = new DocumentoStream
            {
                Nombre = UtilidadesArchivos.ObtenerNombreSinExtension(nombre),
                Path= imagen.FullPath,  // Esta propiedad no está disponible en algunos sistemas y la necesitamos para mostrar la preview de la imagen
                Stream = stream
            };
            
            // As in AbrirCamara, exceptions thrown by the handler are caught and wrapped below.
            DocumentoObtenido(documento);
        } catch (ControlMultimediaException e)
        {
            // Las excepciones controladas se relanzan
            await Task.Delay(100); // Delay necesario en iOS para evitar burbuja flotante
            throw e;
        }
        catch (FeatureNotSupportedException fnsEx)
        {
            // En caso de no ser compatible, lanzamos una excepción
            await Task.Delay(100); // Delay necesario en iOS para evitar burbuja flotante
            Log.e("Picker fotos no soportado.", fnsEx);
            throw new ControlMultimediaNotAvaiableException(Traductor.Traducir("general.galeriaNoDisponible"));
        }
        catch (PermissionException pEx)
        {
            // En caso de no conceder el permiso, lanzamos una excepción
            await Task.Delay(100); // Delay necesario en iOS para evitar burbuja flotante
            Log.e("No se han otorgado permisos correctamente.", pEx);
            throw new ControlMultimediaNotSupportedException(Traductor.Traducir("permisos.appNoTienePermisoAlmacenamiento"));
        }
        catch (Exception e)
        {
            await Task.Delay(100); // Delay necesario en iOS para evitar burbuja flotante
            Log.e("Error al obtener una imagen de la galería.", e);
            throw new ControlMultimediaException(Traductor.Traducir("general.galeriaNoDisponible"), e);
        }
    }

    /// <summary>
    /// Abre el explorador de archivos para elegir un documento y lo entrega mediante <see cref="DocumentoObtenido"/>.
    /// Lanza las mismas excepciones que <see cref="AbrirGaleria"/>.
    /// </summary>
    public async Task AbrirExplorador()
    {
        try
        {
            // The photos permission is the one requested here, even though any file type can be
            // picked.
            if (!await UtilidadesPermisos.ComprobarYSolicitarPermisoPhotos())
            {
                throw new ControlMultimediaPermissionException(Traductor.Traducir("permisos.appNoTienePermisoAlmacenamiento"));
            }

            var fichero = await FilePicker.PickAsync();

            if (fichero == null)
            {
                return; //Discard
            }

            ComprobarTamanoArchivo(Codificador.MemoryStreamFromPath(fichero.FullPath));

            var doc = new DocumentoStream();
            // The name comes from FullPath rather than FileName, without the extension.
            doc.Nombre = UtilidadesArchivos.ObtenerNombreSinExtension(UtilidadesArchivos.ObtenerNombre(fichero.FullPath));
            doc.Path = fichero.FullPath;
            // Ownership of the opened stream passes to the DocumentoObtenido handler.
            doc.Stream = await fichero.OpenReadAsync();

            DocumentoObtenido(doc);
        }
        catch (ControlMultimediaException cmex)
        {
            await Task.Delay(100);
            // The bare throw keeps the original exception and its stack trace. It is never
            // translated into a different message.
            throw;
        }
        catch (FeatureNotSupportedException fnsEx)
        {
            await Task.Delay(100);
            Log.e("Picker fotos no soportado.", fnsEx);
            throw new ControlMultimediaNotAvaiableException(Traductor.Traducir("general.exploradorNoDisponible"));
        }
        catch (PermissionException pEx)
        {
            await Task.Delay(100);
            Log.e("No se han otorgado permisos correctamente.", pEx);
            throw new ControlMultimediaNotSupportedException(Traductor.Traducir("permisos.appNoTienePermisoAlmacenamiento"));
        }
        catch (Exception e)
        {
            await Task.Delay(100);
            Log.e("Error al obtener un documento de la galería.", e);
            throw new ControlMultimediaException(Traductor.Traducir("general.exploradorNoDisponible"), e);
        }
    }

    /// <summary>
    /// Comprueba si el tamaño de archivo supera el máximo configurado, si es así no dejamos seguir en caso de tener configurado el control de tamaño máximo.
    /// </summary>
    /// <param name="stream">Stream del archivo a comprobar.</param>
    /// <exception cref="ControlMultimediaException"></exception>
    private void ComprobarTamanoArchivo(Stream stream)
    {
        if (LimitarTamanoMaximoArchivo)
        {
            // Both the flag and a configured maximum are required; a null TamanoMaximoFichero
            // means no limit. The check consumes the stream it is given, which is why AbrirCamara
            // opens a second one for the copy.
            if (Ajustes.TamanoMaximoFichero != null && !UtilidadesArchivos.ComprobarTamanoArchivo(stream))
            {
                Log.e("El tamaño del archivo es superior al soportado por el sistema.");
                // The limit is shown in megabytes, for example 10485760 / 1024 / 1024 = 10. The
                // value is turned into text by concatenation, and null has already been excluded
                // above.
                throw new ControlMultimediaException(Traductor.Traducir("general.tamanoMaximoFicheroSuperado", Ajustes.TamanoMaximoFichero / 1024 / 1024 + ""));
            }
        }
    }

    // Metodo a sobreescribir para obtener los resultados en la página que lo inicializa
    public Action<DocumentoStream> DocumentoObtenido = delegate (DocumentoStream file)
    {
        // The default handler only logs. Assigning the public field replaces it rather than adding
        // to it. A null value makes the invocation throw, and that error is wrapped like any
        // other.
        Log.i("Imagen Obtenida");

    };
}

/// <summary>
/// Excepción base para el control multimedia.
/// </summary>
public class ControlMultimediaException : ElneTia
{
    /// <summary>
    /// All controlled errors derive from this type, so one catch handles them all. The handlers in
    /// ControlMultimedia rely on it being caught before the generic Exception.
    /// </summary>
    public ControlMultimediaException() : base() { }
    public ControlMultimediaException(string message) : base(message) { }
    public ControlMultimediaException(string message, Exception inner) : base(message, inner) { }
}

/// <summary>
/// Excepción para cuando se lanza un error controlado de permisos.
/// </summary>
public class ControlMultimediaPermissionException : ControlMultimediaException
{
    public ControlMultimediaPermissionException() : base() { }
    public ControlMultimediaPermissionException(string message) : base(message) { }
    public ControlMultimediaPermissionException(string message, Exception inner) : base(message, inner) { }
}

/// <summary>
/// Excepción para cuando se lanza un error controlado de que el servicio no está disponible.
/// </summary>
public class ControlMultimediaNotAvaiableException : ControlMultimediaException
{
    public ControlMultimediaNotAvaiableException() : base() { }
    public ControlMultimediaNotAvaiableException(string message) : base(message) { }
    public ControlMultimediaNotAvaiableException(string message, Exception inner) : base(message, inner) { }
}

/// <summary>
/// Excepción para cuando se lanza un error controlado de que el servicio no está soportado para este dispositivo.
/// </summary>
public class ControlMultimediaNotSupportedException : ControlMultimediaException
{
    public ControlMultimediaNotSupportedException() : base() { }
    public ControlMultimediaNotSupportedException(string message) : base(message) { }
    public ControlMultimediaNotSupportedException(string message, Exception inner) : base(message, inner) { }
}
