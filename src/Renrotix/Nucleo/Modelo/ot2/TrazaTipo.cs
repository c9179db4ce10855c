/*
 * Data holder for an OT trace type, with fixed ids for the known types. EnLocal is true when IdApp
 * is set.
 */
namespace RenleZa.Nucleo.Modelo.ot2;

public class TrazaTipo
{
    /// <summary>
    /// Ids 1 to 3, 10 to 13 and 16 to 19 are defined here; 4 to 9, 14 and 15 have no constant.
    /// </summary>
    public const long id_traza_tipo_cambio_estado = 1;
    public const long id_traza_tipo_gestion_flujo = 2;
    public const long id_traza_tipo_anotacion = 3;

    public const long id_traza_tipo_cambio_grupo_gestor = 10;
    public const long id_traza_tipo_cambio_responsable = 11;
    public const long id_traza_tipo_cambio_tecnico_app = 12;
    public const long id_traza_tipo_desbloquear_ot_web = 13;
    public const long id_traza_tipo_cambio_tecnico_web = 16;

    public const long id_traza_tipo_bloqueo_app = 17;

    public const long id_traza_tipo_desbloqueo_app = 18;

    public const long id_traza_tipo_cambio_estado_app = 19;

    public long? Id { get; set; }
    public string Nombre { get; set; }
    public string Descripcion { get; set; }
    public long? IdApp { get; set; }

    public bool EnLocal { get { return IdApp != null; } }
}
