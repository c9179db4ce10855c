/*
 * Classifies files by extension and resolves per-platform folders for downloads, public documents,
 * internal data and temporary files. It also saves, copies and clears files in those folders. Most
 * folder properties create their directory if it is missing, and the Temp and Documents folders
 * are built on top of PathAppInterno and PathAppPublico. Saving and copying both go through
 * ObtenerPathValido, which adds a (n) counter to pick a name not yet taken. Cached binaries are
 * stored as strings in Cache under keys prefixed cache_imagen_.
 */
using RenleZa.Nucleo.Implementaciones;
using RenleZa.Nucleo.Componentes;
using RenleZa.Persistencia;
using Microsoft.Maui.Controls;

namespace RenleZa.Nucleo.Utilidades
{
    /// <summary>
    /// Lowercase extension names without the dot, in the same form ObtenerExtension returns for
    /// lowercase file names.
    /// </summary>
    public static class ExtensionDocumento
    {
        public static string bmp => "bmp".ToLower();
        public static string jpg => "jpg".ToLower();
        public static string png => "png".ToLower();
        public static string jpeg => "jpeg".ToLower();
        public static string pdf => "pdf".ToLower();
        public static string doc => "doc".ToLower();
        public static string docx => "docx".ToLower();
        public static string xls => "xls".ToLower();
        public static string xlsx => "xlsx".ToLower();
        public static string ppt => "ppt".ToLower();
        public static string pptx => "pptx".ToLower();
        public static string zip => "zip".ToLower();

        public static string mp3 => "mp3".ToLower();
        public static string mp4 => "mp4".ToLower();
        public static string avi => "avi".ToLower();
        public static string mov => "mov".ToLower();

    }

    public class UtilidadesArchivos
    {
        private static readonly string[] ExtensionesImagenes = new string[]
        {
            ExtensionDocumento.bmp,
            ExtensionDocumento.jpg,
            ExtensionDocumento.png,
            ExtensionDocumento.jpeg,
        };

        private static readonly string[] ExtensionesDocumentos = new string[]
        {
            ExtensionDocumento.pdf,
            ExtensionDocumento.doc,
            ExtensionDocumento.docx,
            ExtensionDocumento.xls,
            ExtensionDocumento.xlsx,
            ExtensionDocumento.ppt,
            ExtensionDocumento.pptx,
            ExtensionDocumento.zip,
            ExtensionDocumento.mp3,
            ExtensionDocumento.mp4,
            ExtensionDocumento.mov,
            ExtensionDocumento.avi
        };

        /// <summary>
        /// Matching is case-sensitive: "foto.JPG" yields "JPG", which isn't in the list, so the
        /// file is not treated as an image.
        /// </summary>
        public static bool EsImagen(string path)
        {
            var ext = ObtenerExtension(path);
            var esImagen = ExtensionesImagenes.Contains(ext);

            return esImagen;
        }

        /// <summary>
        /// True for anything not in the image list, including unknown extensions such as "txt" and
        /// names with no extension.
        /// </summary>
        public static bool EsDocumento(string path)
        {
            var ext = ObtenerExtension(path);
            var esDocumento = !ExtensionesImagenes.Contains(ext);

            return esDocumento;
        }

        public static string ObtenerNombre(string path)
        {
            return Path.GetFileName(path);
        }

        public static string ObtenerNombreSinExtension(string nombre)
        {
            return Path.GetFileNameWithoutExtension(nombre);
        }

        public static string ObtenerExtension(string path)
        {
            // Takes the text after the last dot anywhere in the path. "a/b.tar.gz" gives "gz" and
            // "dir.v2/file" gives "v2/file". A path with no dot comes back whole, because
            // LastIndexOf returns -1 and Substring(0) copies everything. A null path gives null.
            int lastIndex = path?.LastIndexOf('.') ?? -1;
            string ext = path?.Substring(lastIndex + 1);

            return ext;
        }
        public static string PathDescargas
        {
            get
            {
                string path;
                // On Android and iOS the folder comes from the platform helper singleton and is
                // not created here. Elsewhere it is Documents/Downloads, created if missing.
                if (Device.RuntimePlatform == Device.Android || Device.RuntimePlatform == Device.iOS)
                {
                    var up = new UtilidadesPlataformas();
                    path = UtilidadesPlataformas.Instance.ObtenerPathDescargas();
                }
                else
                {
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "Downloads");

                    if (!Directory.Exists(path))
                    {
                        Directory.CreateDirectory(path);
                    }
                }

                return path;
            }
        }

