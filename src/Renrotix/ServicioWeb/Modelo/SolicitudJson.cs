/*
 * Converts a request between the core Solicitud and the JSON shape exchanged with the server, and
 * the two directions carry different fields. Parse builds an outgoing object that holds ids, text,
 * dates, coordinates, free attributes and new documents. ToObject builds a core object from a
 * received one and also reads names, references, state, registration date, priority values and the
 * nested service type. Nested items go through their own Parse and ToObject methods. Parse
 * followed by ToObject does not give back the same request: Servicio comes back null, because
 * Parse fills only the service id and ToObject reads only the nested servicioTipo.
 */
using Renrotix.Nucleo.Modelo;
using Renrotix.Nucleo.Modelo.Atributos.Enumerado;
using Renrotix.Nucleo.Modelo.AtributosLibres;
using Renrotix.ServicioWeb.Modelo.Atributos;
using Renrotix.ServicioWeb.ModeloJson;
using Renrotix.ServicioWeb.ModeloJson.AtributosLibres;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Renrotix.ServicioWeb.Modelo
{
    /// <summary>
    /// Members are public fields, not properties. Newtonsoft.Json maps them by their JsonProperty
    /// names, and the null initializers leave a field null when its key is missing from the JSON.
    /// </summary>
    public class SolicitudJson
    {
        [JsonProperty(PropertyName = "idSolicitud")]
        public long? Id = null;
        [JsonProperty(PropertyName = "asunto")]
        public String Asunto;
        [JsonProperty(PropertyName = "descripcion")]
        public String Descripcion = null;
        [JsonProperty(PropertyName = "fechaEntregaPrevista")]
        public DateTime? FechaEntregaPrevista = null;
        [JsonProperty(PropertyName = "fechaRegistro")]
        public DateTime? FechaRegistro = null;
        [JsonProperty(PropertyName = "idPrioridad")]
        public long? IdPrioridad = null;
        [JsonProperty(PropertyName = "nombrePrioridad")]
        public string NombrePrioridad = null;
        [JsonProperty(PropertyName = "idTarea")]
        public long? IdTarea = null;
        [JsonProperty(PropertyName = "valoresPrioridad")]
        public List<ValorEnumeradoJson> ValoresPrioridad = null;
        [JsonProperty(PropertyName = "idEstado")]
        public long? IdEstado = null;
        [JsonProperty(PropertyName = "nombreEstado")]
        public String NombreEstado = null;

        [JsonProperty(PropertyName = "ubicacion")]
        public String Ubicacion = null;
        [JsonProperty(PropertyName = "idEspacio")]
        public long? IdEspacio = null;
        [JsonProperty(PropertyName = "nombreEspacio")]
        public String NombreEspacio = null;
        [JsonProperty(PropertyName = "nombreIdentificadorEspacio")]
        public String NombreIdentificadorEspacio = null;
        [JsonProperty(PropertyName = "referenciaEspacio")]
        public String ReferenciaEspacio = null;
        [JsonProperty(PropertyName = "idZona")]
        public long? IdZona;
        [JsonProperty(PropertyName = "nombreZona")]
        public String NombreZona = null;
        [JsonProperty(PropertyName = "referenciaZona")]
        public String ReferenciaZona = null;
        [JsonProperty(PropertyName = "idElemento")]
        public long? IdElemento = null;
        [JsonProperty(PropertyName = "nombreElemento")]
        public String NombreElemento = null;
        [JsonProperty(PropertyName = "referenciaElemento")]
        public String ReferenciaElemento = null;

        /// <summary>
        /// Parse writes this from the service's id, but ToObject never reads it; on the way in, the
        /// service comes only from TipoServicioJson.
        /// </summary>
        [JsonProperty(PropertyName = "idServicioTipo")]
        public long? IdServicioTipo;
        [JsonProperty(PropertyName = "nombreServicioTipo")]
        public String NombreServicioTipo;
        /// <summary>
        /// Nested service type received from the server. ToObject converts it with an empty path
        /// prefix, so its recursive name starts at its own portal name unless the JSON supplies
        /// one.
        /// </summary>
        [JsonProperty(PropertyName = "servicioTipo")]
        public TipoServicioJson TipoServicioJson;

        [JsonProperty(PropertyName = "coordenadaX")]
        public double? CoordenadaX = null;
        [JsonProperty(PropertyName = "coordenadaY")]
        public double? CoordenadaY = null;

        [JsonProperty(PropertyName = "atributosLibres")]
        public List<AtributoLibreJson> AtributosLibresJson = null;

        [JsonProperty(PropertyName = "documentos")]
        public List<DocumentoJson> DocumentosJson = null;

        public SolicitudJson()
        {
        }

        /// <summary>
        /// solicitud must not be null. Its members are read directly on the first line, so a null
        /// argument throws NullReferenceException before any null-conditional check further down.
        /// </summary>
        public static SolicitudJson Parse(Solicitud solicitud)
        {
            long? id = solicitud.Id;
            string asunto = solicitud.Asunto;
            string descripcion = solicitud.Descripcion;
            DateTime? fechaEntregaPrevista = solicitud.FechaEntregaPrevista;
            // A request with no service gives a null service id instead of throwing.
            long? idServicioTipo = solicitud.Servicio?.Id;
            string ubicacion = solicitud.Ubicacion;
            long? idEspacio = solicitud.IdEspacio;
            long? idZona = solicitud.IdZona;
            long? idElemento = solicitud.IdElemento;
            double? coordenadaX = solicitud.CoordenadaX;
            double? coordenadaY = solicitud.CoordenadaY;

            long? idPrioridad = solicitud.IdPrioridad;
            long? idTarea = solicitud.IdTarea;

            #region Atributos del servicio y documentos
            // A null or empty attribute list becomes a new empty list, so the outgoing JSON
            // carries an empty array rather than null. Two attributes yield two AtributoLibreJson
            // entries in the same order.
            List<AtributoLibreJson> atributosLibresJson =
                    solicitud.AtributosLibres != null && solicitud.AtributosLibres.Count > 0
                    ? solicitud?.AtributosLibres?.Select(atributosLibre => AtributoLibreJson.Parse(atributosLibre))?.ToList()
                    : new List<AtributoLibreJson>();

            //Solo se envian al servidor los documentos nuevos (Los que no tengan el ID asignado)
            List<DocumentoJson> documentosJson =
                solicitud.Documentos != null && solicitud.Documentos.Count > 0
                ? solicitud.Documentos.Where(documento => documento.Id == null).Select(documento => DocumentoJson.Parse(documento)).ToList()
                : new List<DocumentoJson>();
            #endregion
            // Fields not set here keep their null initializers: FechaRegistro, the names and
            // references, the state, TipoServicioJson and ValoresPrioridad. The document filter
            // above sends only documents whose Id is null. Of three documents where one lacks an
            // Id, one entry is sent; if every document has an Id, the list is empty.
            return new SolicitudJson
            {
                Id = id,
                Asunto = asunto,
                Descripcion = descripcion,
                FechaEntregaPrevista = fechaEntregaPrevista,
                IdServicioTipo = idServicioTipo,
                Ubicacion = ubicacion,
                IdEspacio = idEspacio,
                IdZona = idZona,
                IdElemento = idElemento,
                CoordenadaX = coordenadaX,
                CoordenadaY = coordenadaY,
                IdPrioridad = idPrioridad,
                IdTarea = idTarea,
                AtributosLibresJson = atributosLibresJson,
                DocumentosJson = documentosJson
            };
        }

        /// <summary>
        /// Unlike Parse, this leaves an absent nested list null instead of making it empty, because
        /// the null-conditional chain skips both Select and ToList.
        /// </summary>
        public Solicitud ToObject()
        {
            long? id = Id;
            string asunto = Asunto;
            string descripcion = Descripcion;
            DateTime? fechaEntregaPrevista = FechaEntregaPrevista;
            DateTime? fechaRegistro = FechaRegistro;
            // Without the nested servicioTipo object the result has no service, even if
            // idServicioTipo was present in the JSON.
            TipoServicio servicio = TipoServicioJson?.ToObject();
            string ubicacion = Ubicacion;
            long? idEstado = IdEstado;
            string nombreEstado = NombreEstado;
            double? coordenadaX = CoordenadaX;
            double? coordenadaY = CoordenadaY;

            long? idEspacio = IdEspacio;
            string nombreEspacio = NombreEspacio;
            string nombreIdentificadorEspacio = NombreIdentificadorEspacio;
            string referenciaEspacio = ReferenciaEspacio;
            long? idZona = IdZona;
            string nombreZona = NombreZona;
            string referenciaZona = ReferenciaZona;
            long? idElemento = IdElemento;
            string nombreElemento = NombreElemento;
            string referenciaElemento = ReferenciaElemento;

            long? idPrioridad = IdPrioridad;
            string nombrePrioridad = NombrePrioridad;
            long? idTarea = IdTarea;

            // A null element inside a received array reaches the lambda and throws
            // NullReferenceException. Elements keep their JSON order.
            List<AtributoLibre> atributosLibres = AtributosLibresJson?.Select((atributosLibre) => atributosLibre.ToObject()).ToList();
            List<Documento> documentos = DocumentosJson?.Select(documento => documento.ToObject()).ToList();

            // Priority values are mapped one to one, in order, into core ValorEnumerado objects
            // through ValorEnumeradoJson.ToObject.
            List<ValorEnumerado> valoresPrioridad = ValoresPrioridad?.Select(v => v.ToObject()).ToList();

            return new Solicitud
            {
                Id = id,
                Asunto = asunto,
                Descripcion = descripcion,
                FechaEntregaPrevista = fechaEntregaPrevista,
                FechaRegistro = fechaRegistro,
                Servicio = servicio,
                Ubicacion = ubicacion,
                IdEspacio = idEspacio,
                NombreEspacio = nombreEspacio,
                NombreIdentificadorEspacio = nombreIdentificadorEspacio,
                ReferenciaEspacio = referenciaEspacio,
                IdZona = idZona,
                NombreZona = nombreZona,
                ReferenciaZona = referenciaZona,
                IdElemento = idElemento,
                NombreElemento = nombreElemento,
                ReferenciaElemento = referenciaElemento,
                IdEstado = idEstado,
                NombreEstado = nombreEstado,
                CoordenadaX = coordenadaX,
                CoordenadaY = coordenadaY,

                IdPrioridad = idPrioridad,
                NombrePrioridad = nombrePrioridad,
                IdTarea = idTarea,

                AtributosLibres = atributosLibres,
                Documentos = documentos,
                ValoresPrioridad = valoresPrioridad
            };
        }
    }
}
