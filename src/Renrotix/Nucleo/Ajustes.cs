using System;
using System.Collections.Generic;
using System.Text;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Storage;
using Newtonsoft.Json;
using Renrotix.Nucleo.Utilidades;
using Renrotix.Nucleo.Modelo;
using Renrotix.Nucleo.Modelo.ot2;
using Renrotix.Presentacion.ModeloVista.ot2;

namespace Renrotix.Nucleo
{
    /// <summary>
    /// Ajustes de la aplicación
    /// </summary>
    public static class Ajustes
    {
        #region AJUSTES BASE

        /// <summary>
        /// Versión de los ajustes base
        /// </summary>
        public static int VersionAjustesBase
        {
            // An absent key reads as 0, meaning no migration has run yet.
            get { return ObtenerValorInteger("VersionAjustesBase") ?? 0; }
            set { GuardarValorInteger("VersionAjustesBase", value); }
        }

        /// <summary>
        /// Última versión de ajustes base
        /// </summary>
		public static int ULTIMA_VERSION_AJUSTES_BASE = 2;

        /// <summary>
        /// Método para inicializar datos en ajustes base. 
        /// Tiene que llamarse desde la primera página de la app.
        /// </summary>
        public static void Inicializar()
        {
            //En cada actualización de la versión de la app es necesario ejecutar el método ActualizarAjustesBaseSiNecesario, 
            //para que actualice los ajustes si es necesario
            ActualizarAjustesBaseSiNecesario();
        }

        /// <summary>
        /// Método que actualiza los ajustes base si tiene que actualizar de la versión actual a la última
        /// </summary>
        private static void ActualizarAjustesBaseSiNecesario()
        {
            int versionNueva = -1;
            try
            {
                // A missing or unparsable stored version reads as 0, so a fresh install runs every
                // migration step. Step 2 then finds no old values and changes nothing.
                versionNueva = VersionAjustesBase;
                // Each pass raises the version by exactly one, so every step from the stored
                // version up to ULTIMA_VERSION_AJUSTES_BASE runs in order. For example, a stored 0
                // runs steps 1 and 2, and a stored 2 runs nothing.
                while (versionNueva < ULTIMA_VERSION_AJUSTES_BASE)
                {
                    versionNueva += 1;

                    //Comprobar qué pasos hacer en las distintas actualizaciones de versiones de BD
                    if (versionNueva == 2)
                    {
                        ActualizarAjustesBaseAVersion2();
                    }

                    // The version is saved after each step, not once at the end. If a later step
                    // throws, the steps already applied are not repeated on the next start.
                    VersionAjustesBase = versionNueva;
                }
            }
            catch (Exception ex)
            {
                // versionNueva holds the step that failed. It is -1 only if reading
                // VersionAjustesBase itself threw.
                Log.e("Ha ocurrido un error al actualizar los ajustes a la versión " + versionNueva + ".", ex);
                // Only the message is passed on, so the original stack trace stays in the log
                // entry above and not in the thrown NucleoException.
                throw new NucleoException(ex.Message);
            }
        }

        #region VERSION_AJUSTES_BASE = 2

