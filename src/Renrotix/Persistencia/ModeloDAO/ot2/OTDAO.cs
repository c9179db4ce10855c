/*
 * Converts one work order between the domain OT model and a row of the local SQLite table "ot".
 * The column-name constants feed the sqlite-net Table, Column and Indexed attributes, so the
 * properties below define the stored schema. Parse flattens an OT into this row type: related
 * catalog objects become their ids, six date fields are normalized, and IdApp is looked up in the
 * database when the model has none. ToObject rebuilds the model in the other direction. It
 * resolves catalog ids back into objects, converts dates with ObtenerFechaLocal, and attaches
 * related objects and operations. Unless it is asked for a simplified result, it also loads
 * documents, tasks, traces, hour records, materials and free attributes.
 */
using RenleZa.Nucleo.Modelo.AtributosLibres;
using RenleZa.Nucleo.Modelo.ot2;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using RenleZa.Persistencia.BaseDatos.ot2;
using RenleZa.Persistencia.BaseDatos.AtributosLibres;
using RenleZa.Nucleo.Modelo;
using RenleZa.Nucleo.Utilidades;

namespace RenleZa.Persistencia.ModeloDAO.ot2
{
    /// <summary>
    /// sqlite-net maps this class to the table named by NOMBRE_TABLA, and each Column attribute
    /// maps one property to one column. IdApp is not declared here: it comes from BaseModeloIdDAO,
    /// and Parse assigns it while ToObject reads it back.
    /// </summary>
    [Table(NOMBRE_TABLA)]
    public class OTDAO : BaseModeloIdDAO
    {
        /// <summary>
        /// Public const strings are copied into any code that references them when that code is
        /// compiled. A caller built against an old value keeps using it until it is rebuilt.
        /// Changing this string also points the mapping at a different table, and rows already
        /// saved under the old name are no longer read.
        /// </summary>
        public const string NOMBRE_TABLA = "ot";
        /// <summary>
        /// The identifier column is nullable, so a row can exist before it has this id. Parse
        /// copies it from OT.Id, and ToObject uses it as the key for every related lookup.
        /// </summary>
        public const string COLUMNA_ID = "id";
        /// <summary>
        /// The string literals are what actually reach SQLite, not the constant names. Each one
        /// must stay exactly as written, or existing rows would be read through a column name they
        /// were never stored under.
        /// </summary>
        public const string COLUMNA_ID_APP_SESION_BLOQ = "id_app_sesion_bloq";
        public const string COLUMNA_ASUNTO = "asunto";
        /// <summary>
        /// The stored column string and the constant name are spelled independently of each other.
        /// Only the literal on the right matters to the database, so renaming the constant is
        /// harmless but editing the literal is a schema change.
        /// </summary>
        public const string COLUMNA_ID_SOLICITUD_TIPO = "id_solcitud_tipo";
        public const string COLUMNA_ID_PRIORIDAD = "id_prioridad";
        /// <summary>
        /// This column and the prioridad, solicitud-tipo and subestado id columns store only the
        /// numeric id of a catalog entry. ToObject turns each id back into a full object through
        /// its own BaseDatos class.
        /// </summary>
        public const string COLUMNA_ID_ESTADO_OT = "id_estado_ot";
        public const string COLUMNA_ID_SUBESTADO = "id_subestado";
        public const string COLUMNA_NOMBRE_PROVEEDOR = "nombre_proveedor";
        public const string COLUMNA_COMENTARIOS_TECNICO = "comentarios_tecnico";
        public const string COLUMNA_OBSERVACIONES = "observaciones";
        public const string COLUMNA_ID_GRUPO_GESTOR = "id_grupo_gestor";
        public const string COLUMNA_NOMBRE_GRUPO_GESTOR = "nombre_grupo_gestor";
        public const string COLUMNA_ID_USUARIO_GESTOR_RESPONSABLE = "id_usuario_gestor_responsable";
        public const string COLUMNA_NOMBRE_USUARIO_GESTOR_RESPONSABLE = "nombre_usuario_gestor_responsable";
        public const string COLUMNA_ID_GRUPO_TECNICOS = "id_grupo_tecnicos";
        public const string COLUMNA_NOMBRE_GRUPO_TECNICOS = "nombre_grupo_tecnicos";
        /// <summary>
        /// The pairing between a property and its column comes only from the constant passed to its
        /// Column attribute. Two names that look alike here do not need to match each other or the
        /// property name.
        /// </summary>
        public const string COLUMNA_ID_USUARIO_RESPONSABLE_GRUPO_TECNICOS = "id_usuario_resposnsable_grupo_tecnicos";
        public const string COLUMNA_NOMBRE_USUARIO_RESPONSABLE_GRUPO_TECNICOS = "nombre_usuario_grupo_tecnicos";
        public const string COLUMNA_ID_TECNICO_RESPONSABLE = "id_tecnico_responsable";
        public const string COLUMNA_NOMBRE_TECNICO_RESPOSNABLE = "nombre_tecnico_responsable";
        /// <summary>
        /// This is a plain date column. Unlike the creation, planned, real and ANS date columns,
        /// its value is copied without NormalizarFecha or ObtenerFechaLocal in either direction.
        /// </summary>
        public const string COLUMNA_FECHA_BAJA_TECNICO_RESPOSNABLE = "fecha_baja_tecnico_responsable";
        public const string COLUMNA_ID_USUARIO_TECNICO_RESPONSABLE = "id_usuario_tecnico_responsable";
        public const string COLUMNA_NOMBRE_USUARIO_TECNICO_RESPONSABLE = "nombre_usuario_tecnico_responsable";
        public const string COLUMNA_SIGLAS_USUARIO_TECNICO_RESPONSABLE = "siglas_usuario_tecnico_responsable";
        public const string COLUMNA_ID_ESPACIO = "id_espacio";
        public const string COLUMNA_NOMBRE_ESPACIO = "nombre_espacio";
        public const string COLUMNA_REFERENCIA_ESPACIO = "referencia_espacio";
        /// <summary>
        /// The recursive name and reference columns sit beside the plain name and reference of the
        /// same space, so each row keeps both forms. No lookup is needed to show either one.
        /// </summary>
        public const string COLUMNA_NOMBRE_RECURSIVO_ESPACIO = "nombre_recursivo_espacio";
        public const string COLUMNA_REFERENCIA_RECURSIVA_ESPACIO = "referencia_recursiva_espacio";
        public const string COLUMNA_NOMBRE_IDENTIFICADOR_ESPACIO = "nombre_identificador_espacio";
        public const string COLUMNA_NOMBRE_CONTACTO = "nombre_contacto";
        public const string COLUMNA_TELEFONO_CONTACTO = "telefono_contacto";
        public const string COLUMNA_EMAIL_CONTACTO = "email_contacto";
        public const string COLUMNA_ID_FAMILIA = "id_familia";
        public const string COLUMNA_NOMBRE_FAMILIA = "nombre_familia";
        public const string COLUMNA_NOMBRE_RECURSIVO_FAMILIA = "nombre_recursivo_familia";
        /// <summary>
        /// These six date columns are the ones Parse passes through
        /// UtilidadesPersistencia.NormalizarFecha before storing. ToObject passes them through
        /// ObtenerFechaLocal when reading, so both helpers must stay paired.
        /// </summary>
        public const string COLUMNA_FECHA_CREACION = "fecha_creacion";
        public const string COLUMNA_FECHA_INICIO_PREVISTA = "fecha_inicio_prevista";
        public const string COLUMNA_FECHA_FIN_PREVISTA = "fecha_fin_prevista";
        public const string COLUMNA_FECHA_INICIO_REAL = "fecha_inicio_real";
        public const string COLUMNA_FECHA_FIN_REAL = "fecha_fin_real";
        public const string COLUMNA_ANS_FECHA_FIN = "ans_fecha_fin";
        public const string COLUMNA_ID_GAMA = "id_gama";
        public const string COLUMNA_NOMBRE_GAMA = "nombre_gama";
        public const string COLUMNA_EJE_OT_ANTES_FECHA_INI = "eje_ot_antes_fecha_ini";
        public const string COLUMNA_NOMBRE_TIPO_GAMA = "nombre_tipo_gama";
        public const string COLUMNA_PERIODICIDAD = "periodicidad";
        public const string COLUMNA_HORAS_PERIODICIDAD = "horas_periodicidad";
        public const string COLUMNA_ID_PERIODO = "id_periodo";
        /// <summary>
        /// The finalization coordinates are stored as nullable doubles and copied unchanged in both
        /// directions. A missing position stays null rather than becoming zero.
        /// </summary>
        public const string COLUMNA_COORDENADA_X_FINALIZACION = "coordenada_x_finalizacion";
        public const string COLUMNA_COORDENADA_Y_FINALIZACION = "coordenada_y_finalizacion";
        public const string COLUMNA_COMENTARIOS_RESPOSNABLE = "comentarios_responsable";
        public const string COLUMNA_ID_SERVICIO_TIPO = "id_servicio_tipo";
        public const string COLUMNA_NOMBRE_SERVICIO_TIPO = "nombre_servicio_tipo";
        public const string COLUMNA_COMENTARIOS_GESTOR = "comentarios_gestor";
        public const string COLUMNA_ID_ZONA = "id_zona";
        public const string COLUMNA_NOMBRE_ZONA = "nombre_zona";
        public const string COLUMNA_NOMBRE_IDENTIFICADOR_ZONA = "nombre_identificador_zona";
        public const string COLUMNA_ID_CATEGORIA_SOLICITUD_OT = "id_categoria_solicitud_ot";
        public const string COLUMNA_RUTINARIA = "rutinaria";
        public const string COLUMNA_ASOCIAR_OBJETO_OBLIGATORIO = "asociar_objeto_obligatorio";
        public const string COLUMNA_PERMITE_CREAR_TAREAS = "permite_crear_tareas";
        /// <summary>
        /// The sync bookkeeping columns (pending flag, timestamp, error flag and error message) are
        /// persisted with the rest of the row. They travel unchanged through both Parse and
        /// ToObject.
        /// </summary>
        public const string COLUMNA_PENDIENTE_SINC = "pendiente_sinc";
        public const string COLUMNA_TIMESTAMP = "timestamp";
        public const string COLUMNA_ERROR_SINC = "error_sinc";
        public const string COLUMNA_MENSAJE_ERROR_SINC = "mensaje_error_sinc";
        public const string COLUMNA_DIAS_TOLERANCIA_PERIODO = "dias_tolerancia_periodo";
        public const string COLUMNA_ID_ESTADO_FINALIZACION_OT = "id_estado_finalizacion_ot";
        public const string COLUMNA_NOMBRE_ESTADO_FINALIZACION_OT = "nombre_estado_finalizacion_ot";
        public const string COLUMNA_ID_TIPO_MOVIMIENTO = "id_tipo_movimiento";
        public const string COLUMNA_NOMBRE_TIPO_MOVIMIENTO = "nombre_tipo_movimiento";
        public const string COLUMNA_ID_SUBTIPO_MOVIMIENTO = "id_subtipo_movimiento";
        public const string COLUMNA_NOMBRE_SUBTIPO_MOVIMIENTO = "nombre_subtipo_movimiento";
        public const string COLUMNA_CODIGO_DIVISA = "codigo_divisa";
        /// <summary>
        /// This column and most of the flag columns below map to bool? properties, so each flag can
        /// be true, false or unset. Parse and ToObject copy them without turning null into false,
        /// which keeps all three states.
        /// </summary>
        public const string COLUMNA_MOTIVO_PARADA_OBLIGATORIO = "motivo_parada_oblig";
        public const string COLUMNA_OBLIGADO_ADJUNTAR_DOC_FINALIZAR = "obligado_adjuntar_doc_fin";
        public const string COLUMNA_OBLIGADO_ADJUNTAR_DOC_CERRAR_CUMPLIMENTAR = "obligado_adjuntar_doc_cerr";
        public const string COLUMNA_DESCRIPCION_OBLIGATORIA = "descripcion_obligatoria";
        public const string COLUMNA_ID_TIPO_DOCUMENTO_DEFECTO = "id_tipo_documento_defecto";
        public const string COLUMNA_ESTADO_REALIZACION_OBLIGATORIO = "estado_realizacion_obligado";
        public const string COLUMNA_VALOR_LECTURA_OBLIGATORIO = "valor_lectura_obligado";
        public const string COLUMNA_OBSERVACIONES_OBLIGATORIAS = "observaciones_obligadas";
        public const string COLUMNA_ESTADO_FINALIZACION_OBLIGATORIO_GENERICO = "estado_finalizacion_obligatorio_generico";
        public const string COLUMNA_MOTIVO_FINALIZACION_OBLIGATORIO_GENERICO = "motivo_finalizacion_obligatorio_generico";
        public const string COLUMNA_FINALIZAR_OT_TOLERANCIA_ANS = "fin_ot_tolerancia_ans";
        public const string COLUMNA_FINALIZAR_OT_EST_FINALIZACION_OBLIGATORIO = "fin_ot_est_fin_ans";
        public const string COLUMNA_FINALIZAR_OT_MOTIVO_CAMBIO_ESTADO_OBLIGATORIO = "fin_ot_motivo_fin_ans";
        public const string COLUMNA_FINLIZAR_OT_TAREAS_NRI = "fin_ot_nr_inc";
        public const string COLUMNA_NO_PERMITE_FINALIZAR_OT_NRI = "no_permitir_fin_ot_tareas_nri";
        public const string COLUMNA_FINALIZAR_OT_TAREAS_NRI_EST_FINALIZACION_OBLIGATORIO = "fin_ot_est_fin_nr_inc";
        public const string COLUMNA_FINALIZAR_OT_TAREAS_NRI_MOTIVO_CAMBIO_ESTADO_OBLIGATORIO = "fin_ot_motivo_fin_nr_inc";
        public const string COLUMNA_CERRAR_OT_TAREAS_NRI = "cerrar_ot_nr_inc";
        public const string COLUMNA_CERRAR_OT_TAREAS_NRI_EST_FINALIZACION_OBLIGATORIO = "cerrar_ot_est_fin_nr_inc";
        public const string COLUMNA_CERRAR_OT_TAREAS_NRI_MOTIVO_CAMBIO_ESTADO_OBLIGATORIO = "cerrar_ot_motivo_fin_nr_inc";
        public const string COLUMNA_OBSERVACIONES_TAREAS_OBLIGATORIAS = "observ_tarea_obligatorias";
        public const string COLUMNA_OBSERVACIONES_OBLIGATORIAS_ESTADO_INCORRECTO = "observ_oblig_est_inc";
        public const string COLUMNA_TIPO_SERVICIO_OBLIGATORIO = "tipo_servicio_obligatorio";
        public const string COLUMNA_COMENTARIO_TECNICOS_OBLIGATORIO = "comentario_tecnicos_oblig";
        /// <summary>
        /// The column string and the property IdOtTareaRealizacion are tied together only by this
        /// constant. The literal decides where the value is stored, whatever the property is
        /// called.
        /// </summary>
        public const string COLUMNA_ID_OT_TAREA_REALIZACION = "id_estado_realizacion_defecto";
        public const string COLUMNA_ZONA_OBLIGATORIA = "zona_obligatoria";
        public const string COLUMNA_ZONA_OBLIGATORIA_CERR_FIN_CUM = "zona_obligatoria_cerr_fin_cum";

