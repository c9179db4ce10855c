/*
 * Data holder for one trace entry of an OT: trace type, OT state, user, movement and effect dates,
 * subtype text and observations. EnLocal is true when IdApp is set.
 */
namespace RenleZa.Nucleo.Modelo.ot2;

public class OTTraza
{
    public long? Id { get; set; }
    public long? IdOT { get; set; }

    public TrazaTipo TrazaTipo { get; set; }
    public EstadoOT EstadoOT { get; set; }
    public long? IdUsuario { get; set; }
    public string NombreUsuario { get; set; }
    public DateTime? FechaMovimiento { get; set; }
    public DateTime? FechaEfecto { get; set; }
    public string Subtipo { get; set; }

    public string Observaciones { get; set; }

    public long? IdApp { get; set; }

    public bool EnLocal { get { return IdApp != null; } }
}
