/*
 * Converts an object record between the core Objeto model and the JSON shape exchanged with the
 * web service, including its documents and free attributes. Parse builds the outgoing payload from
 * an Objeto, and ToObject builds a new Objeto from a received payload. In both directions a null
 * or empty collection becomes an empty list, so neither method hands back a null list. Nested
 * conversion is handed to DocumentoJson and AtributoLibreJson, whose own Parse and ToObject decide
 * which nested fields are carried.
 */
using RenleZa.Nucleo;
using RenleZa.Nucleo.Modelo;
using RenleZa.Nucleo.Modelo.AtributosLibres;
using RenleZa.ServicioWeb.ModeloJson.AtributosLibres;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;

namespace RenleZa.ServicioWeb.ModeloJson
{
    /// <summary>
    /// Most members are public fields and two are properties. Json.NET reads and writes both kinds
    /// under the key given in each JsonProperty attribute.
    /// </summary>
    public class ObjetoJson
    {
        #region Atributos

        [JsonProperty(PropertyName = "idObjeto")]
        public long? Id;

        [JsonProperty(PropertyName = "nombreObjeto")]
        public string Nombre;

        [JsonProperty(PropertyName = "referencia")]
        public string Referencia;

        [JsonProperty(PropertyName = "nombreIdentificadorObjeto")]
        public string NombreIdentificador;

        [JsonProperty(PropertyName = "idFamilia")]
        public long? IdFamilia;

        [JsonProperty(PropertyName = "nombreFamilia")]
        public string NombreFamilia;

        [JsonProperty(PropertyName = "nombreRecursivoFamilia")]
        public string NombreRecursivoFamilia;

        [JsonProperty(PropertyName = "idClasificacionFuncional")]
        public long? IdClasificacionFuncional;

        [JsonProperty(PropertyName = "nombreClasificacionFuncional")]
        public string NombreClasificacionFuncional;

        [JsonProperty(PropertyName = "nombreRecursivoClasificacionFuncional")]
        public string NombreRecursivoClasificacionFuncional;

        [JsonProperty(PropertyName = "idEspacio")]
        public long? IdEspacio;

        [JsonProperty(PropertyName = "nombreIdentificadorEspacio")]
        public string NombreIdentificadorEspacio;

        [JsonProperty(PropertyName = "idZona")]
        public long? IdZona;

        [JsonProperty(PropertyName = "nombreIdentificadorZona")]
        public string NombreIdentificadorZona;

        [JsonProperty(PropertyName = "nombreCatalogo")]
        public string NombreCatalogo;

        [JsonProperty(PropertyName = "validado")]
        public bool? Validado;

        /// <summary>
        /// Parse sends the value the Objeto holds, but ToObject ignores what arrives and always
        /// sets false.
        /// </summary>
        [JsonProperty(PropertyName = "pendienteSinc")]
        public bool? PendienteSinc;

        [JsonProperty(PropertyName = "imagen")]
        public string Imagen;

        /// <summary>
        /// Parse sends false when the Objeto holds null. ToObject copies the received value as it
        /// is, null included.
        /// </summary>
        [JsonProperty(PropertyName = "eliminarDeServidor")]
        public bool? EliminarDeServidor { get; set; }

        /// <summary>
        /// Parse fills this only with documents whose Id has no value, so documents that already
        /// carry an Id are left out of the payload.
        /// </summary>
        [JsonProperty(PropertyName = "documentos")]
        public List<DocumentoJson> DocumentosJson;

        /// <summary>
        /// Parse fills each entry through AtributoLibreJson.Parse, so only the Id, Valor and
        /// PendienteSinc of each attribute are sent.
        /// </summary>
        [JsonProperty(PropertyName = "atributosLibres")]
        public List<AtributoLibreJson> AtributosLibres { get; set; }

        #endregion

        #region Constructores

        public ObjetoJson()
        {
        }

        #endregion

        #region Metodos Públicos

        /// <summary>
        /// Copies each scalar value from the Objeto. Example: an Objeto with three documents, one
        /// of which has Id 7, yields DocumentosJson holding the two documents whose Id is null. A
        /// null or empty Documentos gives an empty list, and so does a null AtributosLibres.
        /// </summary>
        internal static ObjetoJson Parse(Objeto objeto)
        {
            return new ObjetoJson
            {
                Id = objeto.Id,
                Nombre = objeto.Nombre,
                NombreIdentificador = objeto.NombreIdentificador,
                Referencia = objeto.Referencia,
                IdFamilia = objeto.IdFamilia,
                NombreFamilia = objeto.NombreFamilia,
                NombreRecursivoFamilia = objeto.NombreRecursivoFamilia,
                IdClasificacionFuncional = objeto.IdClasificacionFuncional,
                NombreClasificacionFuncional = objeto.NombreClasificacionFuncional,
                NombreRecursivoClasificacionFuncional = objeto.NombreRecursivoClasificacionFuncional,
                IdEspacio = objeto.IdEspacio,
                NombreIdentificadorEspacio = objeto.NombreIdentificadorEspacio,
                IdZona = objeto.IdZona,
                NombreIdentificadorZona = objeto.NombreIdentificadorZona,
                NombreCatalogo = objeto.NombreCatalogo,
                Validado = objeto.Validado,
                PendienteSinc = objeto.PendienteSinc,
                Imagen = objeto.Imagen,
                EliminarDeServidor = objeto.EliminarDeServidor ?? false,
                DocumentosJson = objeto.Documentos != null && objeto.Documentos.Count > 0 ?
                    objeto.Documentos.Where(documento => !documento.Id.HasValue).Select(DocumentoJson.Parse).ToList() :
                    new List<DocumentoJson>(),
                AtributosLibres = objeto.AtributosLibres?.Select(AtributoLibreJson.Parse).ToList() ??
                                  new List<AtributoLibreJson>()
            };
        }

        /// <summary>
        /// Rebuilds an Objeto from received data with PendienteSinc forced to false, so the result
        /// is not marked as pending synchronisation whatever the payload said. Documents and free
        /// attributes are converted one by one through their own ToObject, which can query the
        /// local database for IdApp values. A null or empty list becomes a new empty list.
        /// </summary>
        public Objeto ToObject()
        {
            var objeto = new Objeto
            {
                Id = Id,
                Nombre = Nombre,
                Referencia = Referencia,
                NombreIdentificador = NombreIdentificador,
                IdFamilia = IdFamilia,
                NombreFamilia = NombreFamilia,
                NombreRecursivoFamilia = NombreRecursivoFamilia,
                IdClasificacionFuncional = IdClasificacionFuncional,
                NombreClasificacionFuncional = NombreClasificacionFuncional,
                NombreRecursivoClasificacionFuncional = NombreRecursivoClasificacionFuncional,
                IdEspacio = IdEspacio,
                NombreIdentificadorEspacio = NombreIdentificadorEspacio,
                IdZona = IdZona,
                NombreIdentificadorZona = NombreIdentificadorZona,
                NombreCatalogo = NombreCatalogo,
                Validado = Validado,
                PendienteSinc = false,
                Imagen = Imagen,
                EliminarDeServidor = EliminarDeServidor,
                Documentos = DocumentosJson != null && DocumentosJson.Count > 0
                    ? DocumentosJson.Select(json => json.ToObject()).ToList()
                    : new List<Documento>(),
                AtributosLibres = AtributosLibres != null && AtributosLibres.Count > 0
                    ? AtributosLibres.Select(atributosLibre => atributosLibre.ToObject()).ToList()
                    : new List<AtributoLibre>()
            };
            return objeto;
        }

        #endregion
    }
}