        /// <summary>
        /// This is the name sqlite-net gives the index created from the Indexed attribute on Id.
        /// Another Indexed attribute using the same name would add its column to this same index.
        /// </summary>
        public const string INDICE_ID = "indice_ot_id";

        /// <summary>
        /// The unique index uses order 1, which places id as the first column of indice_ot_id. In
        /// SQLite a unique index treats NULLs as distinct, so any number of rows with a null Id may
        /// coexist while non-null ids cannot repeat.
        /// </summary>
        [Column(COLUMNA_ID), Indexed(INDICE_ID, 1, Unique = true)]
        public long? Id { get; set; }

        /// <summary>
        /// Copied straight from and back to OT.IdAppSesionBloq, with no lookup or conversion.
        /// </summary>
        [Column(COLUMNA_ID_APP_SESION_BLOQ)]
        public long? IdAppSesionBloq { get; set; }

        [Column(COLUMNA_ASUNTO)]
        public string Asunto { get; set; }

        /// <summary>
        /// Parse fills this from ot.SolicitudTipo?.Id, so a model without a solicitud type stores
        /// null. ToObject only queries BaseDatosSolicitudTipo when this is non-null.
        /// </summary>
        [Column(COLUMNA_ID_SOLICITUD_TIPO)]
        public long? IdSolicitudTipo { get; set; }

        [Column(COLUMNA_ID_PRIORIDAD)]
        public long? IdPrioridad { get; set; }

        [Column(COLUMNA_ID_ESTADO_OT)]
        public long? IdEstadoOT { get; set; }

        /// <summary>
        /// The column constant is COLUMNA_ID_SUBESTADO, but the property and model member are named
        /// after OTSubestado. Parse reads ot.OTSubestado?.Id into it.
        /// </summary>
        [Column(COLUMNA_ID_SUBESTADO)]
        public long? IdOTSubestado { get; set; }

        [Column(COLUMNA_NOMBRE_PROVEEDOR)]
        public string NombreProveedor { get; set; }

        [Column(COLUMNA_COMENTARIOS_TECNICO)]
        public string ComentariosTecnico { get; set; }

        [Column(COLUMNA_OBSERVACIONES)]
        public string Observaciones { get; set; }

        /// <summary>
        /// This group id is a string, while the technicians' group id further down is long?. Each
        /// property type has to match the corresponding OT member, because Parse and ToObject
        /// assign directly with no conversion.
        /// </summary>
        [Column(COLUMNA_ID_GRUPO_GESTOR)]
        public string IdGrupoGestor { get; set; }

