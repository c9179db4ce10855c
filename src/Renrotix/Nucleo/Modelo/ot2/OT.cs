using RenleZa.Nucleo.Modelo.AtributosLibres;

namespace RenleZa.Nucleo.Modelo.ot2;

/// <summary>
/// A work order. The catalogue values (request type, priority, state, substate) are held as
/// objects; the rest follows the server's fields (OTJson) and the local row (OTDAO).
/// </summary>
public class OT
{
    public long? Id { get; set; }
    /// <summary>
    /// Id of the app session that holds the order on the server; null when no session holds it.
    /// </summary>
    public long? IdAppSesionBloq { get; set; }
    public bool AppSesionBloq { get { return IdAppSesionBloq.HasValue; } }
    public string Asunto { get; set; }
    /// <summary>
    /// Not stored: summed from the technicians' time records.
    /// </summary>
    public double? TotalHoras { get; set; }
    public string NombreIdentificadorObjetoAplicaA { get; set; }
    public string NombreIdentificadorObjetoOT { get; set; }

    public SolicitudTipo SolicitudTipo { get; set; }
    public Prioridad Prioridad { get; set; }
    public EstadoOT EstadoOT { get; set; }
    public OTSubestado OTSubestado { get; set; }

    public string NombreProveedor { get; set; }
    public string ComentariosTecnico { get; set; }
    public string Observaciones { get; set; }
    public string IdGrupoGestor { get; set; }
    public string NombreGrupoGestor { get; set; }
    public string IdUsuarioGestorResponsable { get; set; }
    public string NombreUsuarioGestorResponsable { get; set; }
    public long? IdGrupoTecnicos { get; set; }
    public string NombreGrupoTecnicos { get; set; }
    public long? IdUsuarioResponsableGrupoTecnicos { get; set; }
    public string NombreUsuarioResponsableGrupoTecnicos { get; set; }
    public long? IdTecnicoResponsable { get; set; }
    public string NombreTecnicoResponsable { get; set; }
    public DateTime? FechaBajaTecnicoResponsable { get; set; }
    public long? IdUsuarioTecnicoResponsable { get; set; }
    public string NombreUsuarioTecnicoResponsable { get; set; }
    public string SiglasUsuarioTecnicoResponsable { get; set; }

    public long? IdEspacio { get; set; }
    public string NombreEspacio { get; set; }
    public string NombreRecursivoEspacio { get; set; }
    public string ReferenciaEspacio { get; set; }
    public string ReferenciaRecursivaEspacio { get; set; }
    public string NombreIdentificadorEspacio { get; set; }
    public string NombreContacto { get; set; }
    public string TelefonoContacto { get; set; }
    public string EmailContacto { get; set; }
    public long? IdFamilia { get; set; }
    public string NombreFamilia { get; set; }
    public string NombreRecursivoFamilia { get; set; }

    public DateTime? FechaCreacion { get; set; }
    public DateTime? FechaInicioPrevista { get; set; }
    public DateTime? FechaFinPrevista { get; set; }
    public DateTime? FechaInicioReal { get; set; }
    public DateTime? FechaFinReal { get; set; }
    public DateTime? AnsFechaFin { get; set; }

    public long? IdGama { get; set; }
    public string NombreGama { get; set; }
    public bool? EjeOtAntesFechaIni { get; set; }
    public string Periodicidad { get; set; }
    public long? HorasPeriodicidad { get; set; }
    public long? IdPeriodo { get; set; }
    public string NombreTipoGama { get; set; }
    public double? CoordenadaXFinalizacion { get; set; }
    public double? CoordenadaYFinalizacion { get; set; }
    public string ComentariosResponsable { get; set; }
    public long? IdServicioTipo { get; set; }
    public string NombreServicioTipo { get; set; }
    public string ComentariosGestor { get; set; }
    public long? IdZona { get; set; }
    public string NombreZona { get; set; }
    public string NombreIdentificadorZona { get; set; }
    public bool Rutinaria { get; set; }
    public bool? AsociarObjetoObligatorio { get; set; }
    public bool PermiteCrearTareas { get; set; }
    public long? DiasToleranciaPeriodo { get; set; }
    public long? IdEstadoFinalizacionOT { get; set; }
    public string NombreEstadoFinalizacionOT { get; set; }
    public long? IdTipoMovimiento { get; set; }
    public string NombreTipoMovimiento { get; set; }
    public long? IdSubtipoMovimiento { get; set; }
    public string NombreSubtipoMovimiento { get; set; }
    public string CodigoDivisa { get; set; }

