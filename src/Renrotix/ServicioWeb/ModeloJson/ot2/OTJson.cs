/*
 * Converts a work order between the domain OT and the JSON shape the web service exchanges, in
 * both directions. Parse reads an OT and fills identifiers, normalized dates, texts and child
 * lists, passing each child through its own Json type's Parse. ToObject goes the other way. It
 * copies every field and can replace request type, priority and substate with rows loaded through
 * the BaseDatos classes. It also derives display identifiers from the first object and the first
 * operation, and flags objects that failed validation. Every child list either method builds
 * becomes a new empty list when its source is null or empty.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using RenleZa.Nucleo.Modelo;
using RenleZa.Nucleo.Modelo.AtributosLibres;
using RenleZa.Nucleo.Modelo.ot2;
using RenleZa.Nucleo.Utilidades;
using RenleZa.Persistencia.BaseDatos.ot2;
using RenleZa.Recursos.Diccionario;
using RenleZa.ServicioWeb.ModeloJson.AtributosLibres;

namespace RenleZa.ServicioWeb.ModeloJson.ot2
{
    /// <summary>
    /// Data shape of one work order on the wire. The JSON key of each member comes from its
    /// JsonProperty PropertyName, not from the member name, so changing a PropertyName changes what
    /// clients must send and receive. Public fields carry the order data. The private flags further
    /// down are filled by deserialization and leave the class only through ToObject.
    /// </summary>
    public class OTJson
    {
        /// <summary>
        /// The JSON key is idOt while the member is Id. ToObject also uses this value to look up
        /// IdApp, so a null here gives the OT a null IdApp.
        /// </summary>
        [JsonProperty(PropertyName = "idOt")]
        public long? Id;

        [JsonProperty(PropertyName = "idAppSesionBloq")]
        public long? IdAppSesionBloq;

        [JsonProperty(PropertyName = "asunto")]
        public string Asunto;

        /// <summary>
        /// Read only by ToObject, which copies it to OT.TotalHoras; Parse leaves it null.
        /// </summary>
        [JsonProperty(PropertyName = "totalHoras")]
        public double? TotalHoras;

        /// <summary>
        /// ToObject replaces this value whenever operations are present, taking the identifier of
        /// the operation with the smallest IdObjeto. The value received in JSON survives only when
        /// there are no operations.
        /// </summary>
        [JsonProperty(PropertyName = "nombreIdentificadorObjetoAplicaA")]
        public string NombreIdentificadorObjetoAplicaA;

        /// <summary>
        /// ToObject replaces this value whenever objects are present, taking the identifier of the
        /// object with the smallest Id. The value received in JSON survives only when the object
        /// list is null or empty.
        /// </summary>
        [JsonProperty(PropertyName = "nombreIdentificadorObjetoOT")]
        public string NombreIdentificadorObjetoOT;

        /// <summary>
        /// When this id is set and the database lookup is enabled, ToObject takes the stored row
        /// and NombreSolicitudTipo is not used.
        /// </summary>
        [JsonProperty(PropertyName = "idSolicitudTipo")]
        public long? IdSolicitudTipo;

        [JsonProperty(PropertyName = "nombreSolicitudTipo")]
        public string NombreSolicitudTipo;

        [JsonProperty(PropertyName = "idPrioridad")]
        public long? IdPrioridad;

        [JsonProperty(PropertyName = "nombrePrioridad")]
        public string NombrePrioridad;

        /// <summary>
        /// Used only on ToObject's fallback path, where it is mapped through
        /// Prioridad.IconoPrioridadDeIconoRenrotix; a Prioridad loaded from the database keeps its
        /// own icon.
        /// </summary>
        [JsonProperty(PropertyName = "iconoPrioridad")]
        public string IconoPrioridad;

        /// <summary>
        /// The JSON key is idEstado, not idEstadoOT. Any value here makes ToObject load the state
        /// through BaseDatosEstadoOT.
        /// </summary>
        [JsonProperty(PropertyName = "idEstado")]
        public long? IdEstadoOT;

        [JsonProperty(PropertyName = "nombreEstado")]
        public string NombreEstadoOT;

        /// <summary>
        /// The JSON key is idSubestado, while the member and the OT side use the OTSubestado
        /// naming.
        /// </summary>
        [JsonProperty(PropertyName = "idSubestado")]
        public long? IdOTSubestado;

        [JsonProperty(PropertyName = "nombreSubestado")]
        public string NombreOTSubestado;

        [JsonProperty(PropertyName = "nombreProveedor")]
        public string NombreProveedor;

        [JsonProperty(PropertyName = "comentariosTecnico")]
        public string ComentariosTecnico;

        [JsonProperty(PropertyName = "observaciones")]
        public string Observaciones;

        /// <summary>
        /// Unlike most ids in this class, this one and IdUsuarioGestorResponsable are strings,
        /// copied through in both directions with no conversion.
        /// </summary>
        [JsonProperty(PropertyName = "idGrupoGestor")]
        public string IdGrupoGestor;

        [JsonProperty(PropertyName = "nombreGrupoGestor")]
        public string NombreGrupoGestor;

        [JsonProperty(PropertyName = "idUsuarioGestorResponsable")]
        public string IdUsuarioGestorResponsable;

        [JsonProperty(PropertyName = "nombreUsuarioGestorResponsable")]
        public string NombreUsuarioGestorResponsable;

        [JsonProperty(PropertyName = "idGrupoTecnicos")]
        public long? IdGrupoTecnicos;

        [JsonProperty(PropertyName = "nombreGrupoTecnicos")]
        public string NombreGrupoTecnicos;

        [JsonProperty(PropertyName = "idUsuarioResponsableGrupoTecnicos")]
        public long? IdUsuarioResponsableGrupoTecnicos;

        [JsonProperty(PropertyName = "nombreUsuarioResponsableGrupoTecnicos")]
        public string NombreUsuarioResponsableGrupoTecnicos;

        [JsonProperty(PropertyName = "idTecnicoResponsable")]
        public long? IdTecnicoResponsable;

        [JsonProperty(PropertyName = "nombreTecnicoResponsable")]
        public string NombreTecnicoResponsable;

        [JsonProperty(PropertyName = "idUsuarioTecnicoResponsable")]
        public long? IdUsuarioTecnicoResponsable;

        [JsonProperty(PropertyName = "nombreUsuarioTecnicoResponsable")]
        public string NombreUsuarioTecnicoResponsable;

        [JsonProperty(PropertyName = "siglasUsuarioTecnicoResponsable")]
        public string SiglasUsuarioTecnicoResponsable;

        [JsonProperty(PropertyName = "idEspacio")]
        public long? IdEspacio;

        [JsonProperty(PropertyName = "nombreEspacio")]
        public string NombreEspacio;

        [JsonProperty(PropertyName = "nombreRecursivoEspacio")]
        public string NombreRecursivoEspacio;

        [JsonProperty(PropertyName = "referenciaEspacio")]
        public string ReferenciaEspacio;
        
        /// <summary>
        /// ToObject still copies this value into OT.ReferenciaRecursivaEspacio; Parse does not fill
        /// it.
        /// </summary>
        [JsonProperty(PropertyName = "referenciaRecursivaEspacio")]
        [Obsolete("Se ha decidido usar para el filtro de la lista de OTs el nombreIdentificadorEspacio en lugar de referenciaRecursiva y nombreRecursivo (Criterio a seguir: solo filtramos por datos que se muestren por pantalla)")]
        public string ReferenciaRecursivaEspacio;

        [JsonProperty(PropertyName = "nombreIdentificadorEspacio")]
        public string NombreIdentificadorEspacio;

        [JsonProperty(PropertyName = "nombreContacto")]
        public string NombreContacto;

        [JsonProperty(PropertyName = "telefonoContacto")]
        public string TelefonoContacto;

        [JsonProperty(PropertyName = "emailContacto")]
        public string EmailContacto;

        [JsonProperty(PropertyName = "idFamilia")]
        public long? IdFamilia;

        [JsonProperty(PropertyName = "nombreFamilia")]
        public string NombreFamilia;

        [JsonProperty(PropertyName = "nombreRecursivoFamilia")]
        public string NombreRecursivoFamilia;

        /// <summary>
        /// Parse fills the dates through UtilidadesPersistencia.NormalizarFecha, and ToObject reads
        /// them back through UtilidadesPersistencia.ObtenerFechaLocal.
        /// </summary>
        [JsonProperty(PropertyName = "fechaCreacion")]
        public DateTime? FechaCreacion;

        [JsonProperty(PropertyName = "fechaInicioPrevista")]
        public DateTime? FechaInicioPrevista;

        [JsonProperty(PropertyName = "fechaFinPrevista")]
        public DateTime? FechaFinPrevista;

        [JsonProperty(PropertyName = "fechaInicioReal")]
        public DateTime? FechaInicioReal;

        [JsonProperty(PropertyName = "fechaFinReal")]
        public DateTime? FechaFinReal;

        [JsonProperty(PropertyName = "ansFechaFin")]
        public DateTime? AnsFechaFin;

        [JsonProperty(PropertyName = "idGama")]
        public long? IdGama;

        [JsonProperty(PropertyName = "nombreGama")]
        public string NombreGama;

        [JsonProperty(PropertyName = "ejeOtAntesFechaIni")]
        public bool? EjeOtAntesFechaIni;

        [JsonProperty(PropertyName = "periodicidad")]
        public string Periodicidad;

        [JsonProperty(PropertyName = "horasPeriodicidad")]
        public long? HorasPeriodicidad;

        [JsonProperty(PropertyName = "idPeriodo")]
        public long? IdPeriodo;

        [JsonProperty(PropertyName = "nombreTipoGama")]
        public string NombreTipoGama;

        [JsonProperty(PropertyName = "coordenadaXFinalizacion")]
        public double? CoordenadaXFinalizacion;

        [JsonProperty(PropertyName = "coordenadaYFinalizacion")]
        public double? CoordenadaYFinalizacion;

        [JsonProperty(PropertyName = "comentariosResponsable")]
        public string ComentariosResponsable;

        [JsonProperty(PropertyName = "idServicioTipo")]
        public long? IdServicioTipo;

        [JsonProperty(PropertyName = "nombreServicioTipo")]
        public string NombreServicioTipo;

        [JsonProperty(PropertyName = "comentariosGestor")]
        public string ComentariosGestor;

        [JsonProperty(PropertyName = "idZona")]
        public long? IdZona;

        [JsonProperty(PropertyName = "nombreZona")]
        public string NombreZona;

        [JsonProperty(PropertyName = "nombreIdentificadorZona")]
        public string NombreIdentificadorZona;

        /// <summary>
        /// ToObject turns a null here into false through GetValueOrDefault before assigning
        /// OT.Rutinaria.
        /// </summary>
        [JsonProperty(PropertyName = "rutinaria")]
        public bool? Rutinaria;

        [JsonProperty(PropertyName = "diasToleranciaPeriodo")]
        public long? DiasToleranciaPeriodo;

        /// <summary>
        /// Parse sends only this id; the matching name travels only from JSON into the OT.
        /// </summary>
        [JsonProperty(PropertyName = "idEstadoFinalizacionOt")]
        public long? IdEstadoFinalizacionOT;
		
		[JsonProperty(PropertyName = "nombreEstadoFinalizacionOt")]
        public string NombreEstadoFinalizacionOT;

        [JsonProperty(PropertyName = "idTipoMovimiento")]
        public long? IdTipoMovimiento;

        [JsonProperty(PropertyName = "nombreTipoMovimiento")]
        public string NombreTipoMovimiento;

        [JsonProperty(PropertyName = "idSubtipoMovimiento")]
        public long? IdSubtipoMovimiento;

        [JsonProperty(PropertyName = "nombreSubtipoMovimiento")]
        public string NombreSubtipoMovimiento;

        /// <summary>
        /// Read only by ToObject, which converts it with ObtenerFechaLocal like the other dates;
        /// Parse never sets it.
        /// </summary>
        [JsonProperty(PropertyName = "fechaBajaTecnicoResponsable")]
        public DateTime? FechaBajaTecnicoResponsable;

        [JsonProperty(PropertyName = "codigoDivisa")]
        public string CodigoDivisa;
        
        // Importante mantener el private y el nombre del campo Ya que de esta forma se deserializa en la finalización
        // Restriciones OT
        [JsonProperty(PropertyName = "motivoParadaObligatorio")]
        private bool? MotivoParadaObligatorio;
        
        // Restriciones por documentos
        [JsonProperty(PropertyName = "obligadoAdjuntarDocumentoFinalizar")]
        private bool? ObligadoAdjuntarDocumentoFinalizar;
        
        /// <summary>
        /// Like every private flag here, Newtonsoft.Json fills this from the JSON because of its
        /// JsonProperty attribute, even though no code outside the class can assign it. ToObject is
        /// the only path by which its value reaches an OT, and Parse never assigns it.
        /// </summary>
        [JsonProperty(PropertyName = "obligadoAdjuntarDocumentoCerrarCumplimentar")]
        private bool? ObligadoAdjuntarDocumentoCerrarCumplimentar;
        
        [JsonProperty(PropertyName = "descripcionObligatoria")]
        private bool? DescripcionObligatoria; 
        
        /// <summary>
        /// A nullable id rather than a flag, copied to OT.IdTipoDocumentoDefecto with no lookup.
        /// </summary>
        [JsonProperty(PropertyName = "idTipoDocumentoDefecto")]
        private long? IdTipoDocumentoDefecto;
        
        //Restrincion tareas por reset de las operaciones
        [JsonProperty(PropertyName = "estadoRealizacionObligatorio")]
        private bool? EstadoRealizacionObligatorio;
        
        //Restricion por operaciones de contador
        [JsonProperty(PropertyName = "valorLecturaObligatorio")]
        private bool? ValorLecturaObligatorio;
        
       //Restriciones por operación
        [JsonProperty(PropertyName = "observacionesObligatorias")]
        private bool? ObservacionesObligatorias;
        
        /// <summary>
        /// Each finalization flag from here on is passed to the OT property of the same name, one
        /// to one. No method in this class checks these flags against each other.
        /// </summary>
        [JsonProperty(PropertyName = "finalizarOtToleranciaAns")]
        private bool? FinalizarOtToleranciaAns;
        
        [JsonProperty(PropertyName = "finalizarOtEstadoFinalizacionObligatorio")]
        private bool? FinalizarOtEstadoFinalizacionObligatorio;
        
        [JsonProperty(PropertyName = "finalizarOtMotivoCambioEstadoObligatorio")]
        private bool? FinalizarOtMotivoCambioEstadoObligatorio;
        
        /// <summary>
        /// The three FinalizarOtTareasNRI flags and the three CerrarOtTareasNRI flags below form
        /// two parallel groups and are copied independently.
        /// </summary>
        [JsonProperty(PropertyName = "finalizarOtTareasNRI")]
        private bool? FinalizarOtTareasNRI;
        
        [JsonProperty(PropertyName = "noPermitirFinalizarOt")]
        private bool? NoPermitirFinalizarOt;
        
        [JsonProperty(PropertyName = "finalizarOtTareasNRIEstFinalizacionObligatorio")]
        private bool? FinalizarOtTareasNRIEstFinalizacionObligatorio;
        
        [JsonProperty(PropertyName = "finalizarOtTareasNRIMotivoCambioEstadoObligatorio")]
        private bool? FinalizarOtTareasNRIMotivoCambioEstadoObligatorio;
        
        [JsonProperty(PropertyName = "cerrarOtTareasNRI")]
        private bool? CerrarOtTareasNRI;
        
        [JsonProperty(PropertyName = "cerrarOtTareasNRIEstFinalizacionObligatorio")]
        private bool? CerrarOtTareasNRIEstFinalizacionObligatorio;
        
        [JsonProperty(PropertyName = "cerrarOtTareasNRIMotivoCambioEstadoObligatorio")]
        private bool? CerrarOtTareasNRIMotivoCambioEstadoObligatorio;
        
        [JsonProperty(PropertyName = "observacionesTareaObligatorias")]
        private bool? ObservacionesTareaObligatorias;

        [JsonProperty(PropertyName = "observacionesObligatoriasEstadoRealizacionIncorrecto")]
        private bool? ObservacionesObligatoriasEstadoRealizacionIncorrecto;

        [JsonProperty(PropertyName = "tipoServicioObligatorio")]
        private bool? TipoServicioObligatorio;

        /// <summary>
        /// A long id, not a flag, copied unchanged to OT.IdOtTareaRealizacion.
        /// </summary>
        [JsonProperty(PropertyName = "idOtTareaRealizacion")]
        private long? IdOtTareaRealizacion;

        [JsonProperty(PropertyName = "zonaObligatoria")]
        private bool? ZonaObligatoria;

        [JsonProperty(PropertyName = "zonaObligatoriaCerFinCum")]
        private bool? ZonaObligatoriaCerFinCum;

        /// <summary>
        /// The JSON key is comentariosTecnicoObligados, while the field and the OT property are
        /// named ComentarioTecnicosObligatorio. Clients must use the key.
        /// </summary>
        [JsonProperty(PropertyName = "comentariosTecnicoObligados")]
        private bool? ComentarioTecnicosObligatorio; 
        
        [JsonProperty(PropertyName = "estadoFinalizacionObligatorioGenerico")]
        private bool? EstadoFinalizacionObligatorioGenerico; //Para informar ambas restricciones de estado, gama y estado finalización
        
        [JsonProperty(PropertyName = "motivoFinalizacionObligatorioGenerico")]
        private bool? MotivoFinalizacionObligatorioGenerico; //Para informar ambas restricciones de motivo, gama y motivo finalización

        /// <summary>
        /// Public, unlike the neighbouring restriction flags, and copied to the OT as a nullable
        /// value.
        /// </summary>
        [JsonProperty(PropertyName = "asociarObjetoObligatorio")]
        public bool? AsociarObjetoObligatorio;

        /// <summary>
        /// Not nullable, so JSON without this key deserializes as false, and ToObject passes that
        /// false on.
        /// </summary>
        [JsonProperty(PropertyName = "permiteCrearTareas")]
        public bool PermiteCrearTareas;
        
        /// <summary>
        /// Copied without any date conversion in both directions, unlike the date fields above.
        /// </summary>
        [JsonProperty(PropertyName = "timestamp")]
        public DateTime? Timestamp;

        /// <summary>
        /// ToObject turns a null here into false through GetValueOrDefault when it assigns
        /// OT.Asignable.
        /// </summary>
        [JsonProperty(PropertyName = "asignable")]
        public bool? Asignable;

        // Relaciones

        [JsonProperty(PropertyName = "documentos")]
        public List<DocumentoJson> DocumentosJson;

        /// <summary>
        /// Read by ToObject into OT.DocumentosGama; Parse does not fill it.
        /// </summary>
        [JsonProperty(PropertyName = "documentosGama")]
        public List<DocumentoJson> DocumentosGamaJson;

        /// <summary>
        /// Parse builds this list from ot.OTTareas. ToObject converts it back, passing its
        /// informarAtributosDeBBDD flag to each task.
        /// </summary>
        [JsonProperty(PropertyName = "tareas")]
        public List<OTTareaJson> TareasJson;

        [JsonProperty(PropertyName = "objetos")]
        public List<ObjetoJson> ObjetosJson;

        [JsonProperty(PropertyName = "trazas")]
        public List<OTTrazaJson> TrazasJson;

        /// <summary>
        /// Read only by ToObject. The first operation by IdObjeto also supplies
        /// NombreIdentificadorObjetoAplicaA.
        /// </summary>
        [JsonProperty(PropertyName = "operaciones")]
        public List<OTOperacionJson> OperacionesJson;

        // Registros de horas de otro operario
        [JsonProperty(PropertyName = "registrosHorasTecnicos")]
        public List<OTRegistrosHorasTecnicosJson> RegistrosHorasTecnicosJson;

        [JsonProperty(PropertyName = "materiales")]
        public List<OTMaterialJson> MaterialesJson;

        /// <summary>
        /// A property rather than a field; Newtonsoft.Json maps it to the atributosLibres key in
        /// the same way as the fields.
        /// </summary>
        [JsonProperty(PropertyName = "atributosLibres")]
        public List<AtributoLibreJson> AtributosLibres { get; set; }

        /// <summary>
        /// Parameterless constructor used by the deserializer and by the object initializer at the
        /// end of Parse.
        /// </summary>
        public OTJson()
        {
        }

        /// <summary>
        /// Builds the outgoing JSON from an OT. Related entities are reduced to their ids, dates
        /// are normalized, and each child collection is converted element by element. Name and
        /// label fields are not filled here. A null ot throws, because the first step dereferences
        /// it.
        /// </summary>
        public static OTJson Parse(OT ot)
        {
            // Each local reads one OT member, and the object initializer at the end assigns them
            // in one step.
            var id = ot.Id;
            var idAppSesionBloq = ot.IdAppSesionBloq;
            var appSesionBloq = ot.AppSesionBloq;
            var asunto = ot.Asunto;
            // SolicitudTipo, Prioridad, EstadoOT and OTSubestado can each be null on the OT; each
            // null maps to a null id instead of throwing. Their Id is already nullable, so the
            // conditional needs no cast.
            var idSolicitudTipo = ot.SolicitudTipo != null ? ot.SolicitudTipo.Id : null;
            var idPrioridad = ot.Prioridad != null ? ot.Prioridad.Id : null;
            var idEstadoOT = ot.EstadoOT != null ? ot.EstadoOT.Id : null;
            var idOTSubestado = ot.OTSubestado != null ? ot.OTSubestado.Id : null;
            var nombreProveedor = ot.NombreProveedor;
            var comentariosTecnico = ot.ComentariosTecnico;
            var observaciones = ot.Observaciones;
            var idGrupoGestor = ot.IdGrupoGestor;
            var idUsuarioGestorResponsable = ot.IdUsuarioGestorResponsable;
            var idGrupoTecnicos = ot.IdGrupoTecnicos;
            var idUsuarioResponsableGrupoTecnicos = ot.IdUsuarioResponsableGrupoTecnicos;
            var idTecnicoResponsable = ot.IdTecnicoResponsable;
            var idUsuarioTecnicoResponsable = ot.IdUsuarioTecnicoResponsable;
            var idEspacio = ot.IdEspacio;
            var idFamilia = ot.IdFamilia;
            // Each date goes through NormalizarFecha before it is serialized; ToObject applies
            // ObtenerFechaLocal on the way back in.
            var fechaCreacion = UtilidadesPersistencia.NormalizarFecha(ot.FechaCreacion);
            var fechaInicioPrevista = UtilidadesPersistencia.NormalizarFecha(ot.FechaInicioPrevista);
            var fechaFinPrevista = UtilidadesPersistencia.NormalizarFecha(ot.FechaFinPrevista);
            var fechaInicioReal = UtilidadesPersistencia.NormalizarFecha(ot.FechaInicioReal);
            var fechaFinReal = UtilidadesPersistencia.NormalizarFecha(ot.FechaFinReal);
            var ansFechaFin = UtilidadesPersistencia.NormalizarFecha(ot.AnsFechaFin);
            var idGama = ot.IdGama;
            var coordenadaXFinalizacion = ot.CoordenadaXFinalizacion;
            var coordenadaYFinalizacion = ot.CoordenadaYFinalizacion;
            var comentariosResponsable = ot.ComentariosResponsable;
            var idServicioTipo = ot.IdServicioTipo;
            var comentariosGestor = ot.ComentariosGestor;
            var idZona = ot.IdZona;
            var timestamp = ot.Timestamp;
            var idEstadoFinalizacion = ot.IdEstadoFinalizacionOT;
            var idTipoMovimiento = ot.IdTipoMovimiento;
            var idSubtipoMovimiento = ot.IdSubtipoMovimiento;
            var codigoDivisa = ot.CodigoDivisa;

            // Only documents whose Id has no value are sent. For documents with ids 4, null and 9,
            // the list holds one entry. A null or empty Documentos yields an empty list.
            List<DocumentoJson> documentos = ot.Documentos != null && ot.Documentos.Count > 0
                ? ot.Documentos.Where(documento => !documento.Id.HasValue).Select(DocumentoJson.Parse).ToList()
                : new List<DocumentoJson>();

            // Tasks are converted by OTTareaJson.Parse in the order of ot.OTTareas. The other
            // child lists below follow the same null-or-empty rule.
            List<OTTareaJson> tareas = ot.OTTareas != null && ot.OTTareas.Count > 0 ? ot.OTTareas.Select(OTTareaJson.Parse).ToList() : new List<OTTareaJson>();

            List<ObjetoJson> objetos = ot.OTObjetos != null && ot.OTObjetos.Count > 0 ? ot.OTObjetos.Select(ObjetoJson.Parse).ToList() : new List<ObjetoJson>();

            List<OTTrazaJson> trazas = ot.OTTrazas != null && ot.OTTrazas.Count > 0 ? ot.OTTrazas.Select(OTTrazaJson.Parse).ToList() : new List<OTTrazaJson>();

            // Unlike ToObject, Parse does not filter these records by IdOperario; every record is
            // converted.
            List<OTRegistrosHorasTecnicosJson> registrosHorasTecnicos = ot.OTRegistrosHorasTecnicos != null && ot.OTRegistrosHorasTecnicos.Count > 0
                ? ot.OTRegistrosHorasTecnicos.Select(OTRegistrosHorasTecnicosJson.Parse).ToList()
                : new List<OTRegistrosHorasTecnicosJson>();

            List<OTMaterialJson> materiales = ot.OTMateriales != null && ot.OTMateriales.Count > 0 ? ot.OTMateriales.Select(OTMaterialJson.Parse).ToList() : new List<OTMaterialJson>();
            
            // The free attributes follow the same rule: a null or empty source gives a new empty
            // list.
            List<AtributoLibreJson> atributosLibres = ot.AtributosLibres != null && ot.AtributosLibres.Count > 0 ? ot.AtributosLibres?.Select(AtributoLibreJson.Parse).ToList() : new List<AtributoLibreJson>();

            // Members not assigned here keep their defaults in the returned object. These include
            // the names, TotalHoras, DocumentosGamaJson, OperacionesJson and the private
            // restriction flags.
            return new OTJson() { Id = id, IdAppSesionBloq = idAppSesionBloq, Asunto = asunto, IdSolicitudTipo = idSolicitudTipo, IdPrioridad = idPrioridad, IdEstadoOT = idEstadoOT, IdOTSubestado=idOTSubestado, NombreProveedor = nombreProveedor, 
                ComentariosTecnico = comentariosTecnico, Observaciones = observaciones, IdGrupoGestor = idGrupoGestor, IdUsuarioGestorResponsable = idUsuarioGestorResponsable, IdGrupoTecnicos = idGrupoTecnicos, IdUsuarioResponsableGrupoTecnicos = idUsuarioResponsableGrupoTecnicos, 
                IdTecnicoResponsable = idTecnicoResponsable, IdUsuarioTecnicoResponsable = idUsuarioTecnicoResponsable, IdEspacio = idEspacio, IdFamilia = idFamilia, FechaCreacion = fechaCreacion, FechaInicioPrevista = fechaInicioPrevista, 
                FechaFinPrevista = fechaFinPrevista, FechaInicioReal = fechaInicioReal, FechaFinReal = fechaFinReal, AnsFechaFin = ansFechaFin, IdGama = idGama, CoordenadaXFinalizacion = coordenadaXFinalizacion, CoordenadaYFinalizacion = coordenadaYFinalizacion, 
                ComentariosResponsable = comentariosResponsable, IdServicioTipo = idServicioTipo, ComentariosGestor = comentariosGestor, IdZona = idZona, IdEstadoFinalizacionOT = idEstadoFinalizacion, IdTipoMovimiento = idTipoMovimiento, IdSubtipoMovimiento = idSubtipoMovimiento,
                 CodigoDivisa = codigoDivisa, Timestamp = timestamp, DocumentosJson = documentos, TareasJson = tareas, ObjetosJson = objetos, 
                TrazasJson = trazas, RegistrosHorasTecnicosJson = registrosHorasTecnicos, MaterialesJson = materiales, AtributosLibres = atributosLibres};
        }

        /// <summary>
        /// Builds an OT from received JSON. When informarAtributosDeBBDD is true, a request type,
        /// priority or substate that has an id is replaced by the row the BaseDatos classes return.
        /// When it is false, each is rebuilt from the JSON id and name. Tasks and traces receive
        /// the same flag. The result has PendienteSinc set to false and ErrorSinc set when any
        /// object failed validation.
        /// </summary>
        public OT ToObject(bool informarAtributosDeBBDD = true)
        {
            // These helpers serve the IdApp lookup and the Obtener lookups below; each is created
            // for this call only.
            var baseDatosOt = new BaseDatosOT();
            var baseDatosSolicitudTipo = new BaseDatosSolicitudTipo();
            var baseDatosEstadoOT = new BaseDatosEstadoOT();
            var baseDatosPrioridad = new BaseDatosPrioridad();
            var baseDatosOTSubestado = new BaseDatosOtSubestado();
            
            // IdApp is looked up from the stored order only when an Id came in. An order without
            // an id gets a null IdApp and no query runs.
            var idApp = !Id.HasValue ? (long?)null : baseDatosOt.ObtenerIdApp(this.Id);
            var id = Id;
            var idAppSesionBloq = IdAppSesionBloq;
            var asunto = Asunto;
            var totalHoras = TotalHoras;
            var nombreIdentificadorObjetoAplicaA = NombreIdentificadorObjetoAplicaA;
            var nombreIdentificadorObjetoOT = NombreIdentificadorObjetoOT;
            // The result is never null. With the flag off or no id, a SolicitudTipo is built from
            // the JSON, even when both id and name are null. For example, IdSolicitudTipo 3 with
            // the flag on takes the stored row and drops NombreSolicitudTipo.
            var solicitudTipo = informarAtributosDeBBDD && IdSolicitudTipo.HasValue
                ? baseDatosSolicitudTipo.Obtener(IdSolicitudTipo.Value)
                : new SolicitudTipo { Id = IdSolicitudTipo, Nombre = NombreSolicitudTipo };
            // The state is rebuilt from JSON only when IdEstadoOT is null. Any id, for example 2,
            // is loaded through BaseDatosEstadoOT.
            var estadoOT = IdEstadoOT.HasValue == false
                ? new EstadoOT { Id = IdEstadoOT, Nombre = NombreEstadoOT }
                : baseDatosEstadoOT.Obtener(IdEstadoOT.Value);
            // The fallback Prioridad keeps the id and name from the JSON and the icon mapped
            // from IconoPrioridad.
            var prioridad = informarAtributosDeBBDD && IdPrioridad.HasValue
                ? baseDatosPrioridad.Obtener(IdPrioridad)
                : new Prioridad { Id = IdPrioridad, Nombre = NombrePrioridad, Icono = Prioridad.IconoPrioridadDeIconoRenrotix(IconoPrioridad) };
            
            // Same choice as the request type: stored row when the flag is on and an id exists,
            // otherwise an OTSubestado built from the JSON id and name.
            var ortSubestado = informarAtributosDeBBDD && IdOTSubestado.HasValue
                ? baseDatosOTSubestado.Obtener(IdOTSubestado.Value) 
                : new OTSubestado { Id = IdOTSubestado, Nombre = NombreOTSubestado };
            // From here the fields are copied unchanged, except the dates and the two flags given
            // defaults, which are converted on their own lines.
            var nombreProveedor = NombreProveedor;
            var comentariosTecnico = ComentariosTecnico;
            var observaciones = Observaciones;
            var idGrupoGestor = IdGrupoGestor;
            var nombreGrupoGestor = NombreGrupoGestor;
            var idUsuarioGestorResponsable = IdUsuarioGestorResponsable;
            var nombreUsuarioGestorResponsable = NombreUsuarioGestorResponsable;
            var idGrupoTecnicos = IdGrupoTecnicos;
            var nombreGrupoTecnicos = NombreGrupoTecnicos;
            var idUsuarioResponsableGrupoTecnicos = IdUsuarioResponsableGrupoTecnicos;
            var nombreUsuarioResponsableGrupoTecnicos = NombreUsuarioResponsableGrupoTecnicos;
            var idTecnicoResponsable = IdTecnicoResponsable;
            var nombreTecnicoResponsable = NombreTecnicoResponsable;
            var idUsuarioTecnicoResponsable = IdUsuarioTecnicoResponsable;
            var nombreUsuarioTecnicoResponsable = NombreUsuarioTecnicoResponsable;
            var siglasUsuarioTecnicoResponsable = SiglasUsuarioTecnicoResponsable;
            var idEspacio = IdEspacio;
            var nombreEspacio = NombreEspacio;
            var nombreRecursivoEspacio = NombreRecursivoEspacio;
            var referenciaEspacio = ReferenciaEspacio;
            var referenciaRecursivaEspacio = ReferenciaRecursivaEspacio;
            var nombreIdentificadorEspacio = NombreIdentificadorEspacio;
            var nombreContacto = NombreContacto;
            var telefonoContacto = TelefonoContacto;
            var emailContacto = EmailContacto;
            var idFamilia = IdFamilia;
            var nombreFamilia = NombreFamilia;
            var nombreRecursivoFamilia = NombreRecursivoFamilia;
            // Each nullable date goes through ObtenerFechaLocal, the counterpart of the
            // NormalizarFecha used by Parse.
            var fechaCreacion = UtilidadesPersistencia.ObtenerFechaLocal(FechaCreacion);
            var fechaInicioPrevista = UtilidadesPersistencia.ObtenerFechaLocal(FechaInicioPrevista);
            var fechaFinPrevista = UtilidadesPersistencia.ObtenerFechaLocal(FechaFinPrevista);
            var fechaInicioReal = UtilidadesPersistencia.ObtenerFechaLocal(FechaInicioReal);
            var fechaFinReal = UtilidadesPersistencia.ObtenerFechaLocal(FechaFinReal);
            var fechaBajaTecnicoResponsable = UtilidadesPersistencia.ObtenerFechaLocal(FechaBajaTecnicoResponsable);
            var ansFechaFin = UtilidadesPersistencia.ObtenerFechaLocal(AnsFechaFin);
            var idGama = IdGama;
            var nombreGama = NombreGama;
            var ejeOtAntesFechaIni = EjeOtAntesFechaIni;
            var periodicidad = Periodicidad;
            var horasPeriodicidad = HorasPeriodicidad;
            var idPeriodo = IdPeriodo;
            var nombreTipoGama = NombreTipoGama;
            var coordenadaXFinalizacion = CoordenadaXFinalizacion;
            var coordenadaYFinalizacion = CoordenadaYFinalizacion;
            var comentariosResponsable = ComentariosResponsable;
            var idServicioTipo = IdServicioTipo;
            var nombreServicioTipo = NombreServicioTipo;
            var comentariosGestor = ComentariosGestor;
            var idZona = IdZona;
            var nombreZona = NombreZona;
            var nombreIdentificadorZona = NombreIdentificadorZona;
            // A missing Rutinaria becomes false.
            var rutinaria = Rutinaria.GetValueOrDefault();
            var asociarObjetoObligatorio = AsociarObjetoObligatorio;
            // Already a plain bool, so a JSON without the key arrives here as false.
            bool permiteCrearTareas = PermiteCrearTareas;
            var asignable = Asignable;
            var timestamp = Timestamp;
            var diasToleranciaPeriodo = DiasToleranciaPeriodo;
            var idEstadoFinalizacionOT = IdEstadoFinalizacionOT;
            var nombreEstadoFinalizacionOT = NombreEstadoFinalizacionOT;
            var idTipoMovimiento = IdTipoMovimiento;
            var nombreTipoMovimiento = NombreTipoMovimiento;
            var idSubtipoMovimiento = IdSubtipoMovimiento;
            var nombreSubtipoMovimiento = NombreSubtipoMovimiento;
            var codigoDivisa = CodigoDivisa;
            // The local has a different name but feeds OT.MotivoParadaObligatorio.
            var motivoParadaAñadir = MotivoParadaObligatorio;
            var obligadoAdjuntarDocumentoFinalizar = ObligadoAdjuntarDocumentoFinalizar;
            var obligadoAdjuntarDocumentoCerrarCumplimentar = ObligadoAdjuntarDocumentoCerrarCumplimentar;
            var descripcionObligatoria = DescripcionObligatoria;
            var idTipoDocumentoDefecto = IdTipoDocumentoDefecto;
            
            // The remaining restriction flags are copied as nullable values; a flag absent from
            // the JSON stays null on the OT rather than false.
            var estadoRealizacionObligatorio = EstadoRealizacionObligatorio;
            var valorLecturaObligatorio = ValorLecturaObligatorio;
            var observacionesObligatorias = ObservacionesObligatorias;
            var finalizarOtToleranciaAns = FinalizarOtToleranciaAns;
            var finalizarOtEstadoFinalizacionObligatorio = FinalizarOtEstadoFinalizacionObligatorio;
            var finalizarOtMotivoCambioEstadoObligatorio = FinalizarOtMotivoCambioEstadoObligatorio;
            var finalizarOtTareasNRI = FinalizarOtTareasNRI;
            var noPermitirFinalizarOt = NoPermitirFinalizarOt;
            var finalizarOtTareasNRIEstFinalizacionObligatorio = FinalizarOtTareasNRIEstFinalizacionObligatorio;
            var finalizarOtTareasNRIMotivoCambioEstadoObligatorio = FinalizarOtTareasNRIMotivoCambioEstadoObligatorio;
            var cerrarOtTareasNRI = CerrarOtTareasNRI;
            var cerrarOtTareasNRIEstFinalizacionObligatorio = CerrarOtTareasNRIEstFinalizacionObligatorio;
            var cerrarOtTareasNRIMotivoCambioEstadoObligatorio = CerrarOtTareasNRIMotivoCambioEstadoObligatorio;
            var observacionesObligatoriasEstadoRealizacionIncorrecto = ObservacionesObligatoriasEstadoRealizacionIncorrecto;
            var estadoFinalizacionObligatorioGenerico = EstadoFinalizacionObligatorioGenerico;
            var motivoFinalizacionObligatorioGenerico = MotivoFinalizacionObligatorioGenerico;
            var observacionesTareaObligatorias = ObservacionesTareaObligatorias;
            var idOtTareaRealizacion = IdOtTareaRealizacion;
            var zonaObligatoria = ZonaObligatoria;
            var zonaObligatoriaCerFinCum = ZonaObligatoriaCerFinCum;
            var tipoServicioObligatorio = TipoServicioObligatorio;
            var comentariosTecnicoObligados = ComentarioTecnicosObligatorio;
            
            // Each Json child is turned into its model object. Null or empty input lists give new
            // empty lists, so every child collection this method assigns to the OT is non-null.
            var documentos = DocumentosJson != null && DocumentosJson.Count > 0 ? DocumentosJson.Select(json => json.ToObject()).ToList() : new List<Documento>();
            var documentosGama = DocumentosGamaJson != null && DocumentosGamaJson.Count > 0 ? DocumentosGamaJson.Select(json => json.ToObject()).ToList() : new List<Documento>();
            // Tasks receive informarAtributosDeBBDD, so their own lookups follow the same
            // database-or-JSON choice.
            var tareas = TareasJson != null && TareasJson.Count > 0 ? TareasJson.Select(json => json.ToObject(informarAtributosDeBBDD)).ToList() : new List<OTTarea>();
            var objetos = ObjetosJson != null && ObjetosJson.Count > 0 ? ObjetosJson.Select(json => json.ToObject()).ToList() : new List<Objeto>();

            // When at least one object exists, the identifier shown for the order comes from the
            // object with the smallest Id and replaces the JSON value. For example, objects with
            // ids 12 and 5 give the identifier of the object with 5. OrderBy places a null Id
            // before any number.
            if (objetos != null && objetos.Count > 0)
            {
                var primerobjeto = objetos.OrderBy(objeto => objeto.Id).First();

                nombreIdentificadorObjetoOT = primerobjeto.NombreIdentificador;
            }

            // Traces also receive informarAtributosDeBBDD.
            var trazas = TrazasJson != null && TrazasJson.Count > 0 ? TrazasJson.Select(json => json.ToObject(informarAtributosDeBBDD)).ToList() : new List<OTTraza>();
            var operaciones = OperacionesJson != null && OperacionesJson.Count > 0 ? OperacionesJson.Select(json => json.ToObject()).ToList() : new List<OTOperacion>();

            // When at least one operation exists, the operation with the smallest IdObjeto
            // supplies NombreIdentificadorObjetoAplicaA. For example, IdObjeto values 8 and 3 pick
            // the operation with 3. Ties keep list order because OrderBy is stable.
            if (operaciones != null && operaciones.Count > 0)
            {
                var primeraOperacion = operaciones.OrderBy(objeto => objeto.IdObjeto).First();

                nombreIdentificadorObjetoAplicaA = primeraOperacion.NombreIdentificadorObjeto;
            }

            // Entries without an IdOperario are dropped before conversion. Of three entries where
            // one has a null IdOperario, two reach the OT.
            var registrosHorasTecnicos = RegistrosHorasTecnicosJson != null && RegistrosHorasTecnicosJson.Count > 0
                ? RegistrosHorasTecnicosJson.Where(json => json.IdOperario != null).Select(json => json.ToObject()).ToList()
                : new List<OTRegistroHorasTecnico>();

            // Materials and free attributes below follow the same null-or-empty rule as the other
            // children.
            var materiales = MaterialesJson != null && MaterialesJson.Count > 0 ? MaterialesJson.Select(json => json.ToObject()).ToList() : new List<OTMaterial>();
            
            var atributosLibres = AtributosLibres != null && AtributosLibres.Count > 0 ? AtributosLibres.Select(atributosLibre => atributosLibre.ToObject()).ToList() : new List<AtributoLibre>();

            // Only an explicit Validado of false counts. Objects whose Validado is null or true
            // leave errorSinc false, and one false among many sets it true.
            var errorSinc = objetos?.Exists(objeto => objeto.Validado.HasValue && !objeto.Validado.Value) == true;
            // The message is translated through Traductor only when errorSinc is true; otherwise
            // it stays null.
            var mensajeErrorSinc = errorSinc ? Traductor.Traducir("fichaOT.error.existenObjetosNoValidados") : null;

           
            // PendienteSinc is set to false for every OT built here, and a null Asignable becomes
            // false through GetValueOrDefault.
            return new OT()
            {
                //El ID de la app debería ser el ID que se crea al generar la OT o Duplicarla.
                IdApp = idApp, Id = id, IdAppSesionBloq = idAppSesionBloq, Asunto = asunto, TotalHoras = totalHoras, NombreIdentificadorObjetoAplicaA = nombreIdentificadorObjetoAplicaA, NombreIdentificadorObjetoOT = nombreIdentificadorObjetoOT, SolicitudTipo = solicitudTipo, Prioridad = prioridad,
                EstadoOT = estadoOT, OTSubestado = ortSubestado, NombreProveedor = nombreProveedor, ComentariosTecnico = comentariosTecnico, Observaciones = observaciones, IdGrupoGestor = idGrupoGestor,
                NombreGrupoGestor = nombreGrupoGestor, IdUsuarioGestorResponsable = idUsuarioGestorResponsable, NombreUsuarioGestorResponsable = nombreUsuarioGestorResponsable, IdGrupoTecnicos = idGrupoTecnicos,
                NombreGrupoTecnicos = nombreGrupoTecnicos, IdUsuarioResponsableGrupoTecnicos = idUsuarioResponsableGrupoTecnicos, NombreUsuarioResponsableGrupoTecnicos = nombreUsuarioResponsableGrupoTecnicos, IdTecnicoResponsable = idTecnicoResponsable, NombreTecnicoResponsable = nombreTecnicoResponsable,
                IdUsuarioTecnicoResponsable = idUsuarioTecnicoResponsable, NombreUsuarioTecnicoResponsable = nombreUsuarioTecnicoResponsable, SiglasUsuarioTecnicoResponsable = siglasUsuarioTecnicoResponsable, IdEspacio = idEspacio, NombreEspacio = nombreEspacio, NombreRecursivoEspacio = nombreRecursivoEspacio, ReferenciaEspacio = referenciaEspacio,
                ReferenciaRecursivaEspacio = referenciaRecursivaEspacio, NombreIdentificadorEspacio = nombreIdentificadorEspacio, NombreContacto = nombreContacto, TelefonoContacto = telefonoContacto, EmailContacto = emailContacto, IdFamilia = idFamilia, NombreFamilia = nombreFamilia,
                NombreRecursivoFamilia = nombreRecursivoFamilia, FechaCreacion = fechaCreacion, FechaInicioPrevista = fechaInicioPrevista, FechaFinPrevista = fechaFinPrevista, FechaInicioReal = fechaInicioReal, FechaFinReal = fechaFinReal, FechaBajaTecnicoResponsable = fechaBajaTecnicoResponsable,
                AnsFechaFin = ansFechaFin, IdGama = idGama, NombreGama = nombreGama, EjeOtAntesFechaIni = ejeOtAntesFechaIni, Periodicidad = periodicidad, HorasPeriodicidad = horasPeriodicidad, IdPeriodo = idPeriodo, NombreTipoGama = nombreTipoGama, CoordenadaXFinalizacion = coordenadaXFinalizacion,
                CoordenadaYFinalizacion = coordenadaYFinalizacion, ComentariosResponsable = comentariosResponsable, IdServicioTipo = idServicioTipo, NombreServicioTipo = nombreServicioTipo, ComentariosGestor = comentariosGestor, IdZona = idZona,
                NombreZona = nombreZona, NombreIdentificadorZona = nombreIdentificadorZona, Rutinaria = rutinaria, AsociarObjetoObligatorio = asociarObjetoObligatorio,
                PermiteCrearTareas = permiteCrearTareas, PendienteSinc = false, Timestamp = timestamp, Asignable = asignable.GetValueOrDefault(), DiasToleranciaPeriodo = diasToleranciaPeriodo, 
                IdEstadoFinalizacionOT = idEstadoFinalizacionOT, NombreEstadoFinalizacionOT = nombreEstadoFinalizacionOT, IdTipoMovimiento = idTipoMovimiento, NombreTipoMovimiento = nombreTipoMovimiento, IdSubtipoMovimiento = idSubtipoMovimiento, NombreSubtipoMovimiento = nombreSubtipoMovimiento, 
                CodigoDivisa = codigoDivisa, MotivoParadaObligatorio = motivoParadaAñadir, ObligadoAdjuntarDocumentoFinalizar = obligadoAdjuntarDocumentoFinalizar, ObligadoAdjuntarDocumentoCerrarCumplimentar = obligadoAdjuntarDocumentoCerrarCumplimentar,
                DescripcionObligatoria = descripcionObligatoria,
                IdTipoDocumentoDefecto = idTipoDocumentoDefecto,
                EstadoRealizacionObligatorio = estadoRealizacionObligatorio, ValorLecturaObligatorio = valorLecturaObligatorio, ObservacionesObligatorias = observacionesObligatorias, FinalizarOtToleranciaAns = finalizarOtToleranciaAns, FinalizarOtEstadoFinalizacionObligatorio = finalizarOtEstadoFinalizacionObligatorio,
                FinalizarOtMotivoCambioEstadoObligatorio = finalizarOtMotivoCambioEstadoObligatorio, FinalizarOtTareasNRI = finalizarOtTareasNRI, NoPermitirFinalizarOt = noPermitirFinalizarOt, FinalizarOtTareasNRIEstFinalizacionObligatorio = finalizarOtTareasNRIEstFinalizacionObligatorio, FinalizarOtTareasNRIMotivoCambioEstadoObligatorio = finalizarOtTareasNRIMotivoCambioEstadoObligatorio,
                CerrarOtTareasNRI = cerrarOtTareasNRI, CerrarOtTareasNRIEstFinalizacionObligatorio = cerrarOtTareasNRIEstFinalizacionObligatorio, CerrarOtTareasNRIMotivoCambioEstadoObligatorio = cerrarOtTareasNRIMotivoCambioEstadoObligatorio, TipoServicioObligatorio = tipoServicioObligatorio,
                ObservacionesObligatoriasEstadoRealizacionIncorrecto = observacionesObligatoriasEstadoRealizacionIncorrecto, EstadoFinalizacionObligatorioGenerico = estadoFinalizacionObligatorioGenerico, MotivoFinalizacionObligatorioGenerico = motivoFinalizacionObligatorioGenerico,
                ObservacionesTareaObligatorias = observacionesTareaObligatorias, IdOtTareaRealizacion = idOtTareaRealizacion, ZonaObligatoria = zonaObligatoria, ZonaObligatoriaCerFinCum = zonaObligatoriaCerFinCum, ComentarioTecnicosObligatorio = comentariosTecnicoObligados,
                Documentos = documentos, DocumentosGama = documentosGama, OTTareas = tareas, OTObjetos = objetos, OTTrazas = trazas, OTOperaciones = operaciones, OTRegistrosHorasTecnicos = registrosHorasTecnicos, OTMateriales = materiales, ErrorSinc = errorSinc, MensajeErrorSinc = mensajeErrorSinc, AtributosLibres = atributosLibres
            };
        }
    }
}