        /// <summary>
        /// This must run before any code reads IdSesion, IdUsuario or AccionesUsuario, because
        /// version 1 stored those ids as strings.
        /// </summary>
        private static void ActualizarAjustesBaseAVersion2()
        {
            //1) Actualizar ajustes en formato string al nuevo long
            if (long.TryParse(ObtenerValorString("IdSesion"), out long idSesion))
            {
                // This rewrites the key through GuardarValorLong. The stored text is the same
                // digits, but every later read now goes through ObtenerValorLong.
                IdSesion = idSesion;
            }

            if (long.TryParse(ObtenerValorString("IdUsuario"), out long idUsuario))
            {
                IdUsuario = idUsuario;
            }

            //2) Actualizar constantes a los nuevos valores
            List<string> accionesUsuario = AccionesUsuario;

            // IndexOf finds only the first occurrence. If an old constant appears more than once,
            // the later copies are not replaced.
            if (accionesUsuario.Contains(Constantes.ACCION_APP_OT_2_FINALIZAR_OT_OLD))
            {
                accionesUsuario[accionesUsuario.IndexOf(Constantes.ACCION_APP_OT_2_FINALIZAR_OT_OLD)] = Constantes.ACCION_APP_OT_2_FINALIZAR_OT;
            }
            if (accionesUsuario.Contains(Constantes.ACCION_APP_OT_2_CERRAR_OT_OLD))
            {
                accionesUsuario[accionesUsuario.IndexOf(Constantes.ACCION_APP_OT_2_CERRAR_OT_OLD)] = Constantes.ACCION_APP_OT_2_CERRAR_OT;
            }
            if (accionesUsuario.Contains(Constantes.ACCION_APP_OT_2_PARAR_OT_OLD))
            {
                accionesUsuario[accionesUsuario.IndexOf(Constantes.ACCION_APP_OT_2_PARAR_OT_OLD)] = Constantes.ACCION_APP_OT_2_PARAR_OT;
            }
            if (accionesUsuario.Contains(Constantes.ACCION_APP_OT_2_ALTA_TAREA_OLD))
            {
                accionesUsuario[accionesUsuario.IndexOf(Constantes.ACCION_APP_OT_2_ALTA_TAREA_OLD)] = Constantes.ACCION_APP_OT_2_ALTA_TAREA;
            }
            if (accionesUsuario.Contains(Constantes.ACCION_APP_OT_2_ASOCIAR_OBJETO_OLD))
            {
                accionesUsuario[accionesUsuario.IndexOf(Constantes.ACCION_APP_OT_2_ASOCIAR_OBJETO_OLD)] = Constantes.ACCION_APP_OT_2_ASOCIAR_OBJETO;
            }
            if (accionesUsuario.Contains(Constantes.ACCION_APP_OT_2_ALTA_OT_OPERARIO_OLD))
            {
                accionesUsuario[accionesUsuario.IndexOf(Constantes.ACCION_APP_OT_2_ALTA_OT_OPERARIO_OLD)] = Constantes.ACCION_APP_OT_2_ALTA_OT_OPERARIO;
            }
            if (accionesUsuario.Contains(Constantes.ACCION_APP_OT_2_ALTA_MATERIAL_OLD))
            {
                accionesUsuario[accionesUsuario.IndexOf(Constantes.ACCION_APP_OT_2_ALTA_MATERIAL_OLD)] = Constantes.ACCION_APP_OT_2_ALTA_MATERIAL;
            }

            // Writing the list back always re-saves it, even when nothing was replaced. An empty
            // list is stored as "[]" rather than removed.
            AccionesUsuario = accionesUsuario;
        }

        #endregion

        #endregion

        #region DISPOSITIVO

        /// <summary>
        /// Nombre de la aplicación
        /// </summary>
        public static string NombreAplicacion = AppInfo.Name;

        /// <summary>
        /// Nombre del módulo
        /// </summary>
        public static string NombreModulo = "APP_OT_2";
        /// <summary>
        /// Versión de la app
        /// </summary>
        public static string VersionApp
        {
            get { return VersionAplicacion + "." + VersionCompilacion; }
        }
        /// <summary>
        /// UserAgent de la app
        /// </summary>
        public static string UserAgent
        {
            // This is built on every read from device info and version values, for example
            // "APP_OT_2/1.2.05 (Android 14; model)".
            get { return NombreModulo + "/" + VersionApp + " (" + DeviceInfo.Platform + " " + VersionDispositivo + "; " + ModeloDispositivo + ")"; }
        }
        /// <summary>
        /// Versión de la aplicación
        /// </summary>
        public static string VersionAplicacion
        {
            get { return AppInfo.VersionString; }
        }
        /// <summary>
        /// Versión de compilación de la aplicación
        /// </summary>
        public static string VersionCompilacion
        {
            // The build string is left-padded to at least two digits, so "5" becomes "05" and
            // VersionApp reads like "1.2.05". If BuildString is null, the concatenation in
            // VersionApp leaves a trailing dot.
            get { return AppInfo.BuildString?.PadLeft(2, '0'); }
        }
        /// <summary>
        /// Versión del dispositivo
        /// </summary>
        public static string VersionDispositivo
        {
            get { return DeviceInfo.Version.ToString(); }
        }
        /// <summary>
        /// Fabricante del dispositivo
        /// </summary>
        public static string FabricanteDispositivo
        {
            get { return DeviceInfo.Manufacturer; }
        }
        /// <summary>
        /// Modelo del dispositivo
        /// </summary>
        public static string ModeloDispositivo
        {
            get { return DeviceInfo.Model; }
        }
        /// <summary>
        /// Id del dispositivo
        /// </summary>
        public static string IdDispositivo
        {
            get
            {
                // The id is created once and kept in preferences. It stays stable until the
                // preferences are cleared, which produces a new GUID.
                string idDispositivo = ObtenerValorString("IdDispositivo");
                // Whitespace-only stored values are also replaced, not just absent ones.
                if (string.IsNullOrWhiteSpace(idDispositivo))
                {
                    idDispositivo = Guid.NewGuid().ToString();
                    GuardarValorString("IdDispositivo", idDispositivo);
                }

                return idDispositivo;
            }
        }

        #endregion

        #region CONFIGURACIÓN APP

