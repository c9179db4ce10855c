/*
 * Converts between Base64 strings, byte arrays, streams and MAUI ImageSource values, with the
 * composite converters chaining single-step ones; for example ImageSourceToBase64String goes
 * ImageSource, then Stream, then MemoryStream, then Base64. Each try-wrapped step logs an
 * unexpected exception and rethrows it as a CodificadorException with a translated generic
 * message. A CodificadorException raised by an inner step passes through unchanged, so nested
 * calls neither log twice nor wrap twice. StreamToMemoryStream, MemoryStreamToBase64String and
 * MemoryStreamToImageSource dispose the stream they are given, so callers must not reuse it, while
 * StreamToByteArray leaves its stream open.
 */
using RenleZa.Nucleo.Elementos;
using RenleZa.Nucleo.Utilidades;
using RenleZa.Recursos.Diccionario;

namespace RenleZa.Nucleo.Componentes
{
    public static class Codificador
    {
        public static ImageSource Base64StringToImageSource(string binario)
        {
            return MemoryStreamToImageSource(Base64StringToMemoryStream(binario));
        }

        public static MemoryStream Base64StringToMemoryStream(string binario)
        {
            try
            {
                // Invalid Base64 or null input throws from Convert and is logged and wrapped
                // below; the returned stream starts at position 0 and belongs to the caller.
                return new MemoryStream(Convert.FromBase64String(binario))
                {
                    Position = 0
                };
            }
            catch (CodificadorException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                Log.e("Error al convertir un binario string codificado en Base 64 a MemoryStream", ex);
                throw new CodificadorException(Traductor.Traducir("general.errorInterno"), ex);
            }
        }

        public static string ImageSourceToBase64String(ImageSource image)
        {
            return MemoryStreamToBase64String(ImageSourceToMemoryStream(image));
        }

        public static string MemoryStreamToBase64String(MemoryStream memoryStream)
        {
            try
            {
                // ToArray copies the whole buffer whatever the position, and the input stream is
                // disposed right after, so it cannot be used once this returns.
                memoryStream.Position = 0;
                string binario = Convert.ToBase64String(memoryStream.ToArray());

                memoryStream.Dispose();

                return binario;
            }
            catch (CodificadorException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                Log.e("Error al convertir MemoryStream a binario string codificado en Base 64", ex);
                throw new CodificadorException(Traductor.Traducir("general.errorInterno"), ex);
            }
        }

        public static ImageSource StreamToImageSource(Stream stream)
        {
            return MemoryStreamToImageSource(StreamToMemoryStream(stream));
        }

        public static ImageSource BytesToImageSource(byte[] bytes)
        {
            try
            {
                // FromStream keeps the factory rather than a stream, so each load of the image
                // gets a fresh MemoryStream over the same captured array.
                return ImageSource.FromStream(() => new MemoryStream(bytes));
            }
            catch (CodificadorException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                Log.e("Error al convertir Bytes a ImageSource", ex);
                throw new CodificadorException(Traductor.Traducir("general.errorInterno"), ex);
            }
        }

        public static ImageSource MemoryStreamToImageSource(MemoryStream memoryStream)
        {
            try
            {
                memoryStream.Position = 0;
                // The bytes are copied out before the stream is disposed, so the image does not
                // depend on that stream.
                ImageSource image = BytesToImageSource(memoryStream.ToArray());

                memoryStream.Dispose();

                return image;
            }
            catch (CodificadorException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                Log.e("Error al convertir MemoryStream a ImageSource", ex);
                throw new CodificadorException(Traductor.Traducir("general.errorInterno"), ex);
            }
        }

        public static MemoryStream ImageSourceToMemoryStream(ImageSource image)
        {
            return StreamToMemoryStream(ImageSourceToStream(image));
        }

        public static Stream ImageSourceToStream(ImageSource image)
        {
            try
            {
                // Only a StreamImageSource works here; any other ImageSource fails the cast and is
                // reported as a CodificadorException. Result blocks the calling thread until the
                // stream is produced.
                Stream stream = ((StreamImageSource)image).Stream(CancellationToken.None).Result;
                stream.Position = 0;

                return stream;
            }
            catch (CodificadorException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                Log.e("Error al convertir ImageSource a MemoryStream", ex);
                throw new CodificadorException(Traductor.Traducir("general.errorInterno"), ex);
            }
        }

        public static MemoryStream StreamToMemoryStream(Stream stream)
        {
            try
            {
                // Setting Position needs a seekable stream, and a non-seekable one throws and is
                // wrapped. Copying from 0 takes the whole source, and the source is disposed once
                // copied.
                stream.Position = 0;
                MemoryStream memoryStream = new MemoryStream();
                stream.CopyTo(memoryStream);
                memoryStream.Position = 0;
                stream.Dispose();

                return memoryStream;
            }
            catch (CodificadorException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                Log.e("Error al convertir Stream a MemoryStream", ex);
                throw new CodificadorException(Traductor.Traducir("general.errorInterno"), ex);
            }
        }

        public static MemoryStream MemoryStreamFromPath(string path)
        {
            // StreamToMemoryStream closes the file stream after copying it. A missing file throws
            // from OpenRead before that method's try is entered, so that error is not wrapped.
            return StreamToMemoryStream(File.OpenRead(path));
        }

        public static byte[] StreamToByteArray(Stream stream)
        {
            using (var memoryStream = new MemoryStream())
            {
                // Copies from the stream's current position, then rewinds the stream to 0 so the
                // caller can read it again; the stream is left open.
                stream.CopyTo(memoryStream);
                stream.Position = 0;
                return memoryStream.ToArray();
            }
        }

        public static int TamanoEnBytesDeStringEnBase64(string base64String)
        {
            // Every 4 Base64 characters count as 3 bytes and padding is not subtracted: "QUJD"
            // gives 3, "QQ==" also gives 3 though it decodes to 1 byte, and 10 characters give 3 *
            // 2 = 6.
            return 3 * (base64String.Length / 4);
        }
    }

    /// <summary>
    /// Raised by Codificador with a translated message; each constructor only passes its arguments
    /// on to ElneTia.
    /// </summary>
    public class CodificadorException : ElneTia
    {
        public CodificadorException() : base()
        {

        }
        public CodificadorException(string message) : base(message)
        {

        }
        public CodificadorException(string message, Exception inner) : base(message, inner)
        {

        }
    }
}
