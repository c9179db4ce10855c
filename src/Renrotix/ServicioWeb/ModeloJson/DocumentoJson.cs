/*
 * Maps a Documento model to and from the JSON shape exchanged with the web service. Parse reads
 * the document's content, from its ImageSource for image documents and otherwise from the file at
 * its Path, and sends it as Base64 text. For a document with no server id, Parse also sends the
 * local path as a temporary location. ToObject goes the other way: it recovers the local app id
 * and file path from that temporary location or from the local database, and under the same
 * version check it can rebuild a path from reference and extension. Both directions read the
 * static settings in Ajustes.
 */
using System.IO;
using Renrotix.Nucleo;
using Renrotix.Nucleo.Componentes;
using Renrotix.Nucleo.Modelo;
using Renrotix.Nucleo.Utilidades;
using Renrotix.Persistencia.BaseDatos;
using Microsoft.Maui.Controls;
using Newtonsoft.Json;

namespace Renrotix.ServicioWeb.ModeloJson
{
    public class DocumentoJson
    {
        [JsonProperty(PropertyName = "idDocumento")]
        public long? Id { get; set; }

        [JsonProperty(PropertyName = "nombreDocumento")]
        public string Nombre { get; set; }

        [JsonProperty(PropertyName = "referencia")]
        public string Referencia { get; set; }

        /// <summary>
        /// Filled by Parse only when the document has no server id; on the way back ToObject uses
        /// it as the local path and as the key for the app id lookup.
        /// </summary>
        [JsonProperty(PropertyName = "ubicacionTemporal")]
        public string UbicacionTemporal { get; set; }

        [JsonProperty(PropertyName = "extension")]
        public string Extension { get; set; }

        /// <summary>
        /// Base64 text of the image or file; ToObject does not read it back into the model.
        /// </summary>
        [JsonProperty(PropertyName = "contenido")]
        public string Contenido { get; set; }

        [JsonProperty(PropertyName = "descripcion")]
        public string Descripcion { get; set; }

        [JsonProperty(PropertyName = "idTipoDocumento")]
        public long? IdTipoDocumento { get; set; }

        [JsonProperty(PropertyName = "nombreTipoDocumento")]
        public string NombreTipoDocumento { get; set; }

        [JsonProperty(PropertyName = "nombreRecursivoTipoDocumento")]
        public string NombreRecursivoTipoDocumento { get; set; }

        /// <summary>
        /// Parse copies the model's flag here, but ToObject ignores it and always sets the model's
        /// flag to false.
        /// </summary>
        [JsonProperty(PropertyName = "pendienteSinc")]
        public bool? PendienteSinc;

        public DocumentoJson() { }

        public static DocumentoJson Parse(Documento documento)
        {
            long? id = documento.Id;
            // Name and extension are joined with a dot, so "plano" and "pdf" give "plano.pdf", and
            // a null extension gives "plano."; ToObject copies this combined name back unchanged.
            string nombre = documento.Nombre + "." + documento.Extension;
            var referencia = documento.Referencia;
            var extension = documento.Extension;
            var descripcion = documento.Descripcion;
            var idTipoDocumento = documento.IdTipoDocumento;
            var nombreTipoDocumento = documento.NombreTipoDocumento;
            var nombreRecursivoTipoDocumento = documento.NombreRecursivoTipoDocumento;
            string contenido;
            // Generic image documents are encoded from their in-memory ImageSource; every other
            // document is read from disk through its Path.
            if (documento is Documento<ImageSource> documentoImageSource)
            {
                contenido = Codificador.ImageSourceToBase64String(documentoImageSource.Contenido);
            }
            else
            {
                // The stream is needed only for the encoding, so it is disposed right after the
                // Base64 text is built.
                var st1 = Codificador.MemoryStreamFromPath(documento.Path);
                contenido = Codificador.MemoryStreamToBase64String(st1);
                st1.Dispose();
            }

            bool? pendienteSinc = documento.PendienteSinc;

            string ubicacionTemporal = null;
            // A null server id marks a document not yet stored on the server; only then is the
            // local path sent, so a reply carrying it can be matched to the local record.
            if (id == null)
            {
                ubicacionTemporal = documento.Path;
                // When the configured version does not reach Constantes.VERSION_RENROTIX_12_6, the
                // reference is replaced by the extensionless name taken from the temporary path.
                if (!UtilidadesSeguridad.ComprobarVersionRenrotixMayorIgual(Ajustes.VersionRenrotix, Constantes.VERSION_RENROTIX_12_6))
                {
                    referencia = UtilidadesArchivos.ObtenerNombreSinExtension(UtilidadesArchivos.ObtenerNombre(ubicacionTemporal));
                }
            }

            return new DocumentoJson
            {
                Id = id,
                Nombre = nombre,
                Referencia = referencia,
                UbicacionTemporal = ubicacionTemporal,
                Extension = extension,
                Descripcion = descripcion,
                Contenido = contenido,
                IdTipoDocumento = idTipoDocumento,
                NombreTipoDocumento = nombreTipoDocumento,
                NombreRecursivoTipoDocumento = nombreRecursivoTipoDocumento,
                PendienteSinc = pendienteSinc
            };
        }

