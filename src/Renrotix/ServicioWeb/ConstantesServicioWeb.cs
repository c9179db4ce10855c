/*
 * Central table of relative REST routes and server error codes for the web service classes. Each
 * route is built once by concatenating onto an earlier field, grouped by module under the common
 * "appRest" root. Callers prepend the server address plus "/", as ServicioWebEspacio does. The
 * error codes are plain string values, not routes.
 */
namespace Renrotix.ServicioWeb;

public static class ConstantesServicioWeb
{
    #region PATH
    
    /// <summary>
    /// Static initializers run in textual order, so every route must be declared below the field it
    /// builds on. If this line moved down, later fields would read null and PATH_GENERICOS, for
    /// example, would become just "/genericos". Reassigning a field at runtime does not rebuild
    /// routes already computed from it.
    /// </summary>
    public static string PATH_GENERAL = "appRest";
    public static string PATH_GENERICOS = PATH_GENERAL + "/genericos";
    public static string PATH_CONSTANTE = PATH_GENERICOS + "/constante";
    public static string PATH_USUARIO = PATH_GENERICOS + "/usuario";
    public static string PATH_OBTENER_DATOS_TABLAS = PATH_GENERICOS + "/obtenerDatosTablas";
    public static string PATH_REGISTRAR_IDENTIFICADOR_PUSH = PATH_GENERICOS + "/registrarIdentificadorNotificacionAppSesion";
    public static string PATH_NOTIFICACIONES = PATH_GENERICOS + "/obtenerNotificaciones";
    public static string PATH_NOTIFICACION_APP_RECIBIDA = PATH_GENERICOS + "/notificacionApp";

    /// <summary>
    /// Spells out "/genericos" again instead of using PATH_GENERICOS, which gives
    /// "appRest/genericos/v2" and then "appRest/genericos/v2/usuario".
    /// </summary>
    public static string PATH_GENERICOS_V2 = PATH_GENERAL + "/genericos/v2";
    public static string PATH_USUARIO_V2 = PATH_GENERICOS_V2 + "/usuario";

    public static string PATH_TRANSVERSALES = PATH_GENERAL + "/transversales";

    public static string PATH_NUCLEO = PATH_TRANSVERSALES + "/nucleo";
    public static string PATH_NUCLEO_V2 = PATH_TRANSVERSALES + "/nucleo/v2";
    public static string PATH_CLASIFICACION_FUNCIONAL = PATH_NUCLEO + "/dependenciaFuncional";
    public static string PATH_DOCUMENTO = PATH_NUCLEO + "/documento";
    public static string PATH_TIPOS_DOCUMENTO = PATH_NUCLEO + "/tiposDocumento";
    /// <summary>
    /// The three v2 routes resolve under "appRest/transversales/nucleo/v2", e.g.
    /// "appRest/transversales/nucleo/v2/tiposDato".
    /// </summary>
    public static string PATH_TIPOS_DATO_SENCILLOS = PATH_NUCLEO_V2 + "/tiposDatoSencillos";
    public static string PATH_TIPOS_DATO = PATH_NUCLEO_V2 + "/tiposDato";
    public static string PATH_VALORES_TIPO_DATO = PATH_NUCLEO_V2 + "/valoresTipoDato";

    public static string PATH_GINVENTARIO = PATH_TRANSVERSALES + "/ginventario";
    public static string PATH_FAMILIA = PATH_GINVENTARIO + "/familia";
    public static string PATH_MATERIAL = PATH_GINVENTARIO + "/material";
    /// <summary>
    /// Distinct from PATH_OBJETO below, which resolves to "appRest/appOt2/objeto" rather than under
    /// the inventory module.
    /// </summary>
    public static string PATH_OBTENER_OBJETO = PATH_GINVENTARIO + "/objeto";

    public static string PATH_GESPACIOS = PATH_TRANSVERSALES + "/gespacios";
    public static string PATH_ESPACIOS = PATH_GESPACIOS + "/espacio";
    public static string PATH_ZONA = PATH_GESPACIOS + "/zona";

    public static string PATH_GMANTENIMIENTO = PATH_TRANSVERSALES + "/gmantenimiento";
    public static string PATH_TIPO_HORA = PATH_GMANTENIMIENTO + "/tipoHora";
    public static string PATH_SOLICITUD = PATH_GMANTENIMIENTO + "/solicitud";
    public static string PATH_TIPO_SERVICIO = PATH_GMANTENIMIENTO + "/tipoServicio";
    
    #endregion
    #region CODIGOS_ERROR_WS
    /// <summary>
    /// Unlike the routes, these values take no prefix and are used as whole strings.
    /// </summary>
    public static string CODIGO_WS_ERROR_PASSWORD_CADUCADA = "WS_ERROR_PASSWORD_CADUCADA";
    public static string CODIGO_WS_ERROR_PASSWORD_INCORRECTO = "WS_ERROR_PASSWORD_INCORRECTO";
    public static string CODIGO_WS_ERROR_SESION_NO_EXISTE = "WS_ERROR_SESION_NO_EXISTE";
    public static string CODIGO_WS_ERROR_PASSWORD_CAMBIADA = "WS_ERROR_PASSWORD_CAMBIADA";
    public static string CODIGO_WS_ERROR_VERSION_DESACTUALIZADA = "WS_ERROR_VERSION_DESACTUALIZADA";
    public static string CODIGO_WS_ERROR_OT_NO_PERMITE_INICIAR = "WS_ERROR_OT_NO_PERMITE_INICIAR";
    public static string CODIGO_WS_ERROR_TFA_NECESARIO = "WS_ERROR_TFA_NECESARIO";

    #endregion

    /// <summary>
    /// Routes below resolve under "appRest/appOt2" or, for the v2 ones, "appRest/appOt2/v2", so
    /// PATH_OT_V2 is "appRest/appOt2/v2/ot".
    /// </summary>
    public static string PATH_APP_OT = PATH_GENERAL + "/appOt2";
    public static string PATH_APP_OT_V2 = PATH_APP_OT + "/v2";
    public static string PATH_OT = PATH_APP_OT + "/ot";
    public static string PATH_OT_V2 = PATH_APP_OT_V2 + "/ot";
    public static string PATH_PRIORIDAD = PATH_APP_OT + "/tipoPrioridadAns";
    public static string PATH_SOLICITUD_TIPO = PATH_APP_OT + "/solicitudTipo";
    public static string PATH_TAREA_REALIZACION = PATH_APP_OT + "/otTareaRealizacion";
    public static string PATH_OBJETO = PATH_APP_OT + "/objeto";
    public static string PATH_OPERARIO = PATH_APP_OT + "/operario";
    public static string PATH_ESTADO_FINALIZACION_OT = PATH_APP_OT + "/estadoFinalizacionOt";
    public static string PATH_OT_SUBESTADO = PATH_APP_OT_V2 + "/obtenerOtSubestado";

}
