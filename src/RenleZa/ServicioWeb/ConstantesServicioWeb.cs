/*
 * Holds the relative REST paths and the server error-code strings used by the web-service clients.
 * Each path is built by interpolating a shorter parent path, so they nest as a tree under
 * PATH_GENERAL. For example, PATH_CONSTANTE becomes "appRest/genericos/constante" and PATH_OT_V2
 * becomes "appRest/appOt2/v2/ot". No path starts with a slash, so callers join it to the server
 * URL with one, as ServicioWebEspacio does.
 */
namespace RenleZa.ServicioWeb
{
    /// <summary>
    /// The fields are static strings rather than const because each one is built by string
    /// interpolation at type initialization.
    /// </summary>
    public static class ConstantesServicioWeb
    {
        /// <summary>
        /// Static initializers run in textual order, so each path may only use parents declared
        /// above it; a later one would still be null and give a broken path such as "/x". The
        /// values are computed once. Assigning a new PATH_GENERAL at runtime does not change the
        /// paths already derived from it. PATH_GENERICOS_V2 repeats the literal "genericos" instead
        /// of using PATH_GENERICOS, giving "appRest/genericos/v2".
        /// </summary>
        public static string
            PATH_GENERAL = "appRest",

            PATH_GENERICOS = $"{PATH_GENERAL}/genericos",
            PATH_CONSTANTE = $"{PATH_GENERICOS}/constante",
            PATH_USUARIO = $"{PATH_GENERICOS}/usuario",
            PATH_OBTENER_DATOS_TABLAS = $"{PATH_GENERICOS}/obtenerDatosTablas",
            PATH_REGISTRAR_IDENTIFICADOR_PUSH = $"{PATH_GENERICOS}/registrarIdentificadorNotificacionAppSesion",
            PATH_NOTIFICACIONES = $"{PATH_GENERICOS}/obtenerNotificaciones",
            PATH_NOTIFICACION_APP_RECIBIDA = $"{PATH_GENERICOS}/notificacionApp",

            PATH_GENERICOS_V2 = $"{PATH_GENERAL}/genericos/v2",
            PATH_USUARIO_V2 = $"{PATH_GENERICOS_V2}/usuario",




            PATH_TRANSVERSALES = $"{PATH_GENERAL}/transversales",
            
            PATH_NUCLEO = $"{PATH_TRANSVERSALES}/nucleo",
            PATH_CLASIFICACION_FUNCIONAL = $"{PATH_NUCLEO}/dependenciaFuncional",
            PATH_DOCUMENTO = $"{PATH_NUCLEO}/documento",
            PATH_TIPOS_DOCUMENTO = $"{PATH_NUCLEO}/tiposDocumento",

            PATH_GINVENTARIO = $"{PATH_TRANSVERSALES}/ginventario",
            PATH_FAMILIA = $"{PATH_GINVENTARIO}/familia",
            PATH_MATERIAL = $"{PATH_GINVENTARIO}/material",

            PATH_GESPACIOS = $"{PATH_TRANSVERSALES}/gespacios",
            PATH_ESPACIOS = $"{PATH_GESPACIOS}/espacio",
            PATH_ZONA = $"{PATH_GESPACIOS}/zona",

            PATH_GMANTENIMIENTO = $"{PATH_TRANSVERSALES}/gmantenimiento",
            PATH_TIPO_HORA = $"{PATH_GMANTENIMIENTO}/tipoHora",
            PATH_SOLICITUD = $"{PATH_GMANTENIMIENTO}/solicitud",
            PATH_TIPO_SERVICIO = $"{PATH_GMANTENIMIENTO}/tipoServicio",

            PATH_APP_SOLICITUD_2 = $"{PATH_GENERAL}/appSol2",
            PATH_SERVICIO = $"{PATH_APP_SOLICITUD_2}/servicio",
            PATH_SOLICITUD_SOLICITUDES_2 = $"{PATH_APP_SOLICITUD_2}/solicitud",
            PATH_QR = $"{PATH_APP_SOLICITUD_2}/qr";


        /// <summary>
        /// Error codes are text such as "WS_ERROR_TFA_NECESARIO", not numbers. They sit beside
        /// WebServiceException.Codigo, which reads a text "codigo" field from a response body.
        /// </summary>
        public static string
            CODIGO_WS_ERROR_PASSWORD_CADUCADA = "WS_ERROR_PASSWORD_CADUCADA",
            CODIGO_WS_ERROR_PASSWORD_INCORRECTO = "WS_ERROR_PASSWORD_INCORRECTO",
            CODIGO_WS_ERROR_SESION_NO_EXISTE = "WS_ERROR_SESION_NO_EXISTE",
            CODIGO_WS_ERROR_PASSWORD_CAMBIADA = "WS_ERROR_PASSWORD_CAMBIADA",
            CODIGO_WS_ERROR_VERSION_DESACTUALIZADA = "WS_ERROR_VERSION_DESACTUALIZADA",
            CODIGO_WS_ERROR_TFA_NECESARIO = "WS_ERROR_TFA_NECESARIO";

        /// <summary>
        /// Paths of the work-order module and of the v2 data-type catalogues. Declared after the
        /// paths above because they build on PATH_GENERAL, PATH_TRANSVERSALES and PATH_GINVENTARIO.
        /// </summary>
        public static string
            PATH_NUCLEO_V2 = $"{PATH_TRANSVERSALES}/nucleo/v2",
            PATH_TIPOS_DATO_SENCILLOS = $"{PATH_NUCLEO_V2}/tiposDatoSencillos",
            PATH_TIPOS_DATO = $"{PATH_NUCLEO_V2}/tiposDato",
            PATH_VALORES_TIPO_DATO = $"{PATH_NUCLEO_V2}/valoresTipoDato",
            PATH_OBTENER_OBJETO = $"{PATH_GINVENTARIO}/objeto",

            PATH_APP_OT = $"{PATH_GENERAL}/appOt2",
            PATH_APP_OT_V2 = $"{PATH_APP_OT}/v2",
            PATH_OT = $"{PATH_APP_OT}/ot",
            PATH_OT_V2 = $"{PATH_APP_OT_V2}/ot",
            PATH_PRIORIDAD = $"{PATH_APP_OT}/tipoPrioridadAns",
            PATH_SOLICITUD_TIPO = $"{PATH_APP_OT}/solicitudTipo",
            PATH_TAREA_REALIZACION = $"{PATH_APP_OT}/otTareaRealizacion",
            PATH_OBJETO = $"{PATH_APP_OT}/objeto",
            PATH_OPERARIO = $"{PATH_APP_OT}/operario",
            PATH_ESTADO_FINALIZACION_OT = $"{PATH_APP_OT}/estadoFinalizacionOt",
            PATH_OT_SUBESTADO = $"{PATH_APP_OT_V2}/obtenerOtSubestado";

        /// <summary>
        /// Kept in a separate block after the work-order paths, but it has the same "WS_ERROR_"
        /// text form as the codes above.
        /// </summary>
        public static string
            CODIGO_WS_ERROR_OT_NO_PERMITE_INICIAR = "WS_ERROR_OT_NO_PERMITE_INICIAR";
    }
}
