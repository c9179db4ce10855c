/*
 * Holds only string constants, each the key text for one filter over an OT list. The class has no
 * instance state and no methods.
 */
namespace RenleZa.Nucleo.Modelo.ot2;

public class FiltroListaOT
{
    /// <summary>
    /// A single OT id and a set of OT ids use distinct keys, id_ot and id_ots.
    /// </summary>
    public const string filtro_id_ot = "id_ot";
    public const string filtro_id_ots = "id_ots";
    public const string filtro_categoria_solicitud = "categoria_solicitud";
    public const string filtro_tipo_ot = "tipo_ot";
    public const string filtro_asunto_observaciones = "asunto_observaciones";
    public const string filtro_comentario_tecnico = "comentario_tecnico";
    public const string filtro_estado_ot = "estado_ot";
    public const string filtro_prioridad = "prioridad";
    public const string filtro_id_espacio_zona = "id_espacio_zona";
    public const string filtro_nombre_referencia_espacio_zona = "nombre_referencia_espacio_zona";
    public const string filtro_id_zona = "id_zona";
    public const string filtro_nombre_referencia_zona = "nombre_referencia_zona";
    /// <summary>
    /// The planned date filter comes as a pair of keys, one for the lower bound and one for the
    /// upper bound.
    /// </summary>
    public const string filtro_fecha_prevista_desde = "fecha_prevista_desde";
    public const string filtro_fecha_prevista_hasta = "fecha_prevista_hasta";
    public const string filtro_nombre_tipo_servicio = "nombre_tipo_servicio";
    public const string filtro_usuario_tecnico_asignado = "usuario_tecnico_asignado";
    public const string filtro_nombre_grupo_tecnicos = "nombre_grupo_tecnicos";
    public const string filtro_nombre_familia = "nombre_familia";
    /// <summary>
    /// The key text is nombre_dependencia_funcional, which differs from the constant's name. Code
    /// that matches on the string must use that text.
    /// </summary>
    public const string filtro_nombre_clasificacion_funcional = "nombre_dependencia_funcional";
    public const string filtro_nombre_gama = "nombre_gama";
    public const string filtro_perioricidad_gama = "perioricidad_gama";
    public const string filtro_nombre_catalogo = "nombre_catalogo";
    public const string filtro_id_objeto = "id_objeto";
    public const string filtro_referencia_nombre_objeto = "referencia_nombre_objeto";
    public const string filtro_asignable = "asignable";
    public const string filtro_id_usuario = "id_usuario";
    public const string filtro_rutinaria = "rutinaria";
    /// <summary>
    /// These three constants carry the filtro_app_ prefix, but their key strings leave out app, for
    /// example fecha_predefinida.
    /// </summary>
    public const string filtro_app_fecha_predefinida = "fecha_predefinida";
    public const string filtro_app_error_sinc = "error_sinc";
    public const string filtro_app_pendiente_sinc = "pendiente_sinc";
}
