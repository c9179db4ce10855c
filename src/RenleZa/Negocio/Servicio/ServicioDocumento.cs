/*
 * Resolves documents and images from local storage, a disk cache of Base64 strings or the web
 * service, and keeps the stored local path in step. Image requests try the document's local Path
 * first and then download by Id. Downloads are decoded with Codificador, optionally cached,
 * written to the documents folder by GuardarArchivoEnLocal, and recorded through ActualizarPath
 * when Ajustes.BDActivada is set. Missing data is logged and raised as NegocioException with a
 * translated message, except in the cache helpers, which fall back to null or a default image.
 * Server constants supply image ids and the maximum file size, which is also stored in Ajustes.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using RenleZa.Nucleo;
using RenleZa.Nucleo.Componentes;
using RenleZa.Nucleo.Modelo;
using RenleZa.Nucleo.Utilidades;
using RenleZa.Persistencia.BaseDatos;
using RenleZa.Recursos.Diccionario;
using RenleZa.ServicioWeb.Servicio;
using Microsoft.Maui.Controls;
using Newtonsoft.Json.Linq;

namespace RenleZa.Negocio.Servicio
{
    public class ServicioDocumento
    {
        /// <summary>
        /// Looks up a server constant whose value is a document id and returns that image, and a
        /// blank name throws before any request. If the value is null or not a long, for example
        /// "abc", null is returned instead of throwing, while "42" leads to
        /// ObtenerImagenServidor(42).
        /// </summary>
        public async Task<ImageSource> ObtenerImagenConstanteServidor(string nombreConstante)
        {
            if (string.IsNullOrWhiteSpace(nombreConstante))
            {
                Log.e(msg: "Nombre de constante no informada");
                throw new NegocioException(message: Traductor.Traducir(key: "constante.error.obtenerConstante"));
            }
            
            ServicioWebGenericos swGenericos = new ServicioWebGenericos();
            string idImagenStr = await swGenericos.ObtenerValorConstante(nombreConstante);
            if (idImagenStr != null && long.TryParse(idImagenStr, out long idImagen))
            {
                return await ObtenerImagenServidor(idDocumento: idImagen);
            }

            return null;
        }
        
        /// <summary>
        /// Returns the image for a document id, reading the Base64 cache first when caching applies
        /// and downloading otherwise. An explicit cache argument overrides
        /// Ajustes.GuardarImagenesEnCache, and with cache: false the cache is neither read nor
        /// written.
        /// </summary>
        public async Task<ImageSource> ObtenerImagenServidor(long idDocumento, bool? cache = null)
        {
            ImageSource imageSourceResultado;
            
            string binarioImagen = null;
            bool imagenDescargada = false;
            
            //Descargamos la imagen
            bool guardarEnCache = cache ?? Ajustes.GuardarImagenesEnCache;
            if (guardarEnCache)
            {
                // The cache key is the id's decimal text, so id 15 is looked up under "15".
                binarioImagen = await UtilidadesArchivos.ObtenerBinarioEnCache(idDocumento.ToString());
            }

            if (string.IsNullOrWhiteSpace(binarioImagen))
            {
                //Descargamos la imagen del servidor
                ServicioWebDocumento serviGenericos = new ServicioWebDocumento();
                binarioImagen = await serviGenericos.DescargarBinarioDocumento(idDocumento);

                // Marks that the binary came from the server, so only fresh downloads are written
                // back to the cache and cache hits are not rewritten.
                imagenDescargada = binarioImagen != null;
            }

            // A blank value here means neither the cache nor the server produced data.
            if (string.IsNullOrWhiteSpace(binarioImagen))
            {
                Log.e(msg: "Binario vacío, no se ha encontrado ni en caché ni en servidor");
                throw new NegocioException(message: Traductor.Traducir(key: "documento.error.obtenerImagen"));
            }

            imageSourceResultado = Codificador.Base64StringToImageSource(binarioImagen);

            if (guardarEnCache && imagenDescargada)
            {
                // The write runs on a thread-pool task but is awaited, so the method returns only
                // after the cache save finishes.
                await Task.Run(() => UtilidadesArchivos.GuardarBinarioEnCache(idDocumento.ToString(), binarioImagen));
            }
            
            return imageSourceResultado;
        }

        /// <summary>
        /// Downloads a document as a MemoryStream without consulting the cache, and blank data
        /// throws NegocioException.
        /// </summary>
        public async Task<MemoryStream> ObtenerArchivoServidor(long idDocumento)
        {
            ServicioWebDocumento serviGenericos = new ServicioWebDocumento();
            string binarioImagen = await serviGenericos.DescargarBinarioDocumento(idDocumento);
            if (string.IsNullOrWhiteSpace(binarioImagen))
            {
                Log.e(msg: "Binario vacío, no se ha encontrado en servidor");
                throw new NegocioException(message: Traductor.Traducir(key: "documento.error.obtenerArchivo"));
            }

            return Codificador.Base64StringToMemoryStream(binarioImagen);
        }

        /// <summary>
        /// A non-blank Path is tried first, and if its extension is not an image the method throws
        /// at once, even when an Id would allow a download. When the local file is missing, the
        /// local step yields null and an Id of zero or more triggers a download. A null documento,
        /// or a null Id with no usable file, ends in NegocioException.
        /// </summary>
        public async Task<Documento<ImageSource>> ObtenerDocumentoImagen(Documento documento, bool? cache = null)
        {
            Documento<ImageSource> documentoResultado = null;
            
            if (!string.IsNullOrWhiteSpace(documento?.Path))
            {
                if (UtilidadesArchivos.EsImagen(documento.Extension))
                {
                    documentoResultado = ObtenerDocumentoImagenDeAlmacenamientoLocal(documento);
                }
                else
                {
                    Log.e(msg: "El documento no es una imagen.");
                    throw new NegocioException(message: Traductor.Traducir(key: "documento.error.obtenerImagen"));
                }
            }

            // The pattern is false for a null or negative Id, so an Id of -1 never reaches the
            // server.
            if (documentoResultado == null && documento?.Id is >= 0)
            {
                documentoResultado = await ObtenerDocumentoImagenServidor(documento, cache);
            }
            
            if (documentoResultado == null)
            {
                Log.e(msg: "El documento no tiene path, Id o es nulo.");
                throw new NegocioException(message: Traductor.Traducir(key: "documento.error.obtenerImagen"));
            }
            
            return documentoResultado;
        }
        
        /// <summary>
        /// Uses the same local-then-server order as ObtenerDocumentoImagen, but accepts any
        /// extension and returns the raw bytes as a MemoryStream.
        /// </summary>
        public async Task<Documento<MemoryStream>> ObtenerDocumento(Documento documento)
        {
            Documento<MemoryStream> documentoResultado = null;
            
            if (!string.IsNullOrWhiteSpace(documento?.Path))
            {
                documentoResultado = ObtenerDocumentoDeAlmacenamientoLocal(documento);
            }

            if (documentoResultado == null && documento?.Id is >= 0)
            {
                documentoResultado = await ObtenerDocumentoServidor(documento);
            }
            
            if (documentoResultado == null)
            {
                Log.e(msg: "El documento no tiene path, Id o es nulo.");
                throw new NegocioException(message: Traductor.Traducir(key: "documento.error.obtenerArchivo"));
            }
            
            return documentoResultado;
        }

        /// <summary>
        /// Returns null rather than throwing when the path is blank or the file is gone, which lets
        /// callers fall back to the server.
        /// </summary>
        public Documento<ImageSource> ObtenerDocumentoImagenDeAlmacenamientoLocal(Documento documento)
        {
            Documento<ImageSource> documentoResultado = null;
            
            if (ExisteDocumentoEnLocal(documento))
            {
                //Obtenemos la imagen de la local
                ImageSource imageSource = Codificador.BytesToImageSource(File.ReadAllBytes(documento.Path));
                //Metemos la imagen en el documento.
                documentoResultado = new Documento<ImageSource>(documento, imageSource);
            }

            return documentoResultado;
        }

        /// <summary>
        /// Stream counterpart of the image reader above, returning null when the file is absent.
        /// </summary>
        private Documento<MemoryStream> ObtenerDocumentoDeAlmacenamientoLocal(Documento documento)
        {
            Documento<MemoryStream> documentoResultado = null;
            
            if (ExisteDocumentoEnLocal(documento))
            {
                //Obtenemos la imagen de la local
                MemoryStream memoryStream = Codificador.MemoryStreamFromPath(documento.Path);
                //Metemos la imagen en el documento.
                documentoResultado = new Documento<MemoryStream>(documento, memoryStream);
            }

            return documentoResultado;
        }

        /// <summary>
        /// Requires a non-null Id, since Id.Value throws otherwise. The image is turned back into a
        /// stream only to save it locally, and GuardarArchivoEnLocal disposes that stream while the
        /// ImageSource itself is returned.
        /// </summary>
        public async Task<Documento<ImageSource>> ObtenerDocumentoImagenServidor(Documento documento, bool? cache = null)
        {
            //Descargamos la imagen
            ImageSource imagen = await ObtenerImagenServidor(idDocumento: documento.Id.Value, cache: cache);
            MemoryStream memoryStream = Codificador.ImageSourceToMemoryStream(imagen);

            //Guardamos la imagen en local y actualizamos su PATH o lo creamos en caso de que no exista
            await GuardarArchivoEnLocal(documento: documento, memoryStream: memoryStream);

            //Metemos la imagen en el documento.
            return new Documento<ImageSource>(documento, imagen);
        }
        
        /// <summary>
        /// A copy of the downloaded stream goes to GuardarArchivoEnLocal because that method
        /// disposes what it receives, and the original stays open for the returned document.
        /// </summary>
        private async Task<Documento<MemoryStream>> ObtenerDocumentoServidor(Documento documento)
        {
            //Descargamos la imagen
            MemoryStream memoryStream = await ObtenerArchivoServidor(idDocumento: documento.Id.Value);

            //Guardamos la imagen en local y actualizamos su PATH o lo creamos en caso de que no exista
            await GuardarArchivoEnLocal(documento: documento, memoryStream: new MemoryStream(memoryStream.ToArray()));
            
            //Metemos la imagen en el documento.
            return new Documento<MemoryStream>(documento, memoryStream);
        }

        /// <summary>
        /// Writes the stream under PathDocumentos as Nombre.Extension and then disposes it, so
        /// callers must not use the stream afterwards. The stored path is updated only when
        /// Ajustes.BDActivada is set, and otherwise documento.Path is left unchanged.
        /// </summary>
        public async Task GuardarArchivoEnLocal(Documento documento, MemoryStream memoryStream)
        {
            string pathLocal = UtilidadesArchivos.PathDocumentos;
            string nombreArchivo = documento.Nombre + "." + documento.Extension;
            string pathArchivo = UtilidadesArchivos.GuardarArchivoEnPath(pathLocal, nombreArchivo, memoryStream);
            await memoryStream.DisposeAsync();

            //Actualizamos path
            if (Ajustes.BDActivada)
            {
                await ActualizarPath(documento: documento, pathArchivo: pathArchivo);
            }
        }
        
        /// <summary>
        /// Copies the file at documento.Path into PathDocumentos as Nombre.Extension and records
        /// the new path when the database is active. Temporary files are removed afterwards whether
        /// or not the database is active.
        /// </summary>
        public async Task CopiarArchivoEnLocal(Documento documento)
        {
            string pathOrigen = documento.Path;
            string pathLocal  = UtilidadesArchivos.PathDocumentos; 
            string nombreArchivo = documento.Nombre + "." + documento.Extension;  
            string pathArchivo = UtilidadesArchivos.CopiarArhcivoEnPathAPath(pathOrigen, nombreArchivo, pathLocal);

            //Actualizamos path
            if (Ajustes.BDActivada)
            {
                await ActualizarPath(documento: documento, pathArchivo: pathArchivo);
            }

            //Elimina otros archivos del temporal
            UtilidadesArchivos.EliminarArchivosEnTemporal();
        }
        
        /// <summary>
        /// Updates documento.Path and the stored path and reference together, so the object and the
        /// database agree. A blank path clears both path and reference to null, and otherwise the
        /// reference is the file name without its extension.
        /// </summary>
        public static async Task ActualizarPath(Documento documento, string pathArchivo)
        {
            BaseDatosDocumento basDatosDocumento = new BaseDatosDocumento();

            if (string.IsNullOrWhiteSpace(pathArchivo))
            {
                documento.Path = null;
                await basDatosDocumento.ActualizarPathYReferencia(id: documento.Id, idApp: documento.IdApp, path: null, referencia: null);
            }
            else
            {
                string referenciaImagen = UtilidadesArchivos.ObtenerNombreSinExtension(nombre: pathArchivo);

                //Si la app está activada se elimina todas las referencias del path del documento.
                if (Ajustes.BDActivada)
                {
                    // BDActivada is checked here as well as in the callers, so a direct call with
                    // the database off skips this removal but still runs
                    // ActualizarPathYReferencia.
                    basDatosDocumento.EliminarPathsDeDocumentos(pathArchivo);
                }

                documento.Path = pathArchivo;
                await basDatosDocumento.ActualizarPathYReferencia(id: documento.Id, idApp: documento.IdApp, path: pathArchivo, referencia: referenciaImagen);
            }
        }
        
        /// <summary>
        /// A blank Path short-circuits before File.Exists, and a null documento throws
        /// NullReferenceException.
        /// </summary>
        public bool ExisteDocumentoEnLocal(Documento documento)
        {
            return !string.IsNullOrWhiteSpace(documento.Path) && File.Exists(documento.Path);
        }
        #region CACHE

        /// <summary>
        /// A cache-only lookup, where a miss yields null rather than an exception.
        /// </summary>
        public async Task<ImageSource> ObtenerImagenCache(string idDocumento)
        {
            ImageSource imageSourceResultado = null;

            string binarioImagen = await UtilidadesArchivos.ObtenerBinarioEnCache(idDocumento);
            if (!string.IsNullOrWhiteSpace(binarioImagen))
            {
                imageSourceResultado = Codificador.Base64StringToImageSource(binarioImagen);
            }

            return imageSourceResultado;
        }
        #endregion
        
        /// <summary>
        /// Writes the result into Ajustes.TamanoMaximoFichero on every call, so a missing or
        /// non-numeric constant resets that setting to null.
        /// </summary>
        public async Task<long?> ObtenerTamanoMaximoFicheroServidor()
        {
            Log.i(msg: "Descargando Valor Constante " + Constantes.NOMBRE_CONSTANTE_TAMANO_MAXIMO_FICHERO + ".");

            ServicioWebGenericos serviGenericos = new ServicioWebGenericos();
            string tamanoMaximoFicheroStr = await serviGenericos.ObtenerValorConstante(nombreConstante: Constantes.NOMBRE_CONSTANTE_TAMANO_MAXIMO_FICHERO);
            long? tamanoMaximoFichero = null;
            if (!string.IsNullOrWhiteSpace(tamanoMaximoFicheroStr) && long.TryParse(tamanoMaximoFicheroStr, out long tama))
            {
                tamanoMaximoFichero = tama;
            }

            Ajustes.TamanoMaximoFichero = tamanoMaximoFichero;
            return tamanoMaximoFichero;
        }

        /// <summary>
        /// Shows the cached image for the id from getValorConstante and falls back to imagenDefecto
        /// on a miss. With no id, the default is applied only when getImagen returns null, so an
        /// image already shown is kept. No server request is made.
        /// </summary>
        public async Task CargarImagenCache(Func<long?> getValorConstante, Func<ImageSource> getImagen, Action<ImageSource> setImagen, ImageSource imagenDefecto = null)
        {
            if (getValorConstante.Invoke() != null)
            {
                ImageSource imagenCache = await ObtenerImagenCache(getValorConstante.Invoke().ToString());
                if (imagenCache != null)
                {
                    setImagen.Invoke(imagenCache);
                }
                else
                {
                    setImagen.Invoke(imagenDefecto);
                }
            }
            else if (getImagen.Invoke() == null)
            {
                setImagen.Invoke(imagenDefecto);
            }
        }
        
        /// <summary>
        /// Brings an image and its locally held id, read through getValorConstante and written
        /// through setValorConsante, in line with a server constant. An exception is caught and
        /// logged by message only, and one thrown before any setter runs, such as long.Parse
        /// failing on non-numeric text or a failed download, leaves image and id unchanged.
        /// </summary>
        public async Task CargarImagenCacheServidor(string nombreConstante, Func<long?> getValorConstante, Action<long?> setValorConsante, Func<ImageSource> getImagen, Action<ImageSource> setImagen, ImageSource imagenDefecto = null)
        {
            try
            {
                ServicioGenericos servicioGenericos = new ServicioGenericos();
                ImageSource imagenDefectoCache = null;

                ImageSource imagenCabecera = null;

                string idImagenCabeceraStr = await servicioGenericos.ObtenerValorConstante(nombreConstante);
                long? idImagenCabecera = idImagenCabeceraStr != null ? long.Parse(idImagenCabeceraStr) : null;
                // imagenDefectoCache is still null here, so a present server id always fetches the
                // image through the disk cache before the branches below. For example, local 7 and
                // server "9" fetch id 9, and the branch for differing ids then shows it and stores
                // 9.
                if (idImagenCabecera != null && (!idImagenCabecera.Equals(getValorConstante.Invoke()) || imagenDefectoCache == null))
                {
                    imagenCabecera = await ObtenerImagenServidor(idDocumento: idImagenCabecera.Value, cache: true);
                }

                if (!idImagenCabecera.HasValue && getValorConstante.Invoke() == null)
                {
                    Log.i(msg: "Valor de constante de servidor nulo y valor en local nulo.");
                    
                    setImagen.Invoke(imagenDefecto);
                    return;
                }

                // The server no longer names an image, so the default is shown and the stored id
                // is cleared.
                if (!idImagenCabecera.HasValue && getValorConstante.Invoke() != null)
                {
                    Log.i(msg: "Valor de constante de servidor nulo y valor en local informado.");

                    setImagen.Invoke(imagenDefecto);
                    setValorConsante.Invoke(null);
                    return;
                }
                
                if (idImagenCabecera.HasValue && getValorConstante.Invoke() == null)
                {
                    Log.i(msg: "Valor de constante de servidor informado y valor en local nulo.");

                    setImagen.Invoke(imagenCabecera);
                    setValorConsante.Invoke(idImagenCabecera);
                    return;
                }
                
                
                if (idImagenCabecera.HasValue && getValorConstante.Invoke() != null && !idImagenCabecera.Equals(getValorConstante.Invoke()))
                {
                    Log.i(msg: "Valor de constante de servidor informado y valor en local informado. Diferentes.");
                    
                    setImagen.Invoke(imagenCabecera);
                    setValorConsante.Invoke(idImagenCabecera);
                    return;
                }
                
                // With the same id on both sides, the image fetched above is shown again only when
                // the fetch returned one, and nothing else changes.
                if (idImagenCabecera.HasValue && getValorConstante.Invoke() != null && idImagenCabecera.Equals(getValorConstante.Invoke()))
                {
                    if (imagenDefectoCache == null && imagenCabecera != null)
                    {
                        Log.i(msg: "Valor de constante de servidor informado y valor en local informado. Iguales. Valor caché nulo.");
                        
                        setImagen.Invoke(imagenCabecera);
                    }
                    else
                    {
                        Log.i(msg: "Valor de constante de servidor informado y valor en local informado. Iguales.");
                    }
                }
            } 
            catch(Exception ex) 
            {
                Log.e("Error al cargar la imagen desde cache o servidor.", ex.Message);
            }
        }
    }
}