        /// <summary>
        /// Id de la imagen de la cabecera de la app
        /// </summary>
        public static long? IdImagenCabecera
        {
            get { return ObtenerValorLong("IdImagenCabecera"); }
            set { GuardarValorLong("IdImagenCabecera", value); }
        }
        /// <summary>
        /// Id de la imagen del menú lateral de la app
        /// </summary>
        public static long? IdImagenMenuLateral
        {
            get { return ObtenerValorLong("IdImagenMenuLateral"); }
            set { GuardarValorLong("IdImagenMenuLateral", value); }
        }
        /// <summary>
        /// Enlace a la página web de la app
        /// </summary>
        public static string EnlaceWeb
        {
            // This fallback applies only when the key is absent. An empty stored string is
            // returned as it is.
            get { return ObtenerValorString("EnlaceWeb") ?? "https://www.vendor-apps.example"; }
            set { GuardarValorString("EnlaceWeb", value); }
        }
        /// <summary>
        /// Enlace a la página de la política de privacidad
        /// </summary>
        public static string EnlacePoliticaPrivacidadApp
        {
            get { return ObtenerValorString("EnlacePoliticaPrivacidadApp") ?? "https://www.vendor-apps.example/politica-de-privacidad-apps"; }
            set { GuardarValorString("EnlacePoliticaPrivacidadApp", value); }
        }

        #endregion

        #region DATOS LOCALIZACIÓN

        /// <summary>
        /// Nombre de la región del usuario
        /// </summary>
        public static string Localizacion
        {
            get { return Cultura.Name; }
        }
        /// <summary>
        /// Idioma del usuario
        /// </summary>
        public static string Idioma
        {
            get { return Cultura.TwoLetterISOLanguageName; }
        }
        /// <summary>
        /// Cultura del usuario
        /// </summary>
        public static System.Globalization.CultureInfo Cultura
        {
            get { return Componentes.GestorIdioma.ObtenerIdiomaApp(); }
            set { Componentes.GestorIdioma.GuardarIdiomaApp(value); }
        }
        /// <summary>
        /// Zona horaria del usuario
        /// </summary>
        public static string ZonaHoraria
        {
            get { return TimeZone.Id; }
        }
        /// <summary>
        /// Objeto que representa la zona horaria del usuario
        /// </summary>
        public static TimeZoneInfo TimeZone
        {
            get { return TimeZoneInfo.Local; }
        }

        #endregion

        #region DATOS USUARIO

        /// <summary>
        /// Id del usuario
        /// </summary>
        public static long? IdUsuario
        {
            get { return ObtenerValorLong("IdUsuario"); }
            set 
            { 
                GuardarValorLong("IdUsuario", value); 
            }
        }
        /// <summary>
        /// Nombre del usuario
        /// </summary>
        public static string NombreUsuario
        {
            get { return ObtenerValorString("NombreUsuario"); }
            set { GuardarValorString("NombreUsuario", value); }
        }
        /// <summary>
        /// Lista de los tokens asociados al usuario
        /// </summary>
        public static List<string> AccionesUsuario
        {
            // An absent key gives a new empty list. Changes to the returned list are kept only
            // when it is assigned back.
            get { return ObtenerValorObject<List<string>>("AccionesUsuario") ?? new List<string>(); }
            set { GuardarValorObject<List<string>>("AccionesUsuario", value); }
        }
        /// <summary>
        /// Lista de los tokens asociados a los reglas de acceso del usuario
        /// </summary>
        public static List<string> ReglasUsuario
        {
            get { return ObtenerValorObject<List<string>>("ReglasUsuario") ?? new List<string>(); }
            set { GuardarValorObject<List<string>>("ReglasUsuario", value); }
        }
        /// <summary>
        /// Variable que indica si el usuario permite, de forma local en su dispositivo, que la app envíe logs
        /// </summary>
        public static bool? EnviarLog
        {
            // The nullable type never yields null here, because an absent key reads as false.
            get { return ObtenerValorBool("EnviarLog") ?? false; }
            set { GuardarValorBool("EnviarLog", value); }
        }
        /// <summary>
        /// Nombre del usuario que se mostrará en pantalla
        /// </summary>
        public static string NombreUsuarioPantalla
        {
            get { return ObtenerValorString("NombreUsuarioPantalla"); }
            set { GuardarValorString("NombreUsuarioPantalla", value); }
        }
        /// <summary>
        /// Password guardada del usuario
        /// </summary>
        public static string PwdUsuario
        {
            get { return ObtenerValorString("PwdUsuario"); }
            set { GuardarValorString("PwdUsuario", value); }
        }

        #endregion

        #region DATOS SERVIDOR

