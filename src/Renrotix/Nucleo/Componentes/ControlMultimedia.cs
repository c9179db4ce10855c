/*
 * Lets the user take a photo, pick one from the gallery or pick any file, and hands the result to
 * a callback the caller supplies. Each public entry point first asks for the permission it needs
 * and then runs the platform picker. It then checks the file size against the configured maximum
 * when that check is on. Finally it wraps the file's name, path and an open stream in a
 * DocumentoStream and passes it to DocumentoObtenido. Camera photos are first copied into the
 * cache directory and shrunk there in place. Cancelling a picker returns quietly without calling
 * the callback, and each catch block maps a failure to one of the ControlMultimedia exception
 * types.
 */
using System.IO;
using System;
using Microsoft.Maui.Media;
using Microsoft.Maui.Storage;
using System.Threading.Tasks;
using Microsoft.Maui.ApplicationModel;
using Renrotix.Nucleo.Utilidades;
using Renrotix.Nucleo.Elementos;
using Renrotix.Recursos.Diccionario;
using SkiaSharp;

namespace Renrotix.Nucleo.Componentes
{
    public class ControlMultimedia
    {
        /// <summary>
        /// When false, which is the default, ComprobarTamanoArchivo does nothing; set it to true
        /// before calling a picker to enforce Ajustes.TamanoMaximoFichero.
        /// </summary>
        public bool LimitarTamanoMaximoArchivo = false;

        /// <summary>
        /// Takes a photo with the camera, stores a resized JPEG of it in the cache directory and
        /// hands that file to DocumentoObtenido.
        /// </summary>
        public async Task AbrirCamara()
        {
            try
            {
                if (!await UtilidadesPermisos.ComprobarYSolicitarPermisoCamara())
                {
                    throw new ControlMultimediaPermissionException(Traductor.Traducir("permisos.appNoTienePermisoCamara"));
                }

                // The name is also the cache file name, so two captures within the same second
                // share one path and the second overwrites the first.
                string nombreImagen = "IMG_" + UtilidadesFecha.ObtenerFechaActual().ToString("ddMMyyHHmmss") + ".jpg";
                var options = new MediaPickerOptions()
                {
                    Title = nombreImagen
                };

                FileResult imagen = await MediaPicker.Default.CapturePhotoAsync(options);

                // A null result means the capture was cancelled; the method returns without
                // invoking DocumentoObtenido.
                if (imagen == null)
                {
                    return; //Discard
                }

                var localPath = Path.Combine(FileSystem.CacheDirectory, nombreImagen ?? "");
                // The size check reads its own stream from the picker result, so the copy below
                // opens the photo again from the start.
                ComprobarTamanoArchivo(await imagen.OpenReadAsync());

                using (var stream = await imagen.OpenReadAsync())
                using (var newStream = File.Create(localPath))
                    await stream.CopyToAsync(newStream);

                // Resizes in place because source and destination are the same cache file; this
                // works because ResizeImage loads the whole file into memory before recreating it.
                ResizeImage(localPath, localPath, 2000, 40);

                DocumentoStream doc = new DocumentoStream();
                doc.Nombre = UtilidadesArchivos.ObtenerNombreSinExtension(nombreImagen);
                doc.Path = localPath;
                // The callback gets an in-memory stream of the resized file, not the camera's
                // original stream.
                doc.Stream = Codificador.MemoryStreamFromPath(localPath);

                DocumentoObtenido(doc);
            }
            catch (ControlMultimediaException cmex)
            {
                // This component's own exceptions, including the size-limit error from
                // ComprobarTamanoArchivo, pass through unchanged so the generic catch below does
                // not wrap them again. Every catch waits 100 ms before propagating.
                await Task.Delay(100);
                throw;
            }
            catch (FeatureNotSupportedException fnsEx)
            {
                await Task.Delay(100);
                Log.e("Cámara no soportada.", fnsEx);
                // FeatureNotSupportedException maps to the not-available exception, while
                // PermissionException below maps to the not-supported one; callers that tell them
                // apart must follow this mapping.
                throw new ControlMultimediaNotAvaiableException(Traductor.Traducir("general.camaraNoDisponible"));
            }
            catch (PermissionException pEx)
            {
                await Task.Delay(100);
                Log.e("No se han otorgado permisos correctamente.", pEx);
                throw new ControlMultimediaNotSupportedException(Traductor.Traducir("permisos.appNoTienePermisoCamara"));
            }
            catch (Exception e)
            {
                await Task.Delay(100);
                Log.e("Error al obtener una imagen de la cámara.", e);
                throw new ControlMultimediaException(Traductor.Traducir("general.camaraNoDisponible"), e);
            }
        }

