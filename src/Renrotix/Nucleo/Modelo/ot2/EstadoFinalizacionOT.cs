/*
 * Data holder for an OT finalization state; EnLocal is true whenever IdApp is set.
 */
using RenleZa.Recursos.Diccionario;

namespace RenleZa.Nucleo.Modelo.ot2;

public class EstadoFinalizacionOT
{
    public long? Id { get; set; }
    public string Nombre { get; set; }
    public string Descripcion { get; set; }
    public long? IdApp { get; set; }

    public bool EnLocal { get { return IdApp != null; } }
}