        public static string PathAppPublico
        {
            get
            {
                string path = null;
                if (Device.RuntimePlatform == Device.Android || Device.RuntimePlatform == Device.iOS)
                {
                    path = UtilidadesPlataformas.Instance.ObtenerPathPublico();
                }
                else
                {
                    path = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);

                    if (!Directory.Exists(path))
                    {
                        Directory.CreateDirectory(path);
                    }
                }

                return path;
            }
        }

        public static string PathAppInterno
        {
            get
            {
                string path;
                if (Device.RuntimePlatform == Device.Android)
                {
                    path = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);

                    if (!Directory.Exists(path))
                    {
                        Directory.CreateDirectory(path);
                    }
                }
                else if (Device.RuntimePlatform == Device.iOS)
                {
                    // On iOS the internal folder is the Library directory beside Documents,
                    // reached by going up one level.
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "..", "Library");

                    if (!Directory.Exists(path))
                    {
                        Directory.CreateDirectory(path);
                    }
                }
                else
                {
                    path = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);

                    if (!Directory.Exists(path))
                    {
                        Directory.CreateDirectory(path);
                    }
                }

                return path;
            }
        }

        public static string PathTemporal
        {
            get
            {
                // Joined with a forward slash and created on every read, so callers always get a
                // directory that exists.
                var path = PathAppInterno + "/Temp";

                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }

                return path;
            }
        }

        public static string PathDocumentos
        {
            get
            {
                var path = PathAppPublico + "/Documents";

                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }

                return path;
            }
        }

        public static async Task<string> ObtenerBinarioEnCache(string id)
        {
            string recurso = null;
            // A blank id returns null without touching the cache. Otherwise the result is whatever
            // Cache holds under the key GuardarBinarioEnCache writes.
            if (!string.IsNullOrWhiteSpace(id))
            {
                recurso = await Cache.Cargar<string>($"cache_imagen_{id}");
            }

            return recurso;
        }

        public static async Task GuardarBinarioEnCache(string id, string binario)
        {
            // Nothing is stored unless both the id and the content are non-blank.
            if (!string.IsNullOrWhiteSpace(id) && !string.IsNullOrWhiteSpace(binario))
            {
                string nombreCache = $"cache_imagen_{id}";
                await Cache.Guardar<string>(binario, nombreCache);
            }
        }

        #region archivos
        public static string GuardarArchivoEnPath(string path, string nombreArchivoConExtension, System.IO.Stream data)
        {
            var filePath = ObtenerPathValido(path, nombreArchivoConExtension);

            // The whole stream, from its current position, is buffered in memory before writing.
            // Resetting Position afterwards lets the caller read it again and needs a seekable
            // stream.
            var ms = new System.IO.MemoryStream();
            data.CopyTo(ms);
            data.Position = 0;

            var p = ms.ToArray();

            File.WriteAllBytes(filePath, p);

            ms.Dispose();

            return filePath;
        }

        public static string CopiarArhcivoEnPathAPath(string pathArchivoOrigen, string nombreArchivoConExtension, string pathDestino)
        {
            var filePath = ObtenerPathValido(pathDestino, nombreArchivoConExtension);

            // A source whose path contains the temporary folder's path is moved, so it leaves
            // Temp. Any other source is copied and left in place.
            if (pathArchivoOrigen.Contains(PathTemporal))
            {
                File.Move(pathArchivoOrigen, filePath);
            }
            else
            {
                File.Copy(pathArchivoOrigen, filePath);
            }

            return filePath;
        }

        private static string ObtenerPathValido(string path, string nombreArchivoConExtension)
        {
            // Splits the name into base and extension so ObtenerNombreValidoArchivo can insert a
            // counter between them.
            var extension = ObtenerExtension(nombreArchivoConExtension);
            var nombreSinExtension = ObtenerNombreSinExtension(nombreArchivoConExtension);

            string nombreValido = ObtenerNombreValidoArchivo(path, nombreSinExtension, extension);
            var filePath = Path.Combine(path, nombreValido);
            return filePath;
        }

        public static void EliminarArchivosEnTemporal()
        {
            EliminarArchivosEnPath(PathTemporal, true);
        }

        public static void EliminarArchivosEnDocumentos()
        {
            EliminarArchivosEnPath(PathDocumentos, true);
        }

        private static void EliminarArchivosEnPath(string path, bool eliminarArchivosSubCarpetas = false)
        {

            // Files go first. Each subfolder is then emptied recursively before Directory.Delete,
            // which without the recursive flag removes only empty directories. The folder passed
            // in is kept.
            foreach (var archivo in Directory.GetFiles(path))
            {
                File.Delete(archivo);
            }

            if (eliminarArchivosSubCarpetas)
            {
                foreach (string subdirectorio in Directory.GetDirectories(path))
                {
                    EliminarArchivosEnPath(subdirectorio, true);
                    Directory.Delete(subdirectorio);
                }
            }
        }

        private static string ObtenerNombreValidoArchivo(string path, string nombreArchivoSinExtension, string extension)
        {
            int numSufijo = 0;

            var nombreArchivo = $"{nombreArchivoSinExtension}.{extension}";
            // Counts up until a free name is found: with informe.pdf and informe(1).pdf present,
            // the result is informe(2).pdf.
            while (File.Exists($"{path}/{nombreArchivo}"))
            {
                nombreArchivo = $"{nombreArchivoSinExtension}({++numSufijo}).{extension}";
            }

            return nombreArchivo;
        }

        public static string[] ObtenerPathArchivosConNombreSimilarEnPath(string path, string nombreArchivoSinExtension)
        {
            // Matches any file whose name contains the given text, in this folder and in all its
            // subfolders.
            var archivos = Directory.GetFiles(path, $"*{nombreArchivoSinExtension}*", SearchOption.AllDirectories);

            return archivos;
        }

        public static bool ComprobarTamanoArchivo(Stream archivo)
        {
            var bytes = Codificador.StreamToByteArray(archivo);

            // A null maximum means no limit, and a file exactly at the limit passes. The whole
            // stream is read to get its length.
            var comprueba = !Ajustes.TamanoMaximoFichero.HasValue ? true : (Ajustes.TamanoMaximoFichero.Value >= bytes.Length);

            return comprueba;
        }

        #endregion
    }
}