    /// <summary>
    /// Restrictions sent by the server that decide what the screens require before stopping,
    /// finishing or closing the order. Null means the server did not say.
    /// </summary>
    public bool? MotivoParadaObligatorio { get; set; }
    public bool? ObligadoAdjuntarDocumentoFinalizar { get; set; }
    public bool? ObligadoAdjuntarDocumentoCerrarCumplimentar { get; set; }
    public bool? DescripcionObligatoria { get; set; }
    public long? IdTipoDocumentoDefecto { get; set; }
    public bool? EstadoRealizacionObligatorio { get; set; }
    public bool? ValorLecturaObligatorio { get; set; }
    public bool? ObservacionesObligatorias { get; set; }
    public bool? FinalizarOtToleranciaAns { get; set; }
    public bool? FinalizarOtEstadoFinalizacionObligatorio { get; set; }
    public bool? FinalizarOtMotivoCambioEstadoObligatorio { get; set; }
    public bool? FinalizarOtTareasNRI { get; set; }
    public bool? NoPermitirFinalizarOt { get; set; }
    public bool? FinalizarOtTareasNRIEstFinalizacionObligatorio { get; set; }
    public bool? FinalizarOtTareasNRIMotivoCambioEstadoObligatorio { get; set; }
    public bool? CerrarOtTareasNRI { get; set; }
    public bool? CerrarOtTareasNRIEstFinalizacionObligatorio { get; set; }
    public bool? CerrarOtTareasNRIMotivoCambioEstadoObligatorio { get; set; }
    public bool? ObservacionesTareaObligatorias { get; set; }
    public bool? ObservacionesObligatoriasEstadoRealizacionIncorrecto { get; set; }
    public bool? EstadoFinalizacionObligatorioGenerico { get; set; }
    public bool? MotivoFinalizacionObligatorioGenerico { get; set; }
    public bool? TipoServicioObligatorio { get; set; }
    public long? IdOtTareaRealizacion { get; set; }
    public bool? ZonaObligatoria { get; set; }
    public bool? ZonaObligatoriaCerFinCum { get; set; }
    public bool? ComentarioTecnicosObligatorio { get; set; }

    /// <summary>
    /// Whether the user may take the order; an order read from the local database is always
    /// assignable.
    /// </summary>
    public bool Asignable { get; set; }
    public DateTime? Timestamp { get; set; }
    public bool PendienteSinc { get; set; }
    public bool ErrorSinc { get; set; }
    public string MensajeErrorSinc { get; set; }

    public List<Documento> Documentos { get; set; }
    public List<Documento> DocumentosGama { get; set; }
    public List<OTTarea> OTTareas { get; set; }
    public List<Objeto> OTObjetos { get; set; }
    public List<OTTraza> OTTrazas { get; set; }
    public List<OTOperacion> OTOperaciones { get; set; }
    public List<OTRegistroHorasTecnico> OTRegistrosHorasTecnicos { get; set; }
    public List<OTMaterial> OTMateriales { get; set; }
    public List<AtributoLibre> AtributosLibres { get; set; }

    /// <summary>
    /// Id in the local database; not null means the order is stored on the device.
    /// </summary>
    public long? IdApp { get; set; }

    public bool EnLocal { get { return IdApp != null; } }

    /// <summary>
    /// A copy to edit: the fields are copied and every list is a new list holding the same
    /// items, so adding to or removing from the copy's lists leaves this order's lists alone.
    /// </summary>
    public OT Clone()
    {
        OT ot = (OT)MemberwiseClone();
        ot.Documentos = Documentos?.ToList();
        ot.DocumentosGama = DocumentosGama?.ToList();
        ot.OTTareas = OTTareas?.ToList();
        ot.OTObjetos = OTObjetos?.ToList();
        ot.OTTrazas = OTTrazas?.ToList();
        ot.OTOperaciones = OTOperaciones?.ToList();
        ot.OTRegistrosHorasTecnicos = OTRegistrosHorasTecnicos?.ToList();
        ot.OTMateriales = OTMateriales?.ToList();
        ot.AtributosLibres = AtributosLibres?.ToList();
        return ot;
    }
}
