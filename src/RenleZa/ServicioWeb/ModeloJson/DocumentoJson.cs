/*
 * Converts documents between the core Documento model and the JSON exchanged with the server.
 * Parse prepares a document for sending and encodes its content as Base64, taken either from an
 * in-memory image or from the file at its Path. ToObject goes the other way: it resolves the local
 * app id and file path from the local database. When the ComprobarVersionRenrotixMayorIgual check
 * against VERSION_RENROTIX_12_6 fails, it falls back to finding the file by its reference.
 */
using RenleZa.Nucleo;
using RenleZa.Nucleo.Componentes;
using RenleZa.Nucleo.Modelo;
using RenleZa.Nucleo.Utilidades;
using RenleZa.Persistencia.BaseDatos;
using Microsoft.Maui.Controls;
using Newtonsoft.Json;
using System.IO;

namespace RenleZa.ServicioWeb.ModeloJson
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
        /// Holds the device-side path of a document; ToObject treats a non-blank value as the local
        /// file path and as the database lookup key.
        /// </summary>
        [JsonProperty(PropertyName = "ubicacionTemporal")]
        public string UbicacionTemporal { get; set; }

        [JsonProperty(PropertyName = "extension")]
        public string Extension { get; set; }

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

        [JsonProperty(PropertyName = "pendienteSinc")]
        public bool? PendienteSinc;

        public static DocumentoJson Parse(Documento documento)
        {
            var documentoId = documento.Id;
            // The outgoing name includes the extension, e.g. "informe" with "pdf" becomes
            // "informe.pdf"; a null extension still leaves a trailing dot.
            var documentoNombre = documento.Nombre + "." + documento.Extension;
            var documentoReferencia = documento.Referencia;
            var documentoExtension = documento.Extension;
            var documentoDescripcion = documento.Descripcion;
            var documentoIdTipoDocumento = documento.IdTipoDocumento;
            var documentoNombreTipoDocumento = documento.NombreTipoDocumento;
            var documentoNombreRecursivoTipoDocumento = documento.NombreRecursivoTipoDocumento;
            string documentoContenido;
            // Image documents are encoded from their ImageSource content; every other document is
            // read from the file at its Path.
            if (documento is Documento<ImageSource> documentoImagen)
            {
                documentoContenido = Codificador.ImageSourceToBase64String(documentoImagen.Contenido);
            }
            else
            {
                using (var stream = Codificador.MemoryStreamFromPath(documento.Path))
                {
                    documentoContenido = Codificador.MemoryStreamToBase64String(stream);
                }
            }
            bool? documentoPendienteSinc = documento.PendienteSinc;
            string ubicacionTemporal = null;
            // A null Id marks a document without a server identity, and only then is the local
            // path sent.
            if (documentoId == null)
            {
                ubicacionTemporal = documento.Path;
                // If the configured version does not pass the check against VERSION_RENROTIX_12_6,
                // the reference becomes the file name without extension taken from the path,
                // overwriting any reference the document had.
                if (!UtilidadesSeguridad.ComprobarVersionRenrotixMayorIgual(Ajustes.VersionRenrotix, Constantes.VERSION_RENROTIX_12_6))
                {
                    documentoReferencia = UtilidadesArchivos.ObtenerNombreSinExtension(UtilidadesArchivos.ObtenerNombre(ubicacionTemporal));
                }
            }
            return new DocumentoJson
            {
                Id = documentoId,
                Nombre = documentoNombre,
                Referencia = documentoReferencia,
                UbicacionTemporal = ubicacionTemporal,
                Extension = documentoExtension,
                Descripcion = documentoDescripcion,
                Contenido = documentoContenido,
                IdTipoDocumento = documentoIdTipoDocumento,
                NombreTipoDocumento = documentoNombreTipoDocumento,
                NombreRecursivoTipoDocumento = documentoNombreRecursivoTipoDocumento,
                PendienteSinc = documentoPendienteSinc,
            };
        }

        public Documento ToObject()
        {
            BaseDatosDocumento bd = new BaseDatosDocumento();
            var id = this.Id;
            var nombre = this.Nombre;
            var referencia = this.Referencia;
            var ubicacionTemporal = this.UbicacionTemporal;
            var extension = this.Extension;
            var descripcion = this.Descripcion;
            var idTipoDocumento = this.IdTipoDocumento;
            var nombreTipoDocumento = this.NombreTipoDocumento;
            var nombreRecursivoTipoDocumento = this.NombreRecursivoTipoDocumento;
            // With a non-blank UbicacionTemporal the app id is looked up by that path even when
            // the database setting is off. Otherwise it is looked up by server Id only if Id is
            // set and the database is enabled, and is null in every other case.
            var idApp = string.IsNullOrWhiteSpace(ubicacionTemporal)
                ? (this.Id != null && Ajustes.BDActivada ? bd.ObtenerIdApp(this.Id) : null)
                : bd.ObtenerIdApp(ubicacionTemporal);
            // Path follows the same rule, except that a temporary location is used directly as the
            // path, with no lookup.
            var path = string.IsNullOrWhiteSpace(ubicacionTemporal)
                ? (this.Id != null && Ajustes.BDActivada ? bd.ObtenerPath(this.Id) : null)
                : ubicacionTemporal;
            // Fallback when the version check fails and no path was resolved but a reference
            // exists: the file is expected under PathDocumentos, e.g. reference "abc" with
            // extension "jpg" gives PathDocumentos + "/abc.jpg".
            if (!UtilidadesSeguridad.ComprobarVersionRenrotixMayorIgual(Ajustes.VersionRenrotix, Constantes.VERSION_RENROTIX_12_6)
                && path == null
                && referencia != null)
            {
                path = UtilidadesArchivos.PathDocumentos + "/" + this.Referencia + "." + this.Extension;
                // The reference is cleared once it has been used to build the path, so the
                // returned document carries no reference in this branch.
                referencia = null;
                if (idApp == null)
                {
                    idApp = ubicacionTemporal == null && Ajustes.BDActivada
                        ? bd.ObtenerIdApp(path)
                        : null;
                }
                // If that file does not exist the path is dropped, but any app id already found
                // from it is kept.
                if (!File.Exists(path))
                {
                    path = null;
                }
            }
            return new Documento()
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
                PendienteSinc = false,
            };
        }
    }
}
