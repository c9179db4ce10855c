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
    }
}