        [Column(COLUMNA_NOMBRE_GRUPO_GESTOR)]
        public string NombreGrupoGestor { get; set; }

        [Column(COLUMNA_ID_USUARIO_GESTOR_RESPONSABLE)]
        public string IdUsuarioGestorResponsable { get; set; }

        [Column(COLUMNA_NOMBRE_USUARIO_GESTOR_RESPONSABLE)]
        public string NombreUsuarioGestorResponsable { get; set; }

        [Column(COLUMNA_ID_GRUPO_TECNICOS)]
        public long? IdGrupoTecnicos { get; set; }

        [Column(COLUMNA_NOMBRE_GRUPO_TECNICOS)]
        public string NombreGrupoTecnicos { get; set; }

        [Column(COLUMNA_ID_USUARIO_RESPONSABLE_GRUPO_TECNICOS)]
        public long? IdUsuarioResponsableGrupoTecnicos { get; set; }

        [Column(COLUMNA_NOMBRE_USUARIO_RESPONSABLE_GRUPO_TECNICOS)]
        public string NombreUsuarioResponsableGrupoTecnicos { get; set; }

        [Column(COLUMNA_ID_TECNICO_RESPONSABLE)]
        public long? IdTecnicoResponsable { get; set; }

        [Column(COLUMNA_NOMBRE_TECNICO_RESPOSNABLE)]
        public string NombreTecnicoResponsable { get; set; }

        /// <summary>
        /// Unlike FechaCreacion and the other dates below, this DateTime? is stored and returned
        /// exactly as the model holds it.
        /// </summary>
        [Column(COLUMNA_FECHA_BAJA_TECNICO_RESPOSNABLE)]
        public DateTime? FechaBajaTecnicoResponsable { get; set; }

        [Column(COLUMNA_ID_USUARIO_TECNICO_RESPONSABLE)]
        public long? IdUsuarioTecnicoResponsable { get; set; }

        [Column(COLUMNA_NOMBRE_USUARIO_TECNICO_RESPONSABLE)]
        public string NombreUsuarioTecnicoResponsable { get; set; }

        [Column(COLUMNA_SIGLAS_USUARIO_TECNICO_RESPONSABLE)]
        public string SiglasUsuarioTecnicoResponsable { get; set; }

        [Column(COLUMNA_ID_ESPACIO)]
        public long? IdEspacio { get; set; }

        [Column(COLUMNA_NOMBRE_ESPACIO)]
        public string NombreEspacio { get; set; }

        [Column(COLUMNA_REFERENCIA_ESPACIO)]
        public string ReferenciaEspacio { get; set; }

        [Column(COLUMNA_NOMBRE_RECURSIVO_ESPACIO)]
        public string NombreRecursivoEspacio { get; set; }

        /// <summary>
        /// The property is marked Obsolete but still has a column. Parse and ToObject both still
        /// copy it, so a value already stored keeps surviving a round trip.
        /// </summary>
        [Column(COLUMNA_REFERENCIA_RECURSIVA_ESPACIO)]
        [Obsolete("Se ha decidido usar para el filtro de la lista de OTs el nombreIdentificadorEspacio en lugar de referenciaRecursiva y nombreRecursivo (Criterio a seguir: solo filtramos por datos que se muestren por pantalla)")]
        public string ReferenciaRecursivaEspacio { get; set; }

        [Column(COLUMNA_NOMBRE_IDENTIFICADOR_ESPACIO)]
        public string NombreIdentificadorEspacio { get; set; }

        [Column(COLUMNA_NOMBRE_CONTACTO)]
        public string NombreContacto { get; set; }

        [Column(COLUMNA_TELEFONO_CONTACTO)]
        public string TelefonoContacto { get; set; }

        [Column(COLUMNA_EMAIL_CONTACTO)]
        public string EmailContacto { get; set; }

        [Column(COLUMNA_ID_FAMILIA)]
        public long? IdFamilia { get; set; }

        [Column(COLUMNA_NOMBRE_FAMILIA)]
        public string NombreFamilia { get; set; }

        [Column(COLUMNA_NOMBRE_RECURSIVO_FAMILIA)]
        public string NombreRecursivoFamilia { get; set; }

        /// <summary>
        /// Parse stores this after NormalizarFecha, and ToObject returns it after
        /// ObtenerFechaLocal. The value in this property is therefore the normalized form, not the
        /// form the model held.
        /// </summary>
        [Column(COLUMNA_FECHA_CREACION)]
        public DateTime? FechaCreacion { get; set; }

        [Column(COLUMNA_FECHA_INICIO_PREVISTA)]
        public DateTime? FechaInicioPrevista { get; set; }

        [Column(COLUMNA_FECHA_FIN_PREVISTA)]
        public DateTime? FechaFinPrevista { get; set; }

        [Column(COLUMNA_FECHA_INICIO_REAL)]
        public DateTime? FechaInicioReal { get; set; }

        [Column(COLUMNA_FECHA_FIN_REAL)]
        public DateTime? FechaFinReal { get; set; }

        /// <summary>
        /// This is the last of the six normalized dates. It follows the same NormalizarFecha and
        /// ObtenerFechaLocal pairing as FechaCreacion.
        /// </summary>
        [Column(COLUMNA_ANS_FECHA_FIN)]
        public DateTime? AnsFechaFin { get; set; }

        [Column(COLUMNA_ID_GAMA)]
        public long? IdGama { get; set; }

        [Column(COLUMNA_NOMBRE_GAMA)]
        public string NombreGama { get; set; }

        [Column(COLUMNA_EJE_OT_ANTES_FECHA_INI)]
        public bool? EjeOtAntesFechaIni { get; set; }

        [Column(COLUMNA_NOMBRE_TIPO_GAMA)]
        public string NombreTipoGama { get; set; }

        /// <summary>
        /// Periodicidad is free text, while HorasPeriodicidad and IdPeriodo are numeric. All three
        /// are copied independently, and no code here checks them against each other.
        /// </summary>
        [Column(COLUMNA_PERIODICIDAD)]
        public string Periodicidad { get; set; }

        [Column(COLUMNA_HORAS_PERIODICIDAD)]
        public long? HorasPeriodicidad { get; set; }

        [Column(COLUMNA_ID_PERIODO)]
        public long? IdPeriodo { get; set; }

        /// <summary>
        /// These coordinates map to the *_finalizacion columns. They are nullable so that a row can
        /// hold no position at all.
        /// </summary>
        [Column(COLUMNA_COORDENADA_X_FINALIZACION)]
        public double? CoordenadaXFinalizacion { get; set; }

        [Column(COLUMNA_COORDENADA_Y_FINALIZACION)]
        public double? CoordenadaYFinalizacion { get; set; }

        [Column(COLUMNA_COMENTARIOS_RESPOSNABLE)]
        public string ComentariosResponsable { get; set; }

        [Column(COLUMNA_ID_SERVICIO_TIPO)]
        public long? IdServicioTipo { get; set; }

        [Column(COLUMNA_NOMBRE_SERVICIO_TIPO)]
        public string NombreServicioTipo { get; set; }

        [Column(COLUMNA_COMENTARIOS_GESTOR)]
        public string ComentariosGestor { get; set; }

        [Column(COLUMNA_ID_ZONA)]
        public long? IdZona { get; set; }

        [Column(COLUMNA_NOMBRE_ZONA)]
        public string NombreZona { get; set; }

        [Column(COLUMNA_NOMBRE_IDENTIFICADOR_ZONA)]
        public string NombreIdentificadorZona { get; set; }

        /// <summary>
        /// The stored value is nullable, but ToObject applies GetValueOrDefault. A null read from
        /// the table reaches the model as false.
        /// </summary>
        [Column(COLUMNA_RUTINARIA)]
        public bool? Rutinaria { get; set; }

        [Column(COLUMNA_ID_TIPO_MOVIMIENTO)]
        public long? IdTipoMovimiento { get; set; }

        [Column(COLUMNA_NOMBRE_TIPO_MOVIMIENTO)]
        public string NombreTipoMovimiento { get; set; }

        [Column(COLUMNA_ID_SUBTIPO_MOVIMIENTO)]
        public long? IdSubtipoMovimiento { get; set; }

        [Column(COLUMNA_NOMBRE_SUBTIPO_MOVIMIENTO)]
        public string NombreSubtipoMovimiento { get; set; }

        /// <summary>
        /// The currency code is a plain string, copied unchanged in both directions.
        /// </summary>
        [Column(COLUMNA_CODIGO_DIVISA)]
        public string CodigoDivisa { get; set; }

        [Column(COLUMNA_MOTIVO_PARADA_OBLIGATORIO)]
        public bool? MotivoParadaObligatorio { get; set; }

        [Column(COLUMNA_OBLIGADO_ADJUNTAR_DOC_FINALIZAR)]
        public bool? ObligadoAdjuntarDocumentoFinalizar { get; set; }

        [Column(COLUMNA_OBLIGADO_ADJUNTAR_DOC_CERRAR_CUMPLIMENTAR)]
        public bool? ObligadoAdjuntarDocumentoCerrarCumplimentar { get; set; }