        /// <summary>
        /// Identificador del servidor al que se ha accedido
        /// </summary>
        public static string IdentificadorServidor
        {
            get { return ObtenerValorString("IdentificadorServidor"); }
            set { GuardarValorString("IdentificadorServidor", value); }
        }
        /// <summary>
        /// Identificador del servidor a mostrar en pantalla
        /// </summary>
        public static string IdentificadorServidorPantalla
        {
            get { return ObtenerValorString("IdentificadorServidorPantalla"); }
            set { GuardarValorString("IdentificadorServidorPantalla", value); }
        }
        /// <summary>
        /// Url del servidor al que se ha accedido
        /// </summary>
        public static string UrlServidor
        {
            get { return ObtenerValorString("UrlServidor"); }
            set { GuardarValorString("UrlServidor", value); }
        }
        /// <summary>
        /// Url del servidor para autenticación Keyclaock
        /// </summary>
        public static string UrlKeycloack
        {
            get { return ObtenerValorString("UrlKeycloack"); }
            set { GuardarValorString("UrlKeycloack", value); }
        }
        /// <summary>
        /// Identificador del servidor (realm) Keyclaock
        /// </summary>
        public static string IdentificadorKeyCloack
        {
            get { return ObtenerValorString("IdentificadorKeyCloack"); }
            set { GuardarValorString("IdentificadorKeyCloack", value); }
        }
        /// <summary>
        /// Url para la redirección a la aplicación por Keyclaock
        /// </summary>
        public static string UrlRedireccion
        {
            get { return ObtenerValorString("UrlRedireccion"); }
            set { GuardarValorString("UrlRedireccion", value); }
        }

        #endregion

        #region DATOS SESIÓN

        /// <summary>
        /// Id de la sesión
        /// </summary>
        public static long? IdSesion
        {
            get { return ObtenerValorLong("IdSesion"); }
            set { GuardarValorLong("IdSesion", value); }
        }
        /// <summary>
        /// Token de sesión
        /// </summary>
        public static string TokenSesion
        {
            get
            {
                string tokenSesion = ObtenerValorString("TokenSesion");

                if (tokenSesion != null)
                {
                    try
                    {
                        // A stored token that decrypts with Componentes.Encriptador and has at
                        // least three space-separated parts takes this branch. If decryption fails
                        // or there are fewer than three parts, the exception falls to the catch
                        // below, which treats the value as Base64 text instead.
                        Componentes.Encriptador.Desencriptar(tokenSesion.Replace("Renrotix ", ""), out string tokenDesencriptado);
                        // Indexing [2] throws when the decrypted text has fewer than three
                        // space-separated parts. The exception is what routes the value to the
                        // catch branch. The result itself is discarded.
                        string _ = tokenDesencriptado.Split(' ')[2];

                        //El token no está encriptado
                        Log.i("El token no está encriptado.");

                        // The "Renrotix " prefix marks a token that has already been normalised.
                        // Adding it only when missing means repeated reads never stack the prefix.
                        if (!tokenSesion.StartsWith("Renrotix "))
                        {
                            tokenSesion = "Renrotix " + tokenSesion;

                            //Actualizar el token guardado
                            TokenSesion = tokenSesion;
                        }
                    }
                    //ERROR 
                    catch
                    {
                        //El token está encriptado
                        Log.i("El token está encriptado.");
                        // Convert.FromBase64String throws FormatException on text that is not
                        // valid Base64. Nothing catches it here, so the exception propagates to
                        // the caller of the getter.
                        tokenSesion = Encoding.UTF8.GetString(Convert.FromBase64String(tokenSesion));

                        // This saves the prefixed plain value, so later reads of the same stored
                        // token take the first branch rather than this one.
                        TokenSesion = "Renrotix " + tokenSesion;
                    }

                    //Guardado inicial: Desde las versiones de RENROTIX > 12.6 no se envía encriptado ya que por defecto todas las comunicaciones son HTTPS
                    if (!Utilidades.UtilidadesSeguridad.ComprobarVersionRenrotixMayorIgual(VersionRenrotix, Constantes.VERSION_RENROTIX_12_6))
                    {
                        // For servers older than VERSION_RENROTIX_12_6, the returned value is the
                        // token without its prefix, Base64-encoded from its UTF-8 bytes. Newer
                        // servers get the prefixed value unchanged. The stored value is never
                        // altered by this step.
                        tokenSesion = Convert.ToBase64String(Encoding.UTF8.GetBytes(tokenSesion.Replace("Renrotix ", "")));
                    }
                }

                // When no token is stored, the result is null and no normalisation runs.
                return tokenSesion;
            }
            set { GuardarValorString("TokenSesion", value); }
        }
        /// <summary>
        /// Token de sesión con el KeyCloak
        /// </summary>
        public static string TokenKeyCloak
        {
            get { return ObtenerValorString("TokenKeyCloak"); }
            set { GuardarValorString("TokenKeyCloak", value); }
        }

