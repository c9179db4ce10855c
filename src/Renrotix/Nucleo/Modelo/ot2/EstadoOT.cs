/*
 * Data holder for an OT state, with fixed ids for the known states and a display name obtained by
 * translating TagNombre rather than Nombre.
 */
using RenleZa.Recursos.Diccionario;

namespace RenleZa.Nucleo.Modelo.ot2;

public class EstadoOT
{
    public const long id_estado_pendiente = 1;
    public const long id_estado_ejecucion = 2;
    public const long id_estado_parada = 3;
    public const long id_estado_finalizada = 4;
    public const long id_estado_anulada = 5;
    public const long id_estado_cerrada = 6;
    public const long id_estado_elaboracion = 7;
    public const long id_estado_cumplimentada = 8;
    public long? Id { get; set; }
    public string Nombre { get; set; }
    /// <summary>
    /// This is recomputed on every read through Traductor.Traducir, so it follows whatever
    /// TagNombre holds at that moment.
    /// </summary>
    public string NombreTraducido { get { return Traductor.Traducir(TagNombre); } }
    public string Descripcion { get; set; }
    public string TagNombre { get; set; }
    public long? IdApp { get; set; }

    public bool EnLocal { get { return IdApp != null; } }
}