        [Column(COLUMNA_DESCRIPCION_OBLIGATORIA)]
        public bool? DescripcionObligatoria { get; set; }

        [Column(COLUMNA_ID_TIPO_DOCUMENTO_DEFECTO)]
        public long? IdTipoDocumentoDefecto { get; set; }

        [Column(COLUMNA_ESTADO_REALIZACION_OBLIGATORIO)]
        public bool? EstadoRealizacionObligatorio { get; set; }

        [Column(COLUMNA_VALOR_LECTURA_OBLIGATORIO)]
        public bool? ValorLecturaObligatorio { get; set; }

        [Column(COLUMNA_OBSERVACIONES_OBLIGATORIAS)]
        public bool? ObservacionesObligatorias { get; set; }

        [Column(COLUMNA_ESTADO_FINALIZACION_OBLIGATORIO_GENERICO)]
        public bool? EstadoFinalizacionObligatorioGenerico { get; set; }

        [Column(COLUMNA_MOTIVO_FINALIZACION_OBLIGATORIO_GENERICO)]
        public bool? MotivoFinalizacionObligatorioGenerico { get; set; }

        [Column(COLUMNA_FINALIZAR_OT_TOLERANCIA_ANS)]
        public bool? FinalizarOtToleranciaAns { get; set; }

        [Column(COLUMNA_FINALIZAR_OT_EST_FINALIZACION_OBLIGATORIO)]
        public bool? FinalizarOtEstadoFinalizacionObligatorio { get; set; }

        [Column(COLUMNA_FINALIZAR_OT_MOTIVO_CAMBIO_ESTADO_OBLIGATORIO)]
        public bool? FinalizarOtMotivoCambioEstadoObligatorio { get; set; }

        /// <summary>
        /// The constant's own spelling differs from the neighbouring FINALIZAR constants, but the
        /// column literal is what counts for storage.
        /// </summary>
        [Column(COLUMNA_FINLIZAR_OT_TAREAS_NRI)]
        public bool? FinalizarOtTareasNRI { get; set; }

        /// <summary>
        /// The column name mentions NRI tasks, but the property is NoPermitirFinalizarOt. The
        /// mapping follows the constant, not the wording.
        /// </summary>
        [Column(COLUMNA_NO_PERMITE_FINALIZAR_OT_NRI)]
        public bool? NoPermitirFinalizarOt { get; set; }

        [Column(COLUMNA_FINALIZAR_OT_TAREAS_NRI_EST_FINALIZACION_OBLIGATORIO)]
        public bool? FinalizarOtTareasNRIEstFinalizacionObligatorio { get; set; }

        [Column(COLUMNA_FINALIZAR_OT_TAREAS_NRI_MOTIVO_CAMBIO_ESTADO_OBLIGATORIO)]
        public bool? FinalizarOtTareasNRIMotivoCambioEstadoObligatorio { get; set; }

        [Column(COLUMNA_CERRAR_OT_TAREAS_NRI)]
        public bool? CerrarOtTareasNRI { get; set; }

        [Column(COLUMNA_CERRAR_OT_TAREAS_NRI_EST_FINALIZACION_OBLIGATORIO)]
        public bool? CerrarOtTareasNRIEstFinalizacionObligatorio { get; set; }

        [Column(COLUMNA_CERRAR_OT_TAREAS_NRI_MOTIVO_CAMBIO_ESTADO_OBLIGATORIO)]
        public bool? CerrarOtTareasNRIMotivoCambioEstadoObligatorio { get; set; }

        [Column(COLUMNA_OBSERVACIONES_TAREAS_OBLIGATORIAS)]
        public bool? ObservacionesTareaObligatorias { get; set; }

        [Column(COLUMNA_OBSERVACIONES_OBLIGATORIAS_ESTADO_INCORRECTO)]
        public bool? ObservacionesObligatoriasEstadoIncorrecto { get; set; }

        [Column(COLUMNA_TIPO_SERVICIO_OBLIGATORIO)]
        public bool? TipoServicioObligatorio { get; set; }

        [Column(COLUMNA_COMENTARIO_TECNICOS_OBLIGATORIO)]
        public bool? ComentarioTecnicosObligatorio { get; set; }

        [Column(COLUMNA_ID_OT_TAREA_REALIZACION)]
        public long? IdOtTareaRealizacion { get; set; }

        [Column(COLUMNA_ZONA_OBLIGATORIA)]
        public bool? ZonaObligatoria { get; set; }

        [Column(COLUMNA_ZONA_OBLIGATORIA_CERR_FIN_CUM)]
        public bool? ZonaObligatoriaCerFinCum { get; set; }

        [Column(COLUMNA_ASOCIAR_OBJETO_OBLIGATORIO)]
        public bool? AsociarObjetoObligatorio { get; set; }

        /// <summary>
        /// PermiteCrearTareas, PendienteSinc and ErrorSinc are the only persisted flags declared as
        /// non-nullable bool. They always hold true or false in memory, and ToObject copies them
        /// without any default handling.
        /// </summary>
        [Column(COLUMNA_PERMITE_CREAR_TAREAS)]
        public bool PermiteCrearTareas { get; set; }

        /// <summary>
        /// Parse and ToObject both copy this flag as it stands. Nothing in this class sets or
        /// clears it.
        /// </summary>
        [Column(COLUMNA_PENDIENTE_SINC)]
        public bool PendienteSinc { get; set; }

        /// <summary>
        /// Timestamp is not normalized, unlike the six dates above. It is stored and returned
        /// exactly as given.
        /// </summary>
        [Column(COLUMNA_TIMESTAMP)]
        public DateTime? Timestamp { get; set; }

        [Column(COLUMNA_ERROR_SINC)]
        public bool ErrorSinc { get; set; }

        /// <summary>
        /// The error message is stored next to ErrorSinc. Nothing here keeps the two consistent, so
        /// one can be set while the other is not.
        /// </summary>
        [Column(COLUMNA_MENSAJE_ERROR_SINC)]
        public string MensajeErrorSinc { get; set; }
      
        /// <summary>
        /// Parse fills this from a local called desdeToleranciaPeriodo, which is read from
        /// ot.DiasToleranciaPeriodo.
        /// </summary>
        [Column(COLUMNA_DIAS_TOLERANCIA_PERIODO)]
        public long? DiasToleranciaPeriodo { get; set; }

        [Column(COLUMNA_ID_ESTADO_FINALIZACION_OT)]
        public long? IdEstadoFinalizacionOT { get; set; }

        [Column(COLUMNA_NOMBRE_ESTADO_FINALIZACION_OT)]
        public string NombreEstadoFinalizacionOT { get; set; }