        /// <summary>
        /// Indicador de si se ha informado el identificador de notificación de la app en el servidor
        /// </summary>
        public static bool IdentificadorNotificacionAppInformadoServidor
        {
            // This uses its own key, separate from the string property below, so writing one
            // does not overwrite the other. An absent key reads as false.
            get { return ObtenerValorBool("IdentificadorNotificacionAppInformadoServidor") ?? false; }
            set { GuardarValorBool("IdentificadorNotificacionAppInformadoServidor", value); }
        }
        /// <summary>
        /// Identificador de la notificación de la app
        /// </summary>
        public static string IdentificadorNotificacionApp
        {
            get { return ObtenerValorString("IdentificadorNotificacionApp"); }
            set { GuardarValorString("IdentificadorNotificacionApp", value); }
        }
        /// <summary>
        /// Identificador del registro para notificaciones push en OneSignal
        /// </summary>
        public static string IdAppOneSignal
        {
            get { return ObtenerValorString("IdAppOneSignal"); }
            set { GuardarValorString("IdAppOneSignal", value); }
        }
        /// <summary>
        /// Lista de tokens de funcionalidad asociados al usuario
        /// </summary>
        public static List<string> ListaTokenFuncionalidad
        {
            get { return ObtenerValorObject<List<string>>("ListaTokenFuncionalidad") ?? new List<string>(); }
            set { GuardarValorObject<List<string>>("ListaTokenFuncionalidad", value); }
        }

        #endregion

        #region RENROTIX

        /// <summary>
        /// Versión de la plataforma Renrotix a la que está conectada la app
        /// </summary>
        public static string VersionRenrotix
        {
            get { return ObtenerValorString("VersionRenrotix"); }
            set { GuardarValorString("VersionRenrotix", value); }
        }
        /// <summary>
        /// Gestor de login que utiliza el servidor de Renrotix
        /// </summary>
        public static int? GestorLogin
        {
            get { return ObtenerValorInteger("GestorLogin"); }
            set { GuardarValorInteger("GestorLogin", value); }
        }
        /// <summary>
        /// Zona horaria del servidor
        /// </summary>
        public static string ZonaHorariaServidor
        {
            get { return ObtenerValorString("ZonaHorariaServidor"); }
            set { GuardarValorString("ZonaHorariaServidor", value); }
        }
        /// <summary>
        /// Objeto que representa la zona horaria del servidor
        /// </summary>
        public static TimeZoneInfo TimeZoneServidor
        {
            get
            {
                // An absent or blank server zone yields null, so callers must handle a missing
                // zone.
                if (string.IsNullOrWhiteSpace(ZonaHorariaServidor))
                {
                    return null;
                }
                else
                {
                    // This throws TimeZoneNotFoundException when the stored id is not known to the
                    // device, and it looks up the id again on every read.
                    return TimeZoneInfo.FindSystemTimeZoneById(ZonaHorariaServidor);
                }
            }
        }
        /// <summary>
        /// Tamaño máximo de archivo permitido en el servidor
        /// </summary>
        public static long? TamanoMaximoFichero
        {
            get { return ObtenerValorLong("TamanoMaximoFichero"); }
            set { GuardarValorLong("TamanoMaximoFichero", value); }
        }

        #endregion

        #region AJUSTES GLOBALES

        /// <summary>
        /// Indicador de si recordar la pwd del usuario
        /// </summary>
        public static bool RecordarPwd
        {
            get { return ObtenerValorBool("RecordarPwd") ?? false; }
            set { GuardarValorBool("RecordarPwd", value); }
        }
        /// <summary>
        /// Indicador si ha aceptado las condiciones de privacidad
        /// </summary>
        public static bool AceptarPolitica
        {
            get { return ObtenerValorBool("AceptarPolitica") ?? false; }
            set { GuardarValorBool("AceptarPolitica", value); }
        }
        /// <summary>
        /// Indicador si se guardan las imágenes en la caché del dispositivo
        /// </summary>
        public static bool GuardarImagenesEnCache
        {
            get { return ObtenerValorBool("GuardarImagenesEnCache") ?? true; }
            set { GuardarValorBool("GuardarImagenesEnCache", value); }
        }
        /// <summary>
        /// Tiempo de espera en llamadas http
        /// </summary>
        public static int RequestTimeOut
        {
            // The timeout is in milliseconds, so 60000 is 60 seconds. It is fixed and not stored
            // in preferences.
            get { return 60000; }
        }
        /// <summary>
        /// Indica si la persistencia de datos está activada
        /// </summary>
        public static bool BDActivada
        {
            get { return true; } //Por defecto siempre estará activada
        }

        #endregion

        #region MÉTODOS PREFERENCIAS

        /// <summary>
        /// Método para guardar un valor string en las preferencias
        /// </summary>
        /// <param name="identificador">Identificador del valor que se guarda</param>
        /// <param name="valor">Valor que se guarda</param>
        public static void GuardarValorString(string identificador, string valor)
        {
            // Null removes the key instead of storing an encrypted empty value, so getters fall
            // back to their defaults.
            if (valor == null)
            {
                Preferences.Remove(identificador);
                return;
            }

            //Encriptar el valor
            Componentes.Encriptador.Encriptar(valor, out string valorEncriptado);

            // Each preference value is stored as the text produced by Componentes.Encriptador.
            // Reads must therefore decrypt it before use.
            Preferences.Set(identificador, valorEncriptado);
        }