        //Method to re-size image
        public void ResizeImage(string sourcePath, string destinationPath, int maxWidth, int compressionQuality)
        {
            // The bytes are read in full and the file is closed before File.Create truncates the
            // destination, which lets sourcePath and destinationPath be the same file.
            using (var sourceStream = new MemoryStream(File.ReadAllBytes(sourcePath)))
            using (var sourceBitmap = SKBitmap.Decode(sourceStream))
            {
                // The height keeps the aspect ratio at the fixed width, e.g. 4000x3000 with
                // maxWidth 2000 gives 3000*2000/4000 = 1500. Images narrower than maxWidth are
                // scaled up. A file SkiaSharp cannot decode leaves sourceBitmap null and throws
                // here.
                int newHeight = (int)((float)sourceBitmap.Height * maxWidth / sourceBitmap.Width);
                // compressionQuality is the JPEG quality on SkiaSharp's 0 to 100 scale; the output
                // is JPEG whatever the input format was.
                using (var resized = SKImage.FromBitmap(sourceBitmap.Resize(new SKImageInfo(maxWidth, newHeight), SKFilterQuality.Medium)))
                using (var destinationStream = File.Create(destinationPath))
                    resized.Encode(SKEncodedImageFormat.Jpeg, compressionQuality)
                            .SaveTo(destinationStream);
            }
        }

        /// <summary>
        /// Same flow as AbrirCamara, but for an existing gallery photo. Nothing is copied or
        /// resized, so the callback receives the picker's own path and a stream opened from the
        /// picker result.
        /// </summary>
        public async Task AbrirGaleria()
        {
            try
            {
                if (!await UtilidadesPermisos.ComprobarYSolicitarPermisoPhotos())
                {
                    throw new ControlMultimediaPermissionException(Traductor.Traducir("permisos.appNoTienePermisoAlmacenamiento"));
                }

                var imagen = await MediaPicker.PickPhotoAsync();

                if (imagen == null)
                {
                    return; //Discard
                }

                // The size check loads the whole file from its path into memory just to measure
                // it.
                ComprobarTamanoArchivo(Codificador.MemoryStreamFromPath(imagen.FullPath));

                var doc = new DocumentoStream()
                {
                    Nombre = UtilidadesArchivos.ObtenerNombreSinExtension(imagen.FileName),
                    Path = imagen.FullPath,
                    Stream = await imagen.OpenReadAsync()
                };

                DocumentoObtenido(doc);
            }
            catch (ControlMultimediaException cmex)
            {
                await Task.Delay(100);
                throw;
            }
            catch (FeatureNotSupportedException fnsEx)
            {
                await Task.Delay(100);
                Log.e("Picker fotos no soportado.", fnsEx);
                throw new ControlMultimediaNotAvaiableException(Traductor.Traducir("general.galeriaNoDisponible"));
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
                Log.e("Error al obtener una imagen de la galería.", e);
                throw new ControlMultimediaException(Traductor.Traducir("general.galeriaNoDisponible"), e);
            }
        }

        /// <summary>
        /// Like AbrirGaleria but with the general file picker, so any file type can come back; it
        /// still asks for the photos permission first.
        /// </summary>
        public async Task AbrirExplorador()
        {
            try
            {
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
                // The name comes from the full path rather than the picker's FileName, with its
                // extension removed.
                doc.Nombre = UtilidadesArchivos.ObtenerNombreSinExtension(UtilidadesArchivos.ObtenerNombre(fichero.FullPath));
                doc.Path = fichero.FullPath;
                doc.Stream = await fichero.OpenReadAsync();

                DocumentoObtenido(doc);
            }
            catch (ControlMultimediaException cmex)
            {
                await Task.Delay(100);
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
        /// Throws a ControlMultimediaException when the limit is on and UtilidadesArchivos reports
        /// the stream too large. The message shows the limit in megabytes, e.g. 5242880 bytes /
        /// 1024 / 1024 = 5.
        /// </summary>
        private void ComprobarTamanoArchivo(Stream stream)
        {
            if (LimitarTamanoMaximoArchivo && Ajustes.TamanoMaximoFichero != null)
            {
                if (!UtilidadesArchivos.ComprobarTamanoArchivo(stream))
                {
                    Log.e("El tamaño del archivo es superior al soportado por el sistema.");
                    throw new ControlMultimediaException(Traductor.Traducir("general.tamanoMaximoFicheroSuperado", (Ajustes.TamanoMaximoFichero / 1024 / 1024).ToString()));
                }
            }
        }

        /// <summary>
        /// Receives each successfully obtained document, synchronously at the end of each picker
        /// method; the default only logs, so callers replace this field to use the result.
        /// </summary>
        public Action<DocumentoStream> DocumentoObtenido = file =>
        {
            Log.i("Imagen Obtenida");
        };
    }

    /// <summary>
    /// Base exception for this component; the catch blocks above rethrow it unchanged and wrap any
    /// other failure in it with the original as inner exception.
    /// </summary>
    public class ControlMultimediaException : ElneTia
    {
        public ControlMultimediaException() : base()
        {
        }

        public ControlMultimediaException(string message) : base(message)
        {
        }

        public ControlMultimediaException(string message, Exception inner) : base(message, inner)
        {
        }
    }
}
