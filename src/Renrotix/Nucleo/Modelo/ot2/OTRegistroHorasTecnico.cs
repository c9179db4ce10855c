/*
 * Data holder for one hours entry of a technician on an OT: date, hour type, start and end times
 * and total minutes.
 */
namespace RenleZa.Nucleo.Modelo.ot2;

public class OTRegistroHorasTecnico
{
    public long? Id { get; set; }
    public long? IdOt { get; set; }
    public Operario Tecnico { get; set; }
    public DateTime? Fecha { get; set; }
    public TipoHora TipoHora { get; set; }
    public TimeSpan? HoraInicio { get; set; }
    public TimeSpan? HoraFin { get; set; }
    public double? TotalMinutos { get; set; }

    public long? IdApp { get; set; }

    public bool EnLocal { get { return IdApp != null; } }
    public bool PendienteSinc { get; set; }
    /// <summary>
    /// Starts as false, not null.
    /// </summary>
    public bool? EliminarDeServidor { get; set; } = false;
}