        /// <summary>
        /// Método para recuperar un valor string de las preferencias
        /// </summary>
        /// <param name="identificador">Identificador del valor que se recupera</param>
        /// <returns>Valor recuperado</returns>
        public static string ObtenerValorString(string identificador)
        {
            // Null is the default so that an absent key can be told apart from a stored empty
            // string.
            string valorEncriptado = Preferences.Get(identificador, null);
            if (valorEncriptado == null)
            {
                return null;
            }

            //Desencriptar el valor
            Componentes.Encriptador.Desencriptar(valorEncriptado, out string valor);

            return valor;
        }

        /// <summary>
        /// Método para guardar un valor boolean en las preferencias
        /// </summary>
        /// <param name="identificador">Identificador del valor que se guarda</param>
        /// <param name="valor">Valor que se guarda</param>
        public static void GuardarValorBool(string identificador, bool? valor)
        {
            // A null bool? and one with no value are the same case, so both remove the key.
            if (valor == null || !valor.HasValue)
            {
                Preferences.Remove(identificador);
                return;
            }

            //Encriptar el valor
            Componentes.Encriptador.Encriptar(valor.Value.ToString(), out string valorEncriptado);

            Preferences.Set(identificador, valorEncriptado);
        }

        /// <summary>
        /// Método para recuperar un valor boolean de las preferencias
        /// </summary>
        /// <param name="identificador">Identificador del valor que se recupera</param>
        /// <returns>Valor recuperado</returns>
        public static bool? ObtenerValorBool(string identificador)
        {
            string valorEncriptado = Preferences.Get(identificador, null);
            if (valorEncriptado == null)
            {
                return null;
            }

            //Desencriptar el valor
            Componentes.Encriptador.Desencriptar(valorEncriptado, out string valor);

            // The value is saved via bool.ToString(), so only the exact text "True" reads as true.
            // Any other decrypted text reads as false, not null.
            var booleanValor = true.ToString().Equals(valor.ToString());
            return booleanValor;
        }

        /// <summary>
        /// Método para guardar un valor integer en las preferencias
        /// </summary>
        /// <param name="identificador">Identificador del valor que se guarda</param>
        /// <param name="valor">Valor que se guarda</param>
        public static void GuardarValorInteger(string identificador, int? valor)
        {
            if (valor == null || !valor.HasValue)
            {
                Preferences.Remove(identificador);
                return;
            }

            //Encriptar el valor
            Componentes.Encriptador.Encriptar(valor.Value.ToString(), out string valorEncriptado);

            Preferences.Set(identificador, valorEncriptado);
        }

        /// <summary>
        /// Método para recuperar un valor integer de las preferencias
        /// </summary>
        /// <param name="identificador">Identificador del valor que se recupera</param>
        /// <returns>Valor recuperado</returns>
        public static int? ObtenerValorInteger(string identificador)
        {
            string valorEncriptado = Preferences.Get(identificador, null);
            if (valorEncriptado == null)
            {
                return null;
            }

            //Desencriptar el valor
            Componentes.Encriptador.Desencriptar(valorEncriptado, out string valor);

            // Stored text that does not parse as an int yields null, the same as an absent key, so
            // callers' defaults apply.
            if (!int.TryParse(valor, out int valorInt))
            {
                return null;
            }

            return valorInt;
        }

        /// <summary>
        /// Método para guardar un valor long en las preferencias
        /// </summary>
        /// <param name="identificador">Identificador del valor que se guarda</param>
        /// <param name="valor">Valor que se guarda</param>
        public static void GuardarValorLong(string identificador, long? valor)
        {
            if (valor == null || !valor.HasValue)
            {
                Preferences.Remove(identificador);
                return;
            }

            //Encriptar el valor
            Componentes.Encriptador.Encriptar(valor.Value.ToString(), out string valorEncriptado);

            Preferences.Set(identificador, valorEncriptado);
        }

        /// <summary>
        /// Método para recuperar un valor long de las preferencias
        /// </summary>
        /// <param name="identificador">Identificador del valor que se recupera</param>
        /// <returns>Valor recuperado</returns>
        public static long? ObtenerValorLong(string identificador)
        {
            string valorEncriptado = Preferences.Get(identificador, null);
            if (valorEncriptado == null)
            {
                return null;
            }

            //Desencriptar el valor
            Componentes.Encriptador.Desencriptar(valorEncriptado, out string valor);

            // Stored text that does not parse as a long yields null. This lets the version 2
            // migration rewrite string ids that parse and leave others unread.
            if (!long.TryParse(valor, out long valorLong))
            {
                return null;
            }

            return valorLong;
        }

