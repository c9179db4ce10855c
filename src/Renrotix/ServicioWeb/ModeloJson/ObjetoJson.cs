/*
 * Maps an Objeto to and from the web service JSON, including its nested document and free
 * attribute lists. Parse prepares an upload: it copies the scalar fields, sends an explicit false
 * when EliminarDeServidor is unset, and includes only documents without a server id, each encoded
 * by DocumentoJson.Parse, which reads file or image content. ToObject prepares local storage: it
 * rebuilds documents through DocumentoJson.ToObject, which may query the local database and check
 * files on disk, converts free attributes, and marks the object as synced. In both directions a
 * missing or empty nested list becomes an empty list, never null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Renrotix.Nucleo.Componentes;
using Renrotix.Nucleo.Modelo;
using Renrotix.Nucleo.Modelo.AtributosLibres;
using Renrotix.Nucleo.Utilidades;
using Renrotix.ServicioWeb.ModeloJson.AtributosLibres;
using Newtonsoft.Json;

namespace Renrotix.ServicioWeb.ModeloJson
{
    public class ObjetoJson
    {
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

        [JsonProperty(PropertyName = "caracteristicasTecnicas")]
        public string CaracteristicasTecnicas;

        [JsonProperty(PropertyName = "idEstado")]
        public long? IdEstado;

        [JsonProperty(PropertyName = "nombreEstado")]
        public string NombreEstado;

        [JsonProperty(PropertyName = "ubicacion")]
        public string Ubicacion;

        [JsonProperty(PropertyName = "marca")]
        public string Marca;

        [JsonProperty(PropertyName = "modelo")]
        public string Modelo;

        [JsonProperty(PropertyName = "numeroSerie")]
        public string NumeroSerie;

        [JsonProperty(PropertyName = "observaciones")]
        public string Observaciones;

        /// <summary>
        /// Units and the three monetary amounts are nullable, so an absent JSON value stays null in
        /// the model rather than becoming zero.
        /// </summary>
        [JsonProperty(PropertyName = "unidades")]
        public long? Unidades;

        [JsonProperty(PropertyName = "costeUnitario")]
        public double? CosteUnitario;

        [JsonProperty(PropertyName = "amortizacionAcumulada")]
        public double? AmortizacionAcumulada;

        [JsonProperty(PropertyName = "valorNetoContable")]
        public double? ValorNetoContable;

        [JsonProperty(PropertyName = "moneda")]
        public string Moneda;

        /// <summary>
        /// Unlike NotificacionJson, these dates are copied as they are in both directions, with no
        /// local-time conversion.
        /// </summary>
        [JsonProperty(PropertyName = "fechaAlta")]
        public DateTime? FechaAlta;

        [JsonProperty(PropertyName = "fechaRecepcion")]
        public DateTime? FechaRecepcion;

        [JsonProperty(PropertyName = "fechaInstalacion")]
        public DateTime? FechaInstalacion;

        [JsonProperty(PropertyName = "validado")]
        public bool? Validado;

        /// <summary>
        /// Parse never leaves this null, because an unset model value is sent as false; ToObject
        /// copies whatever the reply holds, which can be null.
        /// </summary>
        [JsonProperty(PropertyName = "eliminarDeServidor")]
        public bool? EliminarDeServidor { get; set; }

        /// <summary>
        /// Sent from the model's flag on upload; ToObject ignores it and always produces
        /// PendienteSinc false.
        /// </summary>
        [JsonProperty(PropertyName = "pendienteSinc")]
        public bool? PendienteSinc;

        /// <summary>
        /// Copied unchanged in both directions, with no encoding or decoding here.
        /// </summary>
        [JsonProperty(PropertyName = "imagen")]
        public string Imagen;

        /// <summary>
        /// On upload this holds only the documents with no server id; on download every entry is
        /// mapped back to a Documento.
        /// </summary>
        [JsonProperty(PropertyName = "documentos")]
        public List<DocumentoJson> DocumentosJson;

        /// <summary>
        /// Each entry is converted through AtributoLibreJson.Parse and ToObject.
        /// </summary>
        [JsonProperty(PropertyName = "atributosLibres")]
        public List<AtributoLibreJson> AtributosLibres { get; set; }

        public ObjetoJson() { }

        /// <summary>
        /// Reads each model field into a local and builds a new ObjetoJson; the document conversion
        /// inside can read files and encode them to Base64, so its cost grows with the number and
        /// size of new documents.
        /// </summary>
        internal static ObjetoJson Parse(Objeto objeto)
        {
            long? id = objeto.Id;
            string nombre = objeto.Nombre;
            string nombreIdentificador = objeto.NombreIdentificador;
            string referencia = objeto.Referencia;

            long? idFamilia = objeto.IdFamilia;
            string nombreFamilia = objeto.NombreFamilia;
            string nombreRecursivoFamilia = objeto.NombreRecursivoFamilia;

            long? idClasificacionFuncional = objeto.IdClasificacionFuncional;
            string nombreClasificacionFuncional = objeto.NombreClasificacionFuncional;
            string nombreRecursivoClasificacionFuncional = objeto.NombreRecursivoClasificacionFuncional;

            long? idEspacio = objeto.IdEspacio;
            string nombreIdentificadorEspacio = objeto.NombreIdentificadorEspacio;

            long? idZona = objeto.IdZona;
            string nombreIdentificadorZona = objeto.NombreIdentificadorZona;

            string nombreCatalogo = objeto.NombreCatalogo;

            DateTime? fechaAlta = objeto.FechaAlta;
            DateTime? fechaRecepcion = objeto.FechaRecepcion;
            DateTime? fechaInstalacion = objeto.FechaInstalacion;

            long? idEstado = objeto.IdEstado;
            string nombreEstado = objeto.NombreEstado;

            string caracteristicasTecnicas = objeto.CaracteristicasTecnicas;

            string ubicacion = objeto.Ubicacion;

            string marca = objeto.Marca;
            string modelo = objeto.Modelo;
            string numeroSerie = objeto.NumeroSerie;
            string observaciones = objeto.Observaciones;

            long? unidades = objeto.Unidades;
            double? costeUnitario = objeto.CosteUnitario;
            double? amortizacionAcumulada = objeto.AmortizacionAcumulada;
            double? valorNetoContable = objeto.ValorNetoContable;
            string moneda = objeto.Moneda;

            bool? validado = objeto.Validado;

            bool? pendienteSinc = objeto.PendienteSinc;
            string imagen = objeto.Imagen;
            // Turns an unset model value into an explicit false, so the JSON always carries a
            // value for this key.
            bool? eliminarDeServidor = objeto.EliminarDeServidor ?? false;

            // Documents that already have a server id are left out, so only those with Id null are
            // encoded; for example, documents with ids 7, null and null give a list of two
            // entries, each with Base64 content and its local path as temporary location. A null
            // or empty list gives an empty list.
            var documentosJson = objeto.Documentos is { Count: > 0 } ? objeto.Documentos.Where(documento => !documento.Id.HasValue).Select(DocumentoJson.Parse).ToList() : new List<DocumentoJson>();
            // A null or empty attribute list gives an empty list; otherwise every attribute is
            // converted in order.
            var atributosLibres = objeto != null && objeto.AtributosLibres != null && objeto.AtributosLibres.Count > 0 ? objeto.AtributosLibres?.Select(AtributoLibreJson.Parse).ToList() :  new List<AtributoLibreJson>();

            return new ObjetoJson
            {
                Id = id,
                Nombre = nombre,
                NombreIdentificador = nombreIdentificador,
                Referencia = referencia,

                IdFamilia = idFamilia,
                NombreFamilia = nombreFamilia,
                NombreRecursivoFamilia = nombreRecursivoFamilia,

                IdClasificacionFuncional = idClasificacionFuncional,
                NombreClasificacionFuncional = nombreClasificacionFuncional,
                NombreRecursivoClasificacionFuncional = nombreRecursivoClasificacionFuncional,

                IdEspacio = idEspacio,
                NombreIdentificadorEspacio = nombreIdentificadorEspacio,

                IdZona = idZona,
                NombreIdentificadorZona = nombreIdentificadorZona,

                NombreCatalogo = nombreCatalogo,

                FechaAlta = fechaAlta,
                FechaRecepcion = fechaRecepcion,
                FechaInstalacion = fechaInstalacion,

                IdEstado = idEstado,
                NombreEstado = nombreEstado,

                CaracteristicasTecnicas = caracteristicasTecnicas,

                Ubicacion = ubicacion,

                Marca = marca,
                Modelo = modelo,
                NumeroSerie = numeroSerie,
                Observaciones = observaciones,
                Unidades = unidades,
                CosteUnitario = costeUnitario,
                AmortizacionAcumulada = amortizacionAcumulada,
                ValorNetoContable = valorNetoContable,
                Moneda = moneda,
                Validado = validado,
                PendienteSinc = pendienteSinc,
                Imagen = imagen,
                EliminarDeServidor = eliminarDeServidor,
                DocumentosJson = documentosJson,
                AtributosLibres = atributosLibres
            };
        }

        /// <summary>
        /// Builds a new Objeto from the reply. Scalar fields are copied unchanged, and only the
        /// nested lists go through further conversion.
        /// </summary>
        public Objeto ToObject()
        {
            var id = Id;
            var nombre = Nombre;
            var referencia = Referencia;
            var nombreIdentificador = NombreIdentificador;

            var idFamilia = IdFamilia;
            var nombreFamilia = NombreFamilia;
            var nombreRecursivoFamilia = NombreRecursivoFamilia;

            var idClasificacionFuncional = IdClasificacionFuncional;
            var nombreClasificacionFuncional = NombreClasificacionFuncional;
            var nombreRecursivoClasificacionFuncional = NombreRecursivoClasificacionFuncional;

            var idEspacio = IdEspacio;
            var nombreIdentificadorEspacio = NombreIdentificadorEspacio;

            var idZona = IdZona;
            var nombreIdentificadorZona = NombreIdentificadorZona;

            var nombreCatalogo = NombreCatalogo;

            var fechaAlta = FechaAlta;
            var fechaRecepcion = FechaRecepcion;
            var fechaInstalacion = FechaInstalacion;

            var idEstado = IdEstado;
            var nombreEstado = NombreEstado;

            var caracteristicasTecnicas = CaracteristicasTecnicas;

            var ubicacion = Ubicacion;

            var marca = Marca;
            var modelo = this.Modelo;
            var numeroSerie = NumeroSerie;
            var observaciones = Observaciones;

            var unidades = Unidades;
            var costeUnitario = CosteUnitario;
            var amortizacionAcumulada = this.AmortizacionAcumulada;
            var valorNetoContable = ValorNetoContable;
            var moneda = Moneda;

            var validado = Validado;

            var imagen = Imagen;
            // Unlike Parse, no default is applied here, so a null from the reply stays null in the
            // model.
            var eliminarDeServidor = EliminarDeServidor;

            // Each DocumentoJson.ToObject call resolves IdApp and Path through the temporary
            // location or database lookups and may check the file system, so this step does local
            // I/O for every document.
            var documentos = DocumentosJson is { Count: > 0 } ? DocumentosJson.Select(json => json.ToObject()).ToList() : new List<Documento>();
            // A missing or empty attribute list gives an empty list in the model, so callers can
            // iterate without a null check.
            var atributosLibres = this.AtributosLibres is { Count: > 0 } ? this.AtributosLibres.Select(atributosLibre => atributosLibre.ToObject()).ToList() : new List<AtributoLibre>();

            return new Objeto
            {
                Id = id,
                Nombre = nombre,
                Referencia = referencia,
                NombreIdentificador = nombreIdentificador,

                IdFamilia = idFamilia,
                NombreFamilia = nombreFamilia,
                NombreRecursivoFamilia = nombreRecursivoFamilia,

                IdClasificacionFuncional = idClasificacionFuncional,
                NombreClasificacionFuncional = nombreClasificacionFuncional,
                NombreRecursivoClasificacionFuncional = nombreRecursivoClasificacionFuncional,

                IdEspacio = idEspacio,
                NombreIdentificadorEspacio = nombreIdentificadorEspacio,

                IdZona = idZona,
                NombreIdentificadorZona = nombreIdentificadorZona,

                NombreCatalogo = nombreCatalogo,

                FechaAlta = fechaAlta,
                FechaRecepcion = fechaRecepcion,
                FechaInstalacion = fechaInstalacion,

                IdEstado = idEstado,
                NombreEstado = nombreEstado,

                CaracteristicasTecnicas = caracteristicasTecnicas,

                Ubicacion = ubicacion,

                Marca = marca,
                Modelo = modelo,
                NumeroSerie = numeroSerie,
                Observaciones = observaciones,

                Unidades = unidades,
                CosteUnitario = costeUnitario,
                AmortizacionAcumulada = amortizacionAcumulada,
                ValorNetoContable = valorNetoContable,
                Moneda = moneda,

                Validado = validado,
                PendienteSinc = false,
                Imagen = imagen,
                EliminarDeServidor = eliminarDeServidor,
                Documentos = documentos,
                AtributosLibres = atributosLibres
            };
        }
    }
}
