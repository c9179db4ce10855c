namespace RenleZa.Nucleo
{
    public class Constantes
    {

        #region Atributos libres
        /// <summary>
        /// These are flag values for free attributes, stored as the single letters S and N.
        /// </summary>
        public const string VALOR_TAG_SI = "S";
        public const string VALOR_TAG_NO = "N";
        #endregion
        #region Parámetros
        public static string NOMBRE_CONSTANTE_IMAGEN_CABECERA = "APP_SOL2.IMAGEN_CABECERA";

        public static string NOMBRE_CONSTANTE_IMAGEN_MENU_LATERAL = "APP_SOL2.IMAGEN_MENU_LATERAL";

        public static string NOMBRE_CONSTANTE_TAMANO_MAXIMO_FICHERO = "NUCLEO.GDOCUMENTAL.TAMANO_MAX_FICHERO_UPLOAD";

        public static string ONESIGNAL_APP_ID = "APP.ID_APP_ONESIGNAL";

        #region //Versiones de Renrotix
        /// <summary>
        /// The segments are zero-padded to two digits, such as "12.6.02". Version checks compare
        /// against these strings, so keep the same format.
        /// </summary>
        public static string VERSION_RENROTIX_12_6 = "12.6.00.00.00";
        public static string VERSION_RENROTIX_12_6_2 = "12.6.02.00.00";
        public static string VERSION_RENROTIX_12_6_06 = "12.6.06.00.00";
        #endregion

        #region Parámetros de la aplicación

        public static string NOMBRE_CONSTANTE_TEXTO_CONTACTO = "APP_SOL2.TEXTO_CONTACTO";

        public static string NOMBRE_CONSTANTE_CORREO_CONTACTO = "APP_SOL2.CORREO_CONTACTO";

        public static string NOMBRE_CONSTANTE_NUMERO_CONTACTO = "APP_SOL2.NUMERO_CONTACTO";

        public static string NOMBRE_CONSTANTE_MAX_SOLICITUDES_HISTORICO = "APP_SOL2.MAX_SOLICITUDES_HISTORICO";

        public static string NOMBRE_CONSTANTE_TIPO_SERVICIO_SOL_DIRECTA = "APP_SOL2.TIPO_SERVICIO_SOL_DIRECTA";

        public static string NOMBRE_CONSTANTE_ICONO_SOL_DIRECTA = "APP_SOL2.ICONO_SOL_DIRECTA";

        public static string NOMBRE_CONSTANTE_TAG_SOL_DIRECTA = "APP_SOL2.TAG_SOL_DIRECTA";

        public static string NOMBRE_CONSTANTE_ICONO_ATRAS = "APP_SOL2.ICONO_ATRAS";
        #endregion
        #endregion
        

        #region Tipos acción (receptor)
        public static string ACCION_ACTUALIZAR_NOTIFICACIONES_PUSH_STACK = "ACCIONACTUALIZARNOTIFICACIONESPUSHSTACK";
        #endregion

        #region FTNH
        /// <summary>
        /// These are functionality tokens that are checked against the list sent by the server,
        /// such as ListaTokenFuncionalidad.
        /// </summary>
        public static string TOKEN_FUNCIONALIDAD_ENVIAR_LOG_SERVIDOR = "ENVIARLOGSERVIDOR";


        #endregion

        #region LOGIN
        public static string TOKEN_LOGIN_V2 = "LOGINV2";
        #endregion

        #region Factor autenticación
        public static string OTP_BY_EMAIL = "OTP_BY_EMAIL";
        public static string TOTP_BY_AUTHENTICATOR = "TOTP_BY_AUTHENTICATOR";
        #endregion

        public static string TOKEN_FUNCIONALIDAD_RECEPCIONAR_SOLICITUD = "RECEPCIONARSOLICITUD";

        #region OT 2
        public static string NOMBRE_CONSTANTE_MARGEN_ERROR_HORA_SERVIDOR = Ajustes.NombreModulo + ".MARGEN_ERROR_HORA_SERVIDOR";
        /// <summary>
        /// Action codes of the work-order module, compared with the actions the server grants the
        /// user.
        /// </summary>
        public static string ACCION_APP_OT_2_FINALIZAR_OT = "APPRESTOT2FINALIZAROT";
        public static string ACCION_APP_OT_2_CERRAR_OT = "APPRESTOT2CERRAROT";
        public static string ACCION_APP_OT_2_PARAR_OT = "APPRESTOT2PARAROT";
        public static string ACCION_APP_OT_2_ALTA_TAREA = "APPRESTOT2ALTAOTTAREA";
        public static string ACCION_APP_OT_2_ASOCIAR_OBJETO = "APPRESTOT2ASOCIAROBJETO";
        public static string ACCION_APP_OT_2_ALTA_OT_OPERARIO = "APPRESTOT2ALTAOTOPERARIO";
        public static string ACCION_APP_OT_2_ALTA_MATERIAL = "APPRESTOT2ALTAMATERIALOT";
        /// <summary>
        /// Still in use, but marked obsolete in favour of the AVANZADO and BASICO codes below.
        /// </summary>
        [Obsolete("Acción renombrada a APPRESTOT2ASIGNARTECNICOOT_AVANZADO para mejorar legibilidad", false)]
        public static string ACCION_APP_OT2_ASIGNAR_TECNICO_OT = "APPRESTOT2ASIGNARTECNICOOT";
        [Obsolete("Acción renombrada a APPRESTOT2ASIGNARTECNICOOT_BASICO para mejorar legibilidad", false)]
        public static string ACCION_APP_OT2_ASIGNAR_TECNICO_OT_NO_DESCARGADA = "APPRESTOT2ASIGNARTECNICOOTNODESCARGADA";
        /// <summary>
        /// These replace the two obsolete technician-assignment codes above. They are separate
        /// strings, so the server has to send the new names.
        /// </summary>
        public static string ACCION_APP_OT2_ASIGNAR_TECNICO_OT_AVANZADO = "APPRESTOT2ASIGNARTECNICOOTAVANZADO";
        public static string ACCION_APP_OT2_ASIGNAR_TECNICO_OT_BASICO = "APPRESTOT2ASIGNARTECNICOOTBASICO";
        public static string ACCION_APP_OT_2_CREAR_SOLICITUD_DE_TAREA = "APPRESTOT2CREARSOLICITUDDETAREA";
        public static string ACCION_APP_OT_2_CREAR_OT_NO_PROGRAMADA = "APPRESTOT2CREAROTNOPROGRAMADA";
        /// <summary>
        /// Unlike the other current codes, this one has no REST in its prefix.
        /// </summary>
        public static string ACCION_APP_OT_2_CERRAR_OT_ONLINE = "APPOT2CERRAROTONLINE";
        public static string ACCION_APP_OT_2_GUARDAR_OT = "APPRESTOT2GUARDAROT";
        public static string ACCION_APP_OT_2_ASIGNAR_OT = "APPRESTOT2ASIGNAROT";
        public static string ACCION_APP_OT_2_DESASIGNAR_OT = "APPRESTOT2DESASIGNAROT";
        /// <summary>
        /// Se filtran los estados de finalización que se pueden seleccionar dependiendo de si la OT tiene tareas con realizacion incompleta y si se ejecuta la acción de cerrar OT (8) o desde la pantalla de tareas (15, 16, 17, 18, 19)
        /// </summary>
        public static string REGLA_OT_GESTIONAR_ESTADO_FINALIZACION = "OT_GESTIONAR_ESTADO_FINALIZACION";
        //Códigos regla
        public static string REGLA_APP_OT_2_CONTROL_HORA_SERVIDOR = "APP_OT_2_CONTROL_HORA_SERVIDOR";
        /// <summary>
        /// Rule codes are compared with entries in the session's Reglas list.
        /// </summary>
        public static string REGLA_APP_OT_2_SOLO_UNA_OT_EN_EJECUCION = "APP_OT_2_SOLO_UNA_OT_EN_EJECUCION";
        /// <summary>
        /// The constant name carries APP_OT_2, but the value has no APP_OT_2_ prefix.
        /// </summary>
        public static string REGLA_APP_OT_2_MANT_PERMITE_FINALIZAR_CERRAR_OT_SIN_RESTRICCIONES = "MANT_PERMITE_FINALIZAR_CERRAR_OT_SIN_RESTRICCIONES";
        /// <summary>
        /// Si la acción APP.ELIMINAROBJETO está presente en el LoginResponse, se mostrará la funcionalidad para eliminar un objeto.
        /// </summary>
        public static string TOKEN_FUNCIONALIDAD_ELIMINAR_OBJETO = "ELIMINAROBJETO";
        /// <summary>
        /// Si la acción APP.FILTROUSUARIOTECNICOASIGNADO está presente en el LoginResponse, se mostrará el filtro de usuario técnico asignado en la pantalla de listado de OTs
        /// </summary>
        public static string TOKEN_FUNCIONALIDAD_FILTRO_USUARIO_TECNICO_ASIGNADO = "FILTROUSUARIOTECNICOASIGNADO";
        /// <summary>
        /// Si la acción APP.OBTENEROBJETOONLINE está presente en el LoginResponse, se mostrará la funcionalidad para obtener un objeto que está en el servidor.
        /// </summary>
        public static string TOKEN_FUNCIONALIDAD_OBTENER_OBJETO_ONLINE = "OBTENEROBJETOONLINE";
        /// <summary>
        /// Si la acción APP.FILTROZONALISTAOTS está presente en el LoginResponse, se mostrará la zona en el filtro del listado de Ots
        /// </summary>
        public static string TOKEN_FUNCIONALIDAD_FILTRO_ZONA_LISTA_OTS = "FILTROZONALISTAOTS";
        /// <summary>
        /// Si la acción APP.LECTURAQROBJETOSAVANZADA está presente en el LoginResponse, se mostrará el botón de leer QR en la pantalla de registro y edicion de objeto en el menú lateral.
        /// </summary>
        public static string TOKEN_FUNCIONALIDAD_LECTURA_QR_OBJETOS_AVANZADA = "LECTURAQROBJETOSAVANZADA";
        /// <summary>
        /// Si la acción APP.SUBESTADO está presente en el LoginResponse, se mostrará el campo subestado en la pantalla de edición de OT y en la pantalla de seguimiento.
        /// </summary>
        public static string TOKEN_FUNCIONALIDAD_SUBESTADO = "SUBESTADO";
        /// <summary>
        /// Si la acción APP.TIPOSDATOTAREAS está presente en el LoginResponse, la pantalla de edición de datos de las tareas tendrá modelo dinámico en base a los tipos de datos definidos en las bases de datos.
        /// </summary>
        public static string TOKEN_FUNCIONALIDAD_TIPOS_DATO_TAREAS = "TIPOSDATOTAREAS";
        #endregion
    }
}