        /// <summary>
        /// Builds the local model, choosing where IdApp and Path come from: the temporary location
        /// first, then the local database by server id, then a path rebuilt from the reference.
        /// </summary>
        public Documento ToObject()
        {
            var bdDocumento = new BaseDatosDocumento();
            var id = Id;
            var nombre = Nombre;
            var referencia = Referencia;
            long? idApp;
            string path;
            var ubicacionTemporal = UbicacionTemporal;
            // A non-blank temporary location means the document originated on this device, so its
            // path is reused and its app id is looked up by that path.
            if (!string.IsNullOrWhiteSpace(ubicacionTemporal))
            {
                idApp = bdDocumento.ObtenerIdApp(ubicacionTemporal);
                path = ubicacionTemporal;
            }
            else
            {
                // Both lookups need a server id and an enabled database; otherwise IdApp and Path
                // stay null.
                idApp = (Id != null && Ajustes.BDActivada) ? bdDocumento.ObtenerIdApp(Id) : null;
                path = (Id != null && Ajustes.BDActivada) ? bdDocumento.ObtenerPath(Id) : null;
            }

            // Only below the version threshold, and only with no path found and a reference
            // present, is the reference treated as a file base name: reference "R1" and extension
            // "pdf" give PathDocumentos + "/R1.pdf", and the reference is then cleared.
            if (!UtilidadesSeguridad.ComprobarVersionRenrotixMayorIgual(Ajustes.VersionRenrotix, Constantes.VERSION_RENROTIX_12_6) && path == null && referencia != null)
            {
                path = UtilidadesArchivos.PathDocumentos + "/" + Referencia + "." + Extension;
                referencia = null;
                if (idApp == null)
                {
                    // A second app id lookup by the rebuilt path runs only when there was no
                    // temporary location and the database is enabled.
                    idApp = ubicacionTemporal == null && Ajustes.BDActivada ? bdDocumento.ObtenerIdApp(path) : null;
                }

                // A rebuilt path is dropped when no file exists there, while any app id found is
                // kept.
                if (!File.Exists(path))
                {
                    path = null;
                }
            }

            var extension = Extension;
            var descripcion = Descripcion;
            var idTipoDocumento = IdTipoDocumento;
            var nombreTipoDocumento = NombreTipoDocumento;
            var nombreRecursivoTipoDocumento = NombreRecursivoTipoDocumento;

            // Documents built from server data start with PendienteSinc false, marking them as
            // synced.
            return new Documento
            {
                IdApp = idApp,
                Id = id,
                Nombre = nombre,
                Referencia = referencia,
                Extension = extension,
                Descripcion = descripcion,
                Path = path,
                IdTipoDocumento = idTipoDocumento,
                NombreTipoDocumento = nombreTipoDocumento,
                NombreRecursivoTipoDocumento = nombreRecursivoTipoDocumento,
                PendienteSinc = false
            };
        }
    }
}