        /// <summary>
        /// Builds a row object from a domain OT, field by field. It reads catalog references
        /// through null-conditional access, so a missing SolicitudTipo, Prioridad, EstadoOT or
        /// OTSubestado yields a null id instead of an exception. The ot argument itself is
        /// dereferenced right away and must not be null. Derived members of OT such as TotalHoras,
        /// Asignable, the object identifiers and the child lists are not copied, because ToObject
        /// computes or loads them again.
        /// </summary>
        public static OTDAO Parse(OT ot) {
            // A new BaseDatosOT is created on every call. It is only used when the model carries
            // no IdApp.
            BaseDatosOT bdOt = new BaseDatosOT();
            // IdApp has priority: if the model already holds it, the database is not queried.
            // Otherwise ObtenerIdApp is called with the model's Id, so an OT with IdApp 5 keeps 5.
            // An OT with a null IdApp and Id 120 gets whatever the database returns for 120.
            long? idApp = ot.IdApp ?? bdOt.ObtenerIdApp(ot.Id);
            long? id = ot.Id;
            long? idAppSesionBloq = ot.IdAppSesionBloq;
            string asunto = ot.Asunto;
            // Only the id of each catalog object is kept, so any other data on the SolicitudTipo
            // instance is dropped here. ToObject reloads the catalog entry from its own table.
            long? idSolicitudTipo = ot.SolicitudTipo?.Id;
            long? idPrioridad = ot.Prioridad?.Id;
            long? idEstadoOT = ot.EstadoOT?.Id;
            long? idSubesatado = ot.OTSubestado?.Id;
            string nombreProveedor = ot.NombreProveedor;
            string comentariosTecnicos = ot.ComentariosTecnico;
            string observaciones = ot.Observaciones;
            string idGrupoGestos = ot.IdGrupoGestor;
            string nombreGrupoGestor = ot.NombreGrupoGestor;
            string idUsuarioGestorResponsable = ot.IdUsuarioGestorResponsable;
            string nombreUsuarioGestorRespoonsable = ot.NombreUsuarioGestorResponsable;
            long? idGrupoTecnicos = ot.IdGrupoTecnicos;
            string nombreGrupoTecnicos = ot.NombreGrupoTecnicos;
            long? idUsuarioResponsableGrupoTecnicos = ot.IdUsuarioResponsableGrupoTecnicos;
            string nombreUsuarioResponsableGrupoTecnicos = ot.NombreUsuarioResponsableGrupoTecnicos;
            long? idTecnicoResponsable = ot.IdTecnicoResponsable;
            string nombreTecnicoResponsable = ot.NombreTecnicoResponsable;
            DateTime? fechaBajaTecnicoResponsable = ot.FechaBajaTecnicoResponsable;
            long? idUsuarioTecnicoResponsable = ot.IdUsuarioTecnicoResponsable;
            string nombreUsuarioTecnicoResponsable = ot.NombreUsuarioTecnicoResponsable;
            string siglasUsuarioTecnicoResponsable = ot.SiglasUsuarioTecnicoResponsable;
            long? idEspacio = ot.IdEspacio;
            string nombreEspacio = ot.NombreEspacio;
            string nombreRecursivoEspacio = ot.NombreRecursivoEspacio;
            string referenciaEspacio = ot.ReferenciaEspacio;
            string referenciaRecursivaEspacio = ot.ReferenciaRecursivaEspacio;
            string nombreIdentificadorEspacio = ot.NombreIdentificadorEspacio;
            string nombreContacto = ot.NombreContacto;
            string telefonoContacto = ot.TelefonoContacto;
            string emailContacto = ot.EmailContacto;
            long? idFamilia = ot.IdFamilia;
            string nombreFamilia = ot.NombreFamilia;
            string nombreRecursivoFamilia = ot.NombreRecursivoFamilia;
            // Every date the model reads back through ObtenerFechaLocal is first passed through
            // NormalizarFecha here. Adding a date to one list without the other would make that
            // value drift on each save and load.
            DateTime? fechaCreacion = UtilidadesPersistencia.NormalizarFecha(ot.FechaCreacion);
            DateTime? fechaInicioPrev = UtilidadesPersistencia.NormalizarFecha(ot.FechaInicioPrevista);
            DateTime? fechaFinPrev = UtilidadesPersistencia.NormalizarFecha(ot.FechaFinPrevista);
            DateTime? fechaInicioReal = UtilidadesPersistencia.NormalizarFecha(ot.FechaInicioReal);
            DateTime? fechaFinReal = UtilidadesPersistencia.NormalizarFecha(ot.FechaFinReal);
            DateTime? ansFechaFin = UtilidadesPersistencia.NormalizarFecha(ot.AnsFechaFin);
            long? idGama = ot.IdGama;
            string nombreGama = ot.NombreGama;
            bool? ejeOtAntesFechaIni = ot.EjeOtAntesFechaIni;
            string periodicidad = ot.Periodicidad;
            long? horasPeriodicidad = ot.HorasPeriodicidad;
            long? idPeriodo = ot.IdPeriodo;
            string nombreTipoGama = ot.NombreTipoGama;
            double? coordinatesXFinlz = ot.CoordenadaXFinalizacion;
            double? coordinatesYFinlz = ot.CoordenadaYFinalizacion;
            string comentariosResponsable = ot.ComentariosResponsable;
            long? idServicioTipo = ot.IdServicioTipo;
            string nombreServicioTipo = ot.NombreServicioTipo;
            string comentariosGestor = ot.ComentariosGestor;
            long? idZona = ot.IdZona;
            string nombreZona = ot.NombreZona;
            string nombreIdentificador = ot.NombreIdentificadorZona;
            bool? rutinaria = ot.Rutinaria;
            bool? asociarObjetoObligatorio = ot.AsociarObjetoObligatorio;
            // This and the other plain bool fields are copied directly. No null handling is
            // possible or needed.
            bool permiteCrearTareas = ot.PermiteCrearTareas;
            bool pendienteSinc = ot.PendienteSinc;
            DateTime? timestamp = ot.Timestamp;
            bool errorSinc = ot.ErrorSinc;
            string mensajeError = ot.MensajeErrorSinc;
            long? desdeToleranciaPeriodo = ot.DiasToleranciaPeriodo;
            long? idEstadoFinalizacionOT = ot.IdEstadoFinalizacionOT;
            string nombreEstadoFinalizacionOT = ot.NombreEstadoFinalizacionOT;
            long? idTipoMovimiento = ot.IdTipoMovimiento;
            string nombreTipoMovimiento = ot.NombreTipoMovimiento;
            long? idSubtipoMovimiento = ot.IdSubtipoMovimiento;
            string nombreSubtipoMovimiento = ot.NombreSubtipoMovimiento;
            string codigoDivisa = ot.CodigoDivisa;
            bool? motivoParadaObligatorio = ot.MotivoParadaObligatorio;
            bool? obligadoAdjuntarDocumentoFinalizar = ot.ObligadoAdjuntarDocumentoFinalizar;
            bool? obligadoAdjuntarDocumentoCerrarCumplimentar = ot.ObligadoAdjuntarDocumentoCerrarCumplimentar;
            bool? descripcionObligatoria = ot.DescripcionObligatoria;
            long? idTipoDocumentoDefecto = ot.IdTipoDocumentoDefecto;
            bool? estadoRealizacionObligatorio = ot.EstadoRealizacionObligatorio;
            bool? valorLecturaObligatorio = ot.ValorLecturaObligatorio;
            bool? observacionesObligatorias = ot.ObservacionesObligatorias;
            bool? estadoFinObligatorioGenerico = ot.EstadoFinalizacionObligatorioGenerico;
            bool? motivoFinObligatorioGenerico = ot.MotivoFinalizacionObligatorioGenerico;
            bool? finalizarOtToleranciaAns = ot.FinalizarOtToleranciaAns;
            bool? finalizarOtEstadoFinalizacionObligatorio = ot.FinalizarOtEstadoFinalizacionObligatorio;
            bool? finalizarOtMotivoCambioEstadoObligatorio = ot.FinalizarOtMotivoCambioEstadoObligatorio;
            bool? finalizarOtTareasNRI = ot.FinalizarOtTareasNRI;
            bool? finalizarOtTareasNRIEstFinalizacionObligatorio = ot.FinalizarOtTareasNRIEstFinalizacionObligatorio;
            bool? finalizarOtTareasNRIMotivoCambioEstadoObligatorio = ot.FinalizarOtTareasNRIMotivoCambioEstadoObligatorio;
            bool? noPermitirFinalizarOt = ot.NoPermitirFinalizarOt;
            bool? cerrarOtTareasNRI = ot.CerrarOtTareasNRI;
            bool? cerrarOtTareasNRIEstFinalizacionObligatorio = ot.CerrarOtTareasNRIEstFinalizacionObligatorio;
            bool? cerrarOtTareasNRIMotivoCambioEstadoObligatorio = ot.CerrarOtTareasNRIMotivoCambioEstadoObligatorio;
            bool? observacionesTareasObligatorias = ot.ObservacionesTareaObligatorias;
            // The model member ObservacionesObligatoriasEstadoRealizacionIncorrecto is stored in
            // the shorter-named ObservacionesObligatoriasEstadoIncorrecto. ToObject reverses
            // exactly this pairing.
            bool? observacionesObligatoriasEstadoIncorrecto = ot.ObservacionesObligatoriasEstadoRealizacionIncorrecto;
            bool? tipoServicioObligatorio = ot.TipoServicioObligatorio;
            bool? comentarioTecnicosObligatorio = ot.ComentarioTecnicosObligatorio;
            long? idOtTareaRealizacion = ot.IdOtTareaRealizacion;
            bool? zonaObligatoria = ot.ZonaObligatoria;
            bool? zonaObligatoriaCerFinCum = ot.ZonaObligatoriaCerFinCum;

            // Each local is assigned to the property of the same meaning. Any new column needs a
            // line here and a matching line in ToObject, or its value is lost on one side of the
            // round trip.
            OTDAO otDAO = new OTDAO()
            {
                IdApp = idApp,
                Id = id,
                IdAppSesionBloq = idAppSesionBloq,
                Asunto = asunto,
                IdSolicitudTipo = idSolicitudTipo,
                IdPrioridad = idPrioridad,
                IdEstadoOT = idEstadoOT,
                IdOTSubestado = idSubesatado,
                NombreProveedor = nombreProveedor,
                ComentariosTecnico = comentariosTecnicos,
                Observaciones = observaciones,
                IdGrupoGestor = idGrupoGestos,
                NombreGrupoGestor = nombreGrupoGestor,
                IdUsuarioGestorResponsable = idUsuarioGestorResponsable,
                NombreUsuarioGestorResponsable = nombreUsuarioGestorRespoonsable,
                IdGrupoTecnicos = idGrupoTecnicos,
                NombreGrupoTecnicos = nombreGrupoTecnicos,
                IdUsuarioResponsableGrupoTecnicos = idUsuarioResponsableGrupoTecnicos,
                NombreUsuarioResponsableGrupoTecnicos = nombreUsuarioResponsableGrupoTecnicos,
                IdTecnicoResponsable = idTecnicoResponsable,
                NombreTecnicoResponsable = nombreTecnicoResponsable,
                FechaBajaTecnicoResponsable = fechaBajaTecnicoResponsable,
                IdUsuarioTecnicoResponsable = idUsuarioTecnicoResponsable,
                NombreUsuarioTecnicoResponsable = nombreUsuarioTecnicoResponsable,
                SiglasUsuarioTecnicoResponsable = siglasUsuarioTecnicoResponsable,
                IdEspacio = idEspacio,
                NombreEspacio = nombreEspacio,
                NombreRecursivoEspacio = nombreRecursivoEspacio,
                ReferenciaEspacio = referenciaEspacio,
                ReferenciaRecursivaEspacio = referenciaRecursivaEspacio,
                NombreIdentificadorEspacio = nombreIdentificadorEspacio,
                NombreContacto = nombreContacto,
                TelefonoContacto = telefonoContacto,
                EmailContacto = emailContacto,
                IdFamilia = idFamilia,
                NombreFamilia = nombreFamilia,
                NombreRecursivoFamilia = nombreRecursivoFamilia,
                FechaCreacion = fechaCreacion,
                FechaInicioPrevista = fechaInicioPrev,
                FechaFinPrevista = fechaFinPrev,
                FechaInicioReal = fechaInicioReal,
                FechaFinReal = fechaFinReal,
                AnsFechaFin = ansFechaFin,
                IdGama = idGama,
                NombreGama = nombreGama,
                EjeOtAntesFechaIni = ejeOtAntesFechaIni,
                Periodicidad = periodicidad,
                HorasPeriodicidad = horasPeriodicidad,
                IdPeriodo = idPeriodo,
                NombreTipoGama = nombreTipoGama,
                CoordenadaXFinalizacion = coordinatesXFinlz,
                CoordenadaYFinalizacion = coordinatesYFinlz,
                ComentariosResponsable = comentariosResponsable,
                IdServicioTipo = idServicioTipo,
                NombreServicioTipo = nombreServicioTipo,
                ComentariosGestor = comentariosGestor,
                IdZona = idZona,
                NombreZona = nombreZona,
                NombreIdentificadorZona = nombreIdentificador,
                Rutinaria = rutinaria,
                AsociarObjetoObligatorio = asociarObjetoObligatorio,
                PermiteCrearTareas = permiteCrearTareas,
                PendienteSinc = pendienteSinc,
                Timestamp = timestamp,
                ErrorSinc = errorSinc,
                MensajeErrorSinc = mensajeError,
                DiasToleranciaPeriodo = desdeToleranciaPeriodo,
                IdEstadoFinalizacionOT = idEstadoFinalizacionOT,
                NombreEstadoFinalizacionOT = nombreEstadoFinalizacionOT,
                IdTipoMovimiento = idTipoMovimiento,
                NombreTipoMovimiento = nombreTipoMovimiento,
                IdSubtipoMovimiento = idSubtipoMovimiento,
                NombreSubtipoMovimiento = nombreSubtipoMovimiento,
                CodigoDivisa = codigoDivisa,
                MotivoParadaObligatorio = motivoParadaObligatorio,
                ObligadoAdjuntarDocumentoFinalizar = obligadoAdjuntarDocumentoFinalizar,
                ObligadoAdjuntarDocumentoCerrarCumplimentar = obligadoAdjuntarDocumentoCerrarCumplimentar,
                DescripcionObligatoria = descripcionObligatoria,
                IdTipoDocumentoDefecto = idTipoDocumentoDefecto,
                EstadoRealizacionObligatorio = estadoRealizacionObligatorio,
                ValorLecturaObligatorio = valorLecturaObligatorio,
                ObservacionesObligatorias = observacionesObligatorias,
                EstadoFinalizacionObligatorioGenerico = estadoFinObligatorioGenerico,
                MotivoFinalizacionObligatorioGenerico = motivoFinObligatorioGenerico,
                FinalizarOtToleranciaAns = finalizarOtToleranciaAns,
                FinalizarOtEstadoFinalizacionObligatorio = finalizarOtEstadoFinalizacionObligatorio,
                FinalizarOtMotivoCambioEstadoObligatorio = finalizarOtMotivoCambioEstadoObligatorio,
                FinalizarOtTareasNRI = finalizarOtTareasNRI,
                FinalizarOtTareasNRIEstFinalizacionObligatorio = finalizarOtTareasNRIEstFinalizacionObligatorio,
                FinalizarOtTareasNRIMotivoCambioEstadoObligatorio = finalizarOtTareasNRIMotivoCambioEstadoObligatorio,
                NoPermitirFinalizarOt = noPermitirFinalizarOt,
                CerrarOtTareasNRI = cerrarOtTareasNRI,
                CerrarOtTareasNRIEstFinalizacionObligatorio = cerrarOtTareasNRIEstFinalizacionObligatorio,
                CerrarOtTareasNRIMotivoCambioEstadoObligatorio = cerrarOtTareasNRIMotivoCambioEstadoObligatorio,
                ObservacionesTareaObligatorias = observacionesTareasObligatorias,
                ObservacionesObligatoriasEstadoIncorrecto = observacionesObligatoriasEstadoIncorrecto,
                TipoServicioObligatorio = tipoServicioObligatorio,
                ComentarioTecnicosObligatorio = comentarioTecnicosObligatorio,
                IdOtTareaRealizacion = idOtTareaRealizacion,
                ZonaObligatoria = zonaObligatoria,
                ZonaObligatoriaCerFinCum = zonaObligatoriaCerFinCum
            };
            // The returned row is not saved by Parse; only the IdApp lookup above touches the
            // database.
            return otDAO;
        }