        /// <summary>
        /// Método para guardar un valor objeto en las preferencias
        /// </summary>
        /// <typeparam name="T">Tipo del que es el valor</typeparam>
        /// <param name="identificador">Identificador del valor que se guarda</param>
        /// <param name="valor">Valor que se guarda</param>
        public static void GuardarValorObject<T>(string identificador, T valor)
        {
            if (valor == null)
            {
                Preferences.Remove(identificador);
                return;
            }

            //Encriptar el valor
            Componentes.Encriptador.Encriptar(JsonConvert.SerializeObject(valor), out string valorEncriptado);

            Preferences.Set(identificador, valorEncriptado);
        }

        /// <summary>
        /// Método para recuperar un valor objeto de las preferencias
        /// </summary>
        /// <typeparam name="T">Tipo del que es el valor</typeparam>
        /// <param name="identificador">Identificador del valor que se recupera</param>
        /// <returns>Valor recuperado</returns>
        public static T ObtenerValorObject<T>(string identificador)
        {
            string valorEncriptado = Preferences.Get(identificador, null);
            if (valorEncriptado == null)
            {
                // For value types this returns their default, for example false or 0, rather than
                // null. The DateTime? preferences use nullable types so that an absent key reads
                // as null.
                return default(T);
            }

            //Desencriptar el valor
            Componentes.Encriptador.Desencriptar(valorEncriptado, out string valor);

            // Stored JSON that does not match T makes JsonConvert throw. The exception is not
            // caught here.
            return JsonConvert.DeserializeObject<T>(valor);
        }

        /// <summary>
        /// Método para eliminar un valor de las preferencias
        /// </summary>
        /// <typeparam name="T">Tipo del que es el valor</typeparam>
        /// <param name="identificador">Identificador del valor que se elimina</param>
        public static void EliminarValorAjustes<T>(string identificador)
        {
            // T is not used. Removal works the same for any stored type.
            Preferences.Remove(identificador);
        }

        #endregion

        #region OT 2

        /// <summary>
        /// Número de concurrencias a la hora de llamar a los métodos IndicarAccesoOT
        /// </summary>
        public static int NumeroConcurrenciaOTs
        {
            // This is a fixed limit on concurrent calls and is not stored in preferences.
            get { return 10; }
        }

        /// <summary>
        /// Filtro que se ha aplicado en la lista de mis ot's
        /// </summary>
        public static ClasificacionesMisOTS? ClasificacionMisOTs
        {
            // An absent key or unparsable text reads as the enum's default value, so this property
            // never returns null.
            get { return (ClasificacionesMisOTS?)ObtenerValorInteger("ClasificacionMisOTs") ?? default; }
            // The enum is stored as its integer value. Renumbering ClasificacionesMisOTS members
            // changes how values saved earlier are read.
            set { GuardarValorInteger("ClasificacionMisOTs", (int?)value); }
        }

        /// <summary>
        /// Filtros que hay que aplicar en la lista de ot's
        /// </summary>
        public static Dictionary<string, object> FiltrosListaOTs
        {
            // This is null when nothing is saved. JSON deserialises numbers and nested values in
            // the dictionary as JSON types, so they may not have the types they were saved with.
            get { return ObtenerValorObject<Dictionary<string, object>>("FiltrosListaOTs"); }
            set { GuardarValorObject<Dictionary<string, object>>("FiltrosListaOTs", value); }
        }

        /// <summary>
        /// Filtros que hay que aplicar en la lista de mis ot's
        /// </summary>
        public static Dictionary<string, object> FiltrosMisOTs
        {
            get { return ObtenerValorObject<Dictionary<string, object>>("FiltrosMisOTs"); }
            set { GuardarValorObject<Dictionary<string, object>>("FiltrosMisOTs", value); }
        }

        /// <summary>
        /// Orden que se ha aplicado en la lista de ot's
        /// </summary>
        public static List<OrdenListaOT> OrdenListaOTs
        {
            get { return ObtenerValorObject<List<OrdenListaOT>>("OrdenListaOTs"); }
            set { GuardarValorObject<List<OrdenListaOT>>("OrdenListaOTs", value); }
        }

        /// <summary>
        /// Orden que se ha aplicado en la lista de mis ot's
        /// </summary>
        public static List<OrdenListaOT> OrdenMisOTs
        {
            get { return ObtenerValorObject<List<OrdenListaOT>>("OrdenMisOTs"); }
            set { GuardarValorObject<List<OrdenListaOT>>("OrdenMisOTs", value); }
        }

        /// <summary>
        /// Identificador del tipo doc por defecto
        /// </summary>
        public static long? IdTipoDocumentoPorDefecto
        {
            get { return ObtenerValorLong("IdTipoDocumentoPorDefecto"); }
            set { GuardarValorLong("IdTipoDocumentoPorDefecto", value); }
        }

