/*
 * Maps a service request between the domain Solicitud and the JSON shape exchanged with the web
 * service, with Newtonsoft attributes fixing each wire key. Parse builds the outgoing form. It
 * copies identifiers, text, dates, coordinates, free attributes and only the documents that have
 * no Id yet, and leaves display names, state, registration date and nested service data null.
 * ToObject goes the other way for server responses and also copies names, state and priority
 * values. Because the two directions are not symmetric, a round trip through Parse and ToObject
 * loses the fields Parse leaves out.
 */
using RenleZa.Nucleo.Modelo;
using RenleZa.Nucleo.Modelo.Atributos.Enumerado;
using RenleZa.Nucleo.Modelo.AtributosLibres;
using RenleZa.ServicioWeb.Modelo.Atributos;
using RenleZa.ServicioWeb.ModeloJson;
using RenleZa.ServicioWeb.ModeloJson.AtributosLibres;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RenleZa.ServicioWeb.Modelo
{
	public class SolicitudJson
	{
		/// <summary>
		/// The request id travels under the key idSolicitud, not id, so changing PropertyName
		/// changes the wire format while renaming the field does not.
		/// </summary>
		[JsonProperty(PropertyName = "idSolicitud")]
		public long? Id;
		[JsonProperty(PropertyName = "asunto")]
		public string Asunto;
		[JsonProperty(PropertyName = "descripcion")]
		public string Descripcion;
		[JsonProperty(PropertyName = "fechaEntregaPrevista")]
		public DateTime? FechaEntregaPrevista;
		[JsonProperty(PropertyName = "fechaRegistro")]
		public DateTime? FechaRegistro;

		[JsonProperty(PropertyName = "idPrioridad")]
		public long? IdPrioridad;
		[JsonProperty(PropertyName = "nombrePrioridad")]
		public string NombrePrioridad;
		[JsonProperty(PropertyName = "idTarea")]
		public long? IdTarea;
		/// <summary>
		/// Enumerated priority values come only from server responses: Parse never sets this list,
		/// and ToObject maps each entry through its own ToObject.
		/// </summary>
		[JsonProperty(PropertyName = "valoresPrioridad")]
		public List<ValorEnumeradoJson> ValoresPrioridad;

		[JsonProperty(PropertyName = "idEstado")]
		public long? IdEstado;
		[JsonProperty(PropertyName = "nombreEstado")]
		public string NombreEstado;

		[JsonProperty(PropertyName = "ubicacion")]
		public string Ubicacion;

		[JsonProperty(PropertyName = "idEspacio")]
		public long? IdEspacio;
		[JsonProperty(PropertyName = "nombreEspacio")]
		public string NombreEspacio;
		[JsonProperty(PropertyName = "nombreIdentificadorEspacio")]
		public string NombreIdentificadorEspacio;
		[JsonProperty(PropertyName = "referenciaEspacio")]
		public string ReferenciaEspacio;

		[JsonProperty(PropertyName = "idZona")]
		public long? IdZona;
		[JsonProperty(PropertyName = "nombreZona")]
		public string NombreZona;
		[JsonProperty(PropertyName = "referenciaZona")]
		public string ReferenciaZona;

		[JsonProperty(PropertyName = "idElemento")]
		public long? IdElemento;
		[JsonProperty(PropertyName = "nombreElemento")]
		public string NombreElemento;
		[JsonProperty(PropertyName = "referenciaElemento")]
		public string ReferenciaElemento;

		[JsonProperty(PropertyName = "idServicioTipo")]
		public long? IdServicioTipo;
		[JsonProperty(PropertyName = "nombreServicioTipo")]
		public string NombreServicioTipo;
		/// <summary>
		/// ToObject reads this nested service-type object to build Solicitud.Servicio, while Parse
		/// sends only idServicioTipo and leaves this null.
		/// </summary>
		[JsonProperty(PropertyName = "servicioTipo")]
		public TipoServicioJson TipoServicioJson;

		[JsonProperty(PropertyName = "coordenadaX")]
		public double? CoordenadaX;
		[JsonProperty(PropertyName = "coordenadaY")]
		public double? CoordenadaY;

		/// <summary>
		/// Nullable on the wire, but ToObject turns an absent value into false.
		/// </summary>
		[JsonProperty(PropertyName = "requiereRecepcionar")]
		public bool? RequiereRecepcionar;

		[JsonProperty(PropertyName = "atributosLibres")]
		public List<AtributoLibreJson> AtributosLibresJson;

		[JsonProperty(PropertyName = "documentos")]
		public List<DocumentoJson> DocumentosJson;

		public SolicitudJson() { }

		/// <summary>
		/// Reads solicitud without a null check, so the argument must not be null; the service id
		/// comes through Servicio?.Id and is null when no service is set.
		/// </summary>
		public static SolicitudJson Parse(Solicitud solicitud)
		{
			long? id = solicitud.Id;
			string asunto = solicitud.Asunto;
			string descripcion = solicitud.Descripcion;
			DateTime? fechaEntregaPrevista = solicitud.FechaEntregaPrevista;
			long? idServicioTipo = solicitud.Servicio?.Id;
			string ubicacion = solicitud.Ubicacion;

			long? idEspacio = solicitud.IdEspacio;
			long? idZona = solicitud.IdZona;
			long? idElemento = solicitud.IdElemento;
			double? coordenadaX = solicitud.CoordenadaX;
			double? coordenadaY = solicitud.CoordenadaY;
			long? IdPrioridad = solicitud.IdPrioridad;
			long? IdTarea = solicitud.IdTarea;

			// Always yields a list: a null or empty source gives an empty list, otherwise each
			// free attribute is converted in order.
			List<AtributoLibreJson> atributosLibresJson = (solicitud.AtributosLibres == null || solicitud.AtributosLibres.Count <= 0)
				? new List<AtributoLibreJson>()
				: solicitud?.AtributosLibres?.Select(atributosLibre => AtributoLibreJson.Parse(atributosLibre)).ToList();

			// Only documents whose Id has no value are sent, so stored documents stay out of the
			// request; for example, three documents where one has Id 7 give two entries. A null or
			// empty source gives an empty list, never null.
			List<DocumentoJson> documentosJson = (solicitud.Documentos != null && solicitud.Documentos.Count > 0)
				? solicitud.Documentos.Where(documento => !documento.Id.HasValue).Select(documento => DocumentoJson.Parse(documento)).ToList()
				: new List<DocumentoJson>();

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
				IdPrioridad = IdPrioridad,
				IdTarea = IdTarea,

				AtributosLibresJson = atributosLibresJson,
				DocumentosJson = documentosJson,
			};
		}

		/// <summary>
		/// Builds the domain object from a deserialized response, including the names, state and
		/// registration date that Parse does not send. idServicioTipo and nombreServicioTipo are
		/// not read, so the service comes only from the nested servicioTipo object.
		/// </summary>
		public Solicitud ToObject()
		{
			long? id = Id;
			string asunto = Asunto;
			string descripcion = Descripcion;
			DateTime? fechaEntregaPrevista = FechaEntregaPrevista;
			DateTime? fechaRegistro = FechaRegistro;
			// Null when the response has no servicioTipo object, which leaves Solicitud.Servicio
			// null.
			TipoServicio tipoServicio = TipoServicioJson?.ToObject("");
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

			// A missing flag becomes false, so the result is never null despite the nullable type.
			bool? requiereRecepcionar = (RequiereRecepcionar != null) ? RequiereRecepcionar.Value : false;

			// Unlike in Parse, these lists stay null when the JSON omitted them, so callers must
			// handle null as well as empty.
			List<AtributoLibre> atributosLibres = AtributosLibresJson?.Select(atributosLibre => atributosLibre.ToObject()).ToList();
			List<Documento> documentos = DocumentosJson?.Select(documento => documento.ToObject()).ToList();
			
			List<ValorEnumerado> listaValoresPrioridad = ValoresPrioridad?.Select(v => v.ToObject()).ToList();

			return new Solicitud()
			{
				Id = id,
				Asunto = asunto,
				Descripcion = descripcion,
				FechaEntregaPrevista = fechaEntregaPrevista,
				FechaRegistro = fechaRegistro,
				Servicio = tipoServicio,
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

				RequiereRecepcionar = requiereRecepcionar,

				IdPrioridad = idPrioridad,
				NombrePrioridad = nombrePrioridad,
				IdTarea = IdTarea,
				
				AtributosLibres = atributosLibres,
				Documentos = documentos,
				ValoresPrioridad = listaValoresPrioridad
			};
		}
	}
}