        /// <summary>
        /// Rebuilds a domain OT from this row. Catalog ids are resolved through their BaseDatos
        /// classes, the normalized dates are converted back, TotalHoras is computed, and related
        /// objects and operations are always loaded. When simplificado is false, documents, gama
        /// documents, tasks, traces, technician hour records, materials and free attributes are
        /// also queried. Every related query is skipped when Id is null, and an empty list is
        /// attached instead.
        /// </summary>
        public OT ToObject(bool simplificado)
        {
            // These four repositories are created on every call and used only to resolve catalog
            // ids. A missing id skips its query entirely.
            BaseDatosSolicitudTipo bdSolicitudTipo = new BaseDatosSolicitudTipo();
            BaseDatosEstadoOT bdEstadoOT = new BaseDatosEstadoOT();
            BaseDatosPrioridad bdPrioridad = new BaseDatosPrioridad();
            BaseDatosOtSubestado bdOtSubestado = new BaseDatosOtSubestado();
            long? id = Id;
            long? idApp = IdApp;
            long? idAppSesionBloq = IdAppSesionBloq;
            string asunto = Asunto;
            // Both identifiers stay null unless the matching list below is non-empty. The model
            // receives null for an OT with no objects or no operations.
            string nombreIdentificadorObjetoOT = null;
            string nombreIdentificadorObjetoAplicaA = null;
            // The cast to long is only reached after the null check. A null IdSolicitudTipo sets
            // solicitudTipo to null without any database access.
            SolicitudTipo solicitudTipo = IdSolicitudTipo == null ? null : bdSolicitudTipo.Obtener((long)IdSolicitudTipo);
            EstadoOT estadoOT = IdEstadoOT == null ? null : bdEstadoOT.Obtener((long)IdEstadoOT);
            Prioridad prioridad = IdPrioridad == null ? null : bdPrioridad.Obtener((long)IdPrioridad);
            OTSubestado otSubestado = IdOTSubestado == null ? null : bdOtSubestado.Obtener((long)IdOTSubestado);
            string nombreProveedor = NombreProveedor;
            string comentariosTecnico = ComentariosTecnico;
            string observaciones = Observaciones;
            string idGrupoGestor = IdGrupoGestor;
            string nombreGrupoGestor = NombreGrupoGestor;
            string idUsuarioGestorResponsable = IdUsuarioGestorResponsable;
            string nombreUsuarioGestorResponsable = NombreUsuarioGestorResponsable;
            long? idGrupoTecnicos = IdGrupoTecnicos;
            string nombreGrupoTecnicos = NombreGrupoTecnicos;
            long? idUsuarioResponsableGrupoTecnicos = IdUsuarioResponsableGrupoTecnicos;
            string nombreUsuarioResponsableGrupoTecnicos = NombreUsuarioResponsableGrupoTecnicos;
            long? idTecnicoResponsable = IdTecnicoResponsable;
            string nombreTecnicoResponsable = NombreTecnicoResponsable;
            DateTime? fechaBajaTecnicoResponsable = FechaBajaTecnicoResponsable;
            long? idUsuarioTecnicoResponsable = IdUsuarioTecnicoResponsable;
            string nombreUsuarioTecnicoResponsable = NombreUsuarioTecnicoResponsable;
            string siglasUsuarioTecnicoResponsable = SiglasUsuarioTecnicoResponsable;
            long? idEspacio = IdEspacio;
            string nombreEspacio = NombreEspacio;
            string nombreRecursivoEspacio = NombreRecursivoEspacio;
            string referenciaEspacio = ReferenciaEspacio;
            string referenciaRecursivaEspacio = ReferenciaRecursivaEspacio;
            string nombreIdentificadorEspacio = NombreIdentificadorEspacio;
            string nombreContacto = NombreContacto;
            string telefonoContacto = TelefonoContacto;
            string emailContacto = EmailContacto;
            long? idFamilia = IdFamilia;
            string nombreFamilia = NombreFamilia;
            string nombreRecursivoFamilia = NombreRecursivoFamilia;
            // ObtenerFechaLocal mirrors NormalizarFecha in Parse and is applied to the same six
            // dates. FechaBajaTecnicoResponsable and Timestamp are left out of this conversion.
            DateTime? fechaCreacion = UtilidadesPersistencia.ObtenerFechaLocal(FechaCreacion);
            DateTime? fechaInicioPrev = UtilidadesPersistencia.ObtenerFechaLocal(FechaInicioPrevista);
            DateTime? fechaFinPrev = UtilidadesPersistencia.ObtenerFechaLocal(FechaFinPrevista);
            DateTime? fechaInicioReal = UtilidadesPersistencia.ObtenerFechaLocal(FechaInicioReal);
            DateTime? fechaFinReal = UtilidadesPersistencia.ObtenerFechaLocal(FechaFinReal);
            DateTime? ansFechaFin = UtilidadesPersistencia.ObtenerFechaLocal(AnsFechaFin);
            long? idGama = IdGama;
            string nombreGama = NombreGama;
            bool? ejeOtAntesFechaIni = EjeOtAntesFechaIni;
            string periodicidad = Periodicidad;
            long? horasPeriodicidad = HorasPeriodicidad;
            long? idPeriodo = IdPeriodo;
            string nombreTipoGama = NombreTipoGama;
            double? coordinatesXFinlz = CoordenadaXFinalizacion;
            double? coordinatesYFinlz = CoordenadaYFinalizacion;
            string comentariosResponsable = ComentariosResponsable;
            long? idServicioTipo = IdServicioTipo;
            string nombreServicioTipo = NombreServicioTipo;
            string comentariosGestor = ComentariosGestor;
            long? idZona = IdZona;
            string nombreZona = NombreZona;
            string nombreIdentificadorZona = NombreIdentificadorZona;
            // A stored null becomes false here, so the model never sees an unset Rutinaria from
            // this path.
            bool rutinaria = Rutinaria.GetValueOrDefault();
            bool? asociarObjetoObligatorio = AsociarObjetoObligatorio;
            bool permiteCrearTareas = PermiteCrearTareas;
            bool pendienteSinc = PendienteSinc;
            DateTime? timestamp = Timestamp;
            bool errorSinc = ErrorSinc;
            string mensajeError = MensajeErrorSinc;
            // Asignable has no column in this table, and this method sets it to true for every OT
            // it builds.
            bool asignable = true;
            long? desdeToleranciaPeriodo = DiasToleranciaPeriodo;
            long? idEstadoFinalizacionOT = IdEstadoFinalizacionOT;
            string nombreEstadoFinalizacionOT = NombreEstadoFinalizacionOT;
            long? idTipoMovimiento = IdTipoMovimiento;
            string nombreTipoMovimiento = NombreTipoMovimiento;
            long? idSubtipoMovimiento = IdSubtipoMovimiento;
            string nombreSubtipoMovimiento = NombreSubtipoMovimiento;
            string codigoDivisa = CodigoDivisa;
            // A row without an Id gets a null TotalHoras, not zero. Otherwise the total comes from
            // BaseDatosOTRegistrosHorasTecnicos for this id, and the query runs even when
            // simplificado is true.
            double? totalHoras = id == null ? null : new BaseDatosOTRegistrosHorasTecnicos().ObtenerTotalHorasOT((long)id);
            bool? motivoParadaObligatorio = MotivoParadaObligatorio;
            bool? obligadoAdjuntarDocumentoFinalizar = ObligadoAdjuntarDocumentoFinalizar;
            bool? obligadoAdjuntarDocumentoCerrarCumplimentar = ObligadoAdjuntarDocumentoCerrarCumplimentar;
            bool? descripcionObligatoria = DescripcionObligatoria;
            long? idTipoDocumentoDefecto = IdTipoDocumentoDefecto;
            bool? estadoRealizacionObligatorio = EstadoRealizacionObligatorio;
            bool? valorLecturaObligatorio = ValorLecturaObligatorio;
            bool? observacionesObligatorias = ObservacionesObligatorias;
            bool? estadoFinObligatorioGenerico = EstadoFinalizacionObligatorioGenerico;
            bool? motivoFinObligatorioGenerico = MotivoFinalizacionObligatorioGenerico;
            bool? finalizarOtToleranciaAns = FinalizarOtToleranciaAns;
            bool? finalizarOtEstadoFinalizacionObligatorio = FinalizarOtEstadoFinalizacionObligatorio;
            bool? finalizarOtMotivoCambioEstadoObligatorio = FinalizarOtMotivoCambioEstadoObligatorio;
            bool? finalizarOtTareasNRI = FinalizarOtTareasNRI;
            bool? finalizarOtTareasNRIEstFinalizacionObligatorio = FinalizarOtTareasNRIEstFinalizacionObligatorio;
            bool? finalizarOtTareasNRIMotivoCambioEstadoObligatorio = FinalizarOtTareasNRIMotivoCambioEstadoObligatorio;
            bool? noPermitirFinalizarOt = NoPermitirFinalizarOt;
            bool? cerrarOtTareasNRI = CerrarOtTareasNRI;
            bool? cerrarOtTareasNRIEstFinalizacionObligatorio = CerrarOtTareasNRIEstFinalizacionObligatorio;
            bool? cerrarOtTareasNRIMotivoCambioEstadoObligatorio = CerrarOtTareasNRIMotivoCambioEstadoObligatorio;
            bool? observacionesTareaObligatorias = ObservacionesTareaObligatorias;
            bool? observacionesObligatoriasEstadoIncorrecto = ObservacionesObligatoriasEstadoIncorrecto;
            bool? tipoServicioObligatorio = TipoServicioObligatorio;
            bool? comentarioTecnicosObligatorio = ComentarioTecnicosObligatorio;
            long? idOtTareaRealizacion = IdOtTareaRealizacion;
            bool? zonaObligatoria = ZonaObligatoria;
            bool? zonaObligatoriaCerFinCum = ZonaObligatoriaCerFinCum;

            // Objects and operations are loaded whatever simplificado says, because the two
            // display identifiers below depend on them. With a null Id both lists are empty and no
            // query is made.
            List<Objeto> listaOTObjetos = id == null ? new List<Objeto>() : new BaseDatosOTObjeto().ObtenerObjetosDeOT((long)id);
            List<OTOperacion> listaOperaciones = id == null ? new List<OTOperacion>() : new BaseDatosOTOperacion().ObtenerOperacionesDeOT((long)id);

            // The null test covers a repository that returns null. In that case no identifier is
            // chosen, and OTObjetos is set to that null list.
            if (listaOTObjetos != null && listaOTObjetos.Count > 0)
            {
                // The object with the smallest Id provides the identifier, so the choice does not
                // depend on query order. For objects with Ids 7, 3 and 12, the one with Id 3 is
                // used.
                nombreIdentificadorObjetoOT = listaOTObjetos.OrderBy(objeto => objeto.Id).First().NombreIdentificador;
            }
            if (listaOperaciones != null && listaOperaciones.Count > 0)
            {
                // Operations are ordered by the object they apply to, and the first one's
                // NombreIdentificadorObjeto is used. For IdObjeto values 40, 9 and 9, OrderBy is
                // stable, so the first of the two operations with 9, in list order, supplies the
                // value.
                nombreIdentificadorObjetoAplicaA = listaOperaciones.OrderBy(operacion => operacion.IdObjeto).First().NombreIdentificadorObjeto;
            }

            // Members that Parse never stored come from here: NombreIdentificadorObjetoOT,
            // NombreIdentificadorObjetoAplicaA, Asignable, TotalHoras and the two lists. Rutinaria
            // is already a plain bool at this point.
            OT ot = new OT()
            {
                IdApp = idApp,
                Id = id,
                IdAppSesionBloq = idAppSesionBloq,
                Asunto = asunto,                
                NombreIdentificadorObjetoOT = nombreIdentificadorObjetoOT,
                NombreIdentificadorObjetoAplicaA = nombreIdentificadorObjetoAplicaA,
                SolicitudTipo = solicitudTipo,
                EstadoOT = estadoOT,
                OTSubestado = otSubestado,
                Prioridad = prioridad,
                NombreProveedor = nombreProveedor,
                ComentariosTecnico = comentariosTecnico,
                Observaciones = observaciones,
                IdGrupoGestor = idGrupoGestor,
                NombreGrupoGestor = nombreGrupoGestor,
                IdUsuarioGestorResponsable = idUsuarioGestorResponsable,
                NombreUsuarioGestorResponsable = nombreUsuarioGestorResponsable,
                IdGrupoTecnicos = idGrupoTecnicos,
                NombreGrupoTecnicos = nombreGrupoTecnicos,
                IdUsuarioResponsableGrupoTecnicos = idUsuarioResponsableGrupoTecnicos,
                NombreUsuarioResponsableGrupoTecnicos = nombreUsuarioResponsableGrupoTecnicos,
                IdTecnicoResponsable = idTecnicoResponsable,
                NombreTecnicoResponsable = nombreTecnicoResponsable,
                FechaBajaTecnicoResponsable = fechaBajaTecnicoResponsable,
                IdUsuarioTecnicoResponsable = idUsuarioTecnicoResponsable,
                NombreUsuarioTecnicoResponsable = nombreUsuarioTecnicoResponsable,
                SiglasUsuarioTecnicoResponsable = siglasUsuarioTecnicoResponsable,
                IdEspacio = idEspacio,
                NombreEspacio = nombreEspacio,
                NombreRecursivoEspacio = nombreRecursivoEspacio,
                ReferenciaEspacio = referenciaEspacio,
                ReferenciaRecursivaEspacio = referenciaRecursivaEspacio,
                NombreIdentificadorEspacio = nombreIdentificadorEspacio,
                NombreContacto = nombreContacto,
                TelefonoContacto = telefonoContacto,
                EmailContacto = emailContacto,
                IdFamilia = idFamilia,
                NombreFamilia = nombreFamilia,
                NombreRecursivoFamilia = nombreRecursivoFamilia,
                FechaCreacion = fechaCreacion,
                FechaInicioPrevista = fechaInicioPrev,
                FechaFinPrevista = fechaFinPrev,
                FechaInicioReal = fechaInicioReal,
                FechaFinReal = fechaFinReal,
                AnsFechaFin = ansFechaFin,
                IdGama = idGama,
                NombreGama = nombreGama,
                EjeOtAntesFechaIni = ejeOtAntesFechaIni,
                Periodicidad = periodicidad,
                HorasPeriodicidad = horasPeriodicidad,
                IdPeriodo = idPeriodo,
                NombreTipoGama = nombreTipoGama,
                CoordenadaXFinalizacion = coordinatesXFinlz,
                CoordenadaYFinalizacion = coordinatesYFinlz,
                ComentariosResponsable = comentariosResponsable,
                IdServicioTipo = idServicioTipo,
                NombreServicioTipo = nombreServicioTipo,
                ComentariosGestor = comentariosGestor,
                IdZona = idZona,
                NombreZona = nombreZona,
                NombreIdentificadorZona = nombreIdentificadorZona,
                Rutinaria = rutinaria,
                AsociarObjetoObligatorio = asociarObjetoObligatorio,
                PermiteCrearTareas = permiteCrearTareas,
                PendienteSinc = pendienteSinc,
                Timestamp = timestamp,
                ErrorSinc = errorSinc,
                MensajeErrorSinc = mensajeError,
                Asignable = asignable,
                DiasToleranciaPeriodo = desdeToleranciaPeriodo,
                IdEstadoFinalizacionOT = idEstadoFinalizacionOT,
                NombreEstadoFinalizacionOT = nombreEstadoFinalizacionOT,
                IdTipoMovimiento = idTipoMovimiento,
                NombreTipoMovimiento = nombreTipoMovimiento,
                IdSubtipoMovimiento = idSubtipoMovimiento,
                NombreSubtipoMovimiento = nombreSubtipoMovimiento,
                CodigoDivisa = codigoDivisa,
                TotalHoras = totalHoras,
                MotivoParadaObligatorio = motivoParadaObligatorio,
                ObligadoAdjuntarDocumentoFinalizar = obligadoAdjuntarDocumentoFinalizar,
                ObligadoAdjuntarDocumentoCerrarCumplimentar = obligadoAdjuntarDocumentoCerrarCumplimentar,
                DescripcionObligatoria = descripcionObligatoria,
                IdTipoDocumentoDefecto = idTipoDocumentoDefecto,
                EstadoRealizacionObligatorio = estadoRealizacionObligatorio,
                ValorLecturaObligatorio = valorLecturaObligatorio,
                ObservacionesObligatorias = observacionesObligatorias,
                EstadoFinalizacionObligatorioGenerico = estadoFinObligatorioGenerico,
                MotivoFinalizacionObligatorioGenerico = motivoFinObligatorioGenerico,
                FinalizarOtToleranciaAns = finalizarOtToleranciaAns,
                FinalizarOtEstadoFinalizacionObligatorio = finalizarOtEstadoFinalizacionObligatorio,
                FinalizarOtMotivoCambioEstadoObligatorio = finalizarOtMotivoCambioEstadoObligatorio,
                FinalizarOtTareasNRI = finalizarOtTareasNRI,
                FinalizarOtTareasNRIEstFinalizacionObligatorio = finalizarOtTareasNRIEstFinalizacionObligatorio,
                FinalizarOtTareasNRIMotivoCambioEstadoObligatorio = finalizarOtTareasNRIMotivoCambioEstadoObligatorio,
                NoPermitirFinalizarOt = noPermitirFinalizarOt,
                CerrarOtTareasNRI = cerrarOtTareasNRI,
                CerrarOtTareasNRIEstFinalizacionObligatorio = cerrarOtTareasNRIEstFinalizacionObligatorio,
                CerrarOtTareasNRIMotivoCambioEstadoObligatorio = cerrarOtTareasNRIMotivoCambioEstadoObligatorio,
                ObservacionesTareaObligatorias = observacionesTareaObligatorias,
                ObservacionesObligatoriasEstadoRealizacionIncorrecto = observacionesObligatoriasEstadoIncorrecto,
                TipoServicioObligatorio = tipoServicioObligatorio,
                ComentarioTecnicosObligatorio = comentarioTecnicosObligatorio,
                IdOtTareaRealizacion = idOtTareaRealizacion,
                ZonaObligatoria = zonaObligatoria, 
                ZonaObligatoriaCerFinCum = zonaObligatoriaCerFinCum,
                OTObjetos = listaOTObjetos,
                OTOperaciones = listaOperaciones
            };

            // A simplified OT skips seven further queries, and its Documentos, DocumentosGama,
            // OTTareas, OTTrazas, OTRegistrosHorasTecnicos, OTMateriales and AtributosLibres are
            // left as the OT constructor sets them.
            if (!simplificado)
            {
                // New repository instances are created for the full load, including a second
                // BaseDatosHorasTecnicos-style instance separate from the one used for TotalHoras.
                BaseDatosOT bdOT = new BaseDatosOT();
                BaseDatosOTTarea bdOTTarea = new BaseDatosOTTarea();
                BaseDatosOTTraza bdOTTraza = new BaseDatosOTTraza();
                BaseDatosOTRegistrosHorasTecnicos bdOTRegistrosHorasTec = new BaseDatosOTRegistrosHorasTecnicos();
                BaseDatosOTMaterial bdOTMaterial = new BaseDatosOTMaterial();
                BaseDatosAtributoLibre bdAtributoLibre = new BaseDatosAtributoLibre();
                // ot.Id holds the same value as the local id. Each list falls back to an empty
                // list when it is null, so callers of the full form get an empty collection
                // instead of a skipped query.
                List<Documento> documentos = ot.Id == null ? new List<Documento>() : bdOT.ObtenerDocumentosDeOT((long)ot.Id);
                List<Documento> documentosGama = ot.Id == null ? new List<Documento>() : bdOT.ObtenerDocumentosGamaDeOT((long)ot.Id);
                List<OTTarea> listaOTTareas = ot.Id == null ? new List<OTTarea>() : bdOTTarea.ObtenerTareasDeOT((long)ot.Id);
                List<OTTraza> listaOTTrazas = ot.Id == null ? new List<OTTraza>() : bdOTTraza.ObtenerTrazasDeOT((long)ot.Id);
                List<OTRegistroHorasTecnico> listaOTRegistrosTec = ot.Id == null ? new List<OTRegistroHorasTecnico>() : bdOTRegistrosHorasTec.ObtenerRegistroHorasTecnicoDeOT((long)ot.Id);
                List<OTMaterial> listaOTMateriales = ot.Id == null ? new List<OTMaterial>() : bdOTMaterial.ObtenerMaterialesDeOT((long)ot.Id);
                // Free attributes are looked up by this OT's id together with the entity name
                // "OT". A different string would fetch attributes registered for another entity.
                List<AtributoLibre> atributosLibres = ot.Id == null ? new List<AtributoLibre>() : bdAtributoLibre.ObtenerIdAppPorEntidadYRegistro((long)ot.Id, "OT");
                // The loaded lists are attached only after the OT exists, so the simplified and
                // full paths share one initializer.
                ot.Documentos = documentos;
                ot.DocumentosGama = documentosGama;
                ot.OTTareas = listaOTTareas;
                ot.OTTrazas = listaOTTrazas;
                ot.OTRegistrosHorasTecnicos = listaOTRegistrosTec;
                ot.OTMateriales = listaOTMateriales;
                ot.AtributosLibres = atributosLibres;
            }

            // With simplificado true, the returned OT still carries objects, operations and
            // TotalHoras, but none of the collections loaded in the block above.
            return ot;
        }
    }
}