        /// <summary>
        /// Margen de error admitido entre la hora del servidor y la del móvil en milisegundos
        /// </summary>
        public static long? MargenErrorHoraServidor
        {
            // The default is 120000 milliseconds, which is two minutes. Storing null removes the
            // key and brings the default back.
            get { return ObtenerValorLong("MargenErrorHoraServidor") ?? 120000; }
            set { GuardarValorLong("MargenErrorHoraServidor", value); }
        }

        /// <summary>
        /// Id del servicio de tipo "Solicitud de OT" definido en la BBDD de Renrotix
        /// </summary>
        public static long? IdServicioTipoSolicitudDeOT
        {
            get { return ObtenerValorLong("IdServicioTipoSolicitudDeOT"); }
            set { GuardarValorLong("IdServicioTipoSolicitudDeOT", value); }
        }
        #endregion         

        #region FUNCIONALIDAD PREFERENCIAS

        /// <summary>
        /// Bindeos de las preferencias que se mostarán en la pantalla
        /// </summary>
        public static class Preferencias
        {
            /// <summary>
            /// Espacio del inmueble con el que se filtraran las OTs por defecto
            /// </summary>
            public static Espacio InmuebleFiltroPorDefecto
            {
                set { GuardarValorObject<Espacio>("InmuebleFiltroPorDefecto", value); }
                get { return ObtenerValorObject<Espacio>("InmuebleFiltroPorDefecto"); }
            }
            /// <summary>
            /// Rango de fecha que se mostrará en las OTs
            /// </summary>
            public static FechaPredefinida FechaVisualizacion
            {
                set { GuardarValorObject<FechaPredefinida>("FechaVisualizacion", value); }
                get { return ObtenerValorObject<FechaPredefinida>("FechaVisualizacion"); }
            }
            /// <summary>
            /// Rango de fecha que se mostrará en las OTs cuando FechaVisualizacion = Manual desde
            /// </summary>
            public static DateTime? FechaVisualizacionDesde
            {
                // The value is stored as JSON, so the DateTimeKind and offset handling follow
                // Newtonsoft.Json's date settings.
                set { GuardarValorObject<DateTime?>("FechaVisualizacionDesde", value); }
                get { return ObtenerValorObject<DateTime?>("FechaVisualizacionDesde"); }
            }
            /// <summary>
            /// Rango de fecha que se mostrará en las OTs cuando FechaVisualizacion = Manual hasta
            /// </summary>
            public static DateTime? FechaVisualizacionHasta
            {
                set { GuardarValorObject<DateTime?>("FechaVisualizacionHasta", value); }
                get { return ObtenerValorObject<DateTime?>("FechaVisualizacionHasta"); }
            }
            /// <summary>
            /// Indica si se mostrarán las observaciones de las OTNoProgramadas
            /// </summary>
            public static bool? MostrarObservacionesOTNoProgramada
            {
                // This returns null when the preference was never set, so the screen can tell an
                // unset value apart from an explicit false.
                set { GuardarValorBool("MostrarObservacionesOTNoProgramada", value); }
                get { return ObtenerValorBool("MostrarObservacionesOTNoProgramada"); }
            }
            /// <summary>
            /// Indica si se aplicará el tipo de documento por defecto
            /// </summary>
            public static bool? ActivarTipoDocumentoPorDefecto
            {
                set { GuardarValorBool("ActivarTipoDocumentoPorDefecto", value); }
                get { return ObtenerValorBool("ActivarTipoDocumentoPorDefecto"); }
            }
            /// <summary>
            /// Tipo de documento por defecto
            /// </summary>
            public static TipoDocumento TipoDocumento
            {
                set { GuardarValorObject<TipoDocumento>("TipoDocumento", value); }
                get { return ObtenerValorObject<TipoDocumento>("TipoDocumento"); }
            }
            /// <summary>
            /// Indica si se aplica el cambio de estado de manera online
            /// </summary>
            public static bool? CambiosEstadoOnline
            {
                set { GuardarValorBool("CambiosEstadoOnline", value); }
                get { return ObtenerValorBool("CambiosEstadoOnline"); }
            }
            /// <summary>
            /// Indica si se muestra el proveedor en el stack de detalle de las OTs
            /// </summary>
            public static bool? MostrarProveedor
            {
                set { GuardarValorBool("MostrarProveedor", value); }
                get { return ObtenerValorBool("MostrarProveedor"); }
            }
            /// <summary>
            /// Indica si se muestra la periodicidad en el stack de detalle de las OTs
            /// </summary>
            public static bool? MostrarPeriodicidad
            {
                set { GuardarValorBool("MostrarPeriodicidad", value); }
                get { return ObtenerValorBool("MostrarPeriodicidad"); }
            }
        }

        #endregion
    }
}
