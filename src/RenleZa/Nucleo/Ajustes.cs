/*
 * Holds the app's settings as static properties over the platform Preferences key-value store,
 * plus read-only values taken from the app and device information. Stored properties go through
 * typed save and read helpers. Saving encrypts the text form of a value with Encriptador and
 * writes it under a key. Reading decrypts and parses it back, so a missing or unparsable entry
 * reads as null or as the property's fallback. Most keys come from nameof, so renaming such a
 * property changes where its value is kept. Inicializar brings stored data up to the current
 * format one version step at a time, tracked by VersionAjustesBase.
 */
using RenleZa.Nucleo.Componentes;
using RenleZa.Nucleo.Utilidades;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Storage;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Device = Microsoft.Maui.Controls.Device;
using AppInfo = Microsoft.Maui.ApplicationModel.AppInfo;

namespace RenleZa.Nucleo
{
    /// <summary>
    /// Static, so every caller shares one set of values kept in Preferences. Nothing is cached in
    /// memory: each stored property access goes to storage and through encryption or decryption.
    /// </summary>
    public static class Ajustes
    {
        /// <summary>
        /// Stored format version of these settings. A missing entry reads as 0, which makes a fresh
        /// install run every migration step.
        /// </summary>
        public static int VersionAjustesBase
        {
            get => ObtenerValorInteger(nameof(VersionAjustesBase)) ?? 0;
            set => GuardarValorInteger(nameof(VersionAjustesBase), value);
        }

        /// <summary>
        /// Target version for the migration loop. Raising it needs a matching case in
        /// ActualizarAjustesBaseSiNecesario, or the loop only records the new number without
        /// changing any data.
        /// </summary>
        public static int ULTIMA_VERSION_AJUSTES_BASE = 2;

        /// <summary>
        /// Start-up entry point. Its only work is the migration, and a failed step reaches the
        /// caller as NucleoException.
        /// </summary>
        public static void Inicializar()
        {
            ActualizarAjustesBaseSiNecesario();
        }

        private static void ActualizarAjustesBaseSiNecesario()
        {
            // Starts at -1 so the log message can tell a failure while reading the stored version
            // apart from a failure inside a step.
            int versionActualizando = -1;
            try
            {
                versionActualizando = VersionAjustesBase;
                // Worked example: a stored 0 becomes 1, which has no case, so 1 is saved. It then
                // becomes 2, the version 2 step runs and 2 is saved, and the loop ends. A stored
                // version at or above the target skips the loop.
                while (versionActualizando < ULTIMA_VERSION_AJUSTES_BASE)
                {
                    versionActualizando++;
                    //comprobamos a que versión tenemos que actualizar
                    switch (versionActualizando)
                    {
                        case 2:
                            ActualizarAjustesBaseAVersion2();
                            break;
                    }
                    // Saved after each step, so if a later step throws, the next start resumes
                    // from the failed step instead of repeating finished ones.
                    VersionAjustesBase = versionActualizando;
                }
            }
            catch (Exception e)
            {
                // Only the message is passed on. The original exception and its stack trace reach
                // the log here but are not attached to the thrown NucleoException.
                Log.e($"Ha ocurrido un error al actualizar los ajustes a la versión {versionActualizando}.", e);
                throw new NucleoException(e.Message);
            }
        }

        /// <summary>
        /// Rewrites IdSesion and IdUsuario through the long setters after reading them as plain
        /// strings. A missing key or a value that does not parse is left untouched.
        /// </summary>
        private static void ActualizarAjustesBaseAVersion2()
        {
            //Obtenemos el idSesion y el idUsuario cómo string y los casteamos a long
            string idSesion = ObtenerValorString(nameof(IdSesion));
            // Int64.TryParse with default styles accepts surrounding spaces, so a stored " 42 " is
            // saved back as "42".
            if (Int64.TryParse(idSesion, out long idSesionLong))
            {
                IdSesion = idSesionLong;
            }
            string idUsuario = ObtenerValorString(nameof(IdUsuario));
            if (Int64.TryParse(idUsuario, out long idUsuarioLong))
            {
                IdUsuario = idUsuarioLong;
            }
        }

        #region //Parámetros de la app
        /// <summary>
        /// Read once when the class is first used, unlike the computed properties below, which
        /// query AppInfo and DeviceInfo on every access.
        /// </summary>
        public static string NombreAplicacion = AppInfo.Name;

        /// <summary>
        /// Fixed module name, used as the first part of UserAgent and as a prefix by constants
        /// built from it elsewhere.
        /// </summary>
        public static string NombreModulo = $"APP_SOLICITUD_2";
        public static string VersionApp
        {
            // Joins the version and the padded build: "1.4" and "07" give "1.4.07". A null build
            // leaves a trailing dot, giving "1.4.".
            get { return VersionAplicacion + "." + VersionCompilacion; }
        }

        public static string UserAgent
        {
            // Example of the result: "APP_SOLICITUD_2/1.4.07 (Android 13; model)", where 13 is
            // VersionDispositivo and model is ModeloDispositivo.
            get { return NombreModulo + "/" + VersionApp + " (" + Device.RuntimePlatform + " " + VersionDispositivo + "; " + ModeloDispositivo + ")"; }
        }

        public static string VersionAplicacion
        {
            get { return AppInfo.VersionString; }
        }

        public static string VersionCompilacion
        {
            // Pads to at least two characters: "7" becomes "07", "123" stays as is, and a null
            // build string stays null through the null-conditional call.
            get { return AppInfo.BuildString?.PadLeft(2, '0'); }
        }

        public static string VersionDispositivo
        {
            get { return DeviceInfo.Version.ToString(); }
        }

        public static string FabricanteDispositivo
        {
            get { return DeviceInfo.Manufacturer; }
        }

        public static string ModeloDispositivo
        {
            get { return DeviceInfo.Model; }
        }

        public static string IdDispositivo
        {
            get
            {
                // A random GUID is created on the first read and stored, so later reads return the
                // same id until the entry is removed. An empty or whitespace entry counts as
                // missing and is replaced.
                const string identificador = nameof(IdDispositivo);
                string idDispositivo = ObtenerValorString(identificador);
                if (string.IsNullOrWhiteSpace(idDispositivo))
                {
                    idDispositivo = Guid.NewGuid().ToString();
                    GuardarValorString(identificador, idDispositivo);
                }
                return idDispositivo;
            }
        }

        public static long? IdImagenCabecera
        {
            get => ObtenerValorLong(nameof(IdImagenCabecera));
            set => GuardarValorLong(nameof(IdImagenCabecera), value);
        }

        public static long? IdImagenMenuLateral
        {
            get => ObtenerValorLong(nameof(IdImagenMenuLateral));
            set => GuardarValorLong(nameof(IdImagenMenuLateral), value);
        }

        public static string EnlaceWeb
        {
            // A missing entry falls back to the built-in address. Assigning null removes the
            // stored one, so the fallback returns.
            get => ObtenerValorString(nameof(EnlaceWeb)) ?? "https://www.vendor.example";
            set => GuardarValorString(nameof(EnlaceWeb), value);
        }

        public static string EnlacePoliticaPrivacidadApp
        {
            // Same fallback rule as EnlaceWeb, with its own built-in address.
            get => ObtenerValorString(nameof(EnlacePoliticaPrivacidadApp)) ?? "https://www.vendor.example/politica-de-privacidad-apps";
            set => GuardarValorString(nameof(EnlacePoliticaPrivacidadApp), value);
        }

        #endregion

        #region //Parámetros Cliente

        #region //Localización
        public static string Localizacion
        {
            get
            {
                // Culture name such as "es-ES". Idioma below gives only the two-letter language,
                // "es".
                return Cultura.Name;
            }
        }

        public static string Idioma
        {
            get
            {
                return Cultura.TwoLetterISOLanguageName;
            }
        }

        public static CultureInfo Cultura
        {
            get => GestorIdioma.ObtenerIdiomaApp();
            set => GestorIdioma.GuardarIdiomaApp(value);
        }

        public static string ZonaHoraria
        {
            get
            {
                // Id of the device's local time zone. TimeZoneServidor, by contrast, comes from a
                // stored id.
                return TimeZone.Id;
            }
        }

        public static TimeZoneInfo TimeZone
        {
            get
            {
                return TimeZoneInfo.Local;
            }
        }

        #endregion

        #region //Nombre de usuario
        /// <summary>
        /// A stored value that is not a whole number reads as null, because the read side uses
        /// TryParse.
        /// </summary>
        public static long? IdUsuario
        {
            get => ObtenerValorLong(nameof(IdUsuario));
            set => GuardarValorLong(nameof(IdUsuario), value);
        }

        public static string NombreUsuario
        {
            get => ObtenerValorString(nameof(NombreUsuario));
            set => GuardarValorString(nameof(NombreUsuario), value);
        }

        public static List<string> AccionesUsuario
        {
            // A missing entry yields a new empty list. The returned list is a fresh deserialized
            // copy, so adding to it changes nothing stored until the list is assigned back.
            get => ObtenerValorObject<List<string>>(nameof(AccionesUsuario)) ?? new List<string>();
            set => GuardarValorObject<List<string>>(nameof(AccionesUsuario), value);
        }

        public static List<string> ReglasUsuario
        {
            get => ObtenerValorObject<List<string>>(nameof(ReglasUsuario)) ?? new List<string>();
            set => GuardarValorObject<List<string>>(nameof(ReglasUsuario), value);
        }

        public static bool? EnviarLog
        {
            // Declared nullable, but the getter never returns null: a missing entry reads as
            // false. Assigning null removes the entry.
            get => ObtenerValorBool(nameof(EnviarLog)) ?? false;
            set => GuardarValorBool(nameof(EnviarLog), value);
        }

        #endregion

        #region //Login

        public static string NombreUsuarioPantalla
        {
            get => ObtenerValorString(nameof(NombreUsuarioPantalla));
            set => GuardarValorString(nameof(NombreUsuarioPantalla), value);
        }

        public static string PwdUsuario
        {
            get => ObtenerValorString(nameof(PwdUsuario));
            set => GuardarValorString(nameof(PwdUsuario), value);
        }

        public static string IdentificadorServidor
        {
            get => ObtenerValorString(nameof(IdentificadorServidor));
            set => GuardarValorString(nameof(IdentificadorServidor), value);
        }

        public static string IdentificadorServidorPantalla
        {
            get => ObtenerValorString(nameof(IdentificadorServidorPantalla));
            set => GuardarValorString(nameof(IdentificadorServidorPantalla),
                value);
        }

        public static string UrlServidor
        {
            get => ObtenerValorString(nameof(UrlServidor));
            set => GuardarValorString(nameof(UrlServidor), value);
        }

        public static string UrlKeycloack
        {
            get => ObtenerValorString(nameof(UrlKeycloack));
            set => GuardarValorString(nameof(UrlKeycloack), value);
        }

        public static string IdentificadorKeyCloack
        {
            get => ObtenerValorString(nameof(IdentificadorKeyCloack));
            set => GuardarValorString(nameof(IdentificadorKeyCloack), value);
        }

        public static string UrlRedireccion
        {
            get => ObtenerValorString(nameof(UrlRedireccion));
            set => GuardarValorString(nameof(UrlRedireccion), value);
        }

        public static long? IdSesion
        {
            get => ObtenerValorLong(nameof(IdSesion));
            set => GuardarValorLong(nameof(IdSesion), value);
        }

        public static string TokenSesion
        {
            // The stored token may be in either of two formats. Reading it can rewrite it so that
            // the stored value carries the "Renrotix " prefix.
            get
            {
                // This text comes from ObtenerValorString, which has already undone Encriptador.
                // The checks below tell which of two stored forms it holds.
                string tokenSesionEncriptado = ObtenerValorString(nameof(TokenSesion));
                if (tokenSesionEncriptado != null)
                {
                    string tokenSesion = null;
                    try
                    {
                        // Form test: after stripping the prefix, the text must decrypt and split
                        // on spaces into at least three parts. A decrypted "a b c" gives
                        // tokenDividido[2] = "c" and passes, while "a b" throws
                        // IndexOutOfRangeException and sends control to the catch branch.
                        Encriptador.Desencriptar(
                            tokenSesionEncriptado.Replace("Renrotix ", ""),
                            out string tokenAuxiliar);
                        string[] tokenDividido = tokenAuxiliar.Split(' ');
                        string id = tokenDividido[2];
                        //Está desencriptado
                        Log.i("El token no está encriptado.");
                        // A passing value without the prefix is stored again with it through this
                        // property's setter. That prefixed form is what the rest of the getter
                        // uses.
                        if (!tokenSesionEncriptado.StartsWith("Renrotix "))
                        {
                            string tokenAux = "Renrotix " + tokenSesionEncriptado;
                            TokenSesion = tokenAux;
                            tokenSesionEncriptado = tokenAux;
                        }
                    }
                    catch
                    {
                        //Está encriptado
                        Log.i("El token está encriptado.");
                        // The failing case is taken as Base64: it is decoded as UTF-8 text and
                        // stored with the prefix. Text that is not valid Base64 makes
                        // FormatException escape from here, since nothing inside the getter
                        // catches it.
                        tokenSesion =
                            Encoding.UTF8.GetString(Convert.FromBase64String(tokenSesionEncriptado));
                        tokenSesionEncriptado = tokenSesion;
                        TokenSesion = "Renrotix " + tokenSesion;
                    }

                    // For a server version below the constant, callers get the token without the
                    // prefix, re-encoded as Base64. For that version or later, they get the
                    // prefixed stored form.
                    if (!UtilidadesSeguridad.ComprobarVersionRenrotixMayorIgual(VersionRenrotix,
                        Constantes.VERSION_RENROTIX_12_6))
                    {
                        //Existe el token desencriptado. Lo encriptamos de nuevo.
                        return Convert.ToBase64String(Encoding.UTF8.GetBytes(
                            tokenSesionEncriptado.Replace("Renrotix ", "")));
                    }
                }

                // A missing entry reaches this return as null, skipping every check above.
                return tokenSesionEncriptado;
            }
            set => GuardarValorString(nameof(TokenSesion), value);
        }

        public static string TokenKeyCloak
        {
            get => ObtenerValorString(nameof(TokenKeyCloak));
            set => GuardarValorString(nameof(TokenKeyCloak), value);
        }

        public static bool IdentificadorNotificacionAppInformadoServidor
        {
            get => ObtenerValorBool(nameof(IdentificadorNotificacionAppInformadoServidor)) ?? false;
            set => GuardarValorBool(nameof(IdentificadorNotificacionAppInformadoServidor), value);
        }

        public static string IdentificadorNotificacionApp
        {
            get => ObtenerValorString(nameof(IdentificadorNotificacionApp));
            set => GuardarValorString(nameof(IdentificadorNotificacionApp), value);
        }

        public static string IdAppOneSignal
        {
            get => ObtenerValorString(nameof(IdAppOneSignal));
            set => GuardarValorString(nameof(IdAppOneSignal), value);
        }

        public static List<string> ListaTokenFuncionalidad
        {
            // Same empty-list fallback as AccionesUsuario, written with a target-typed new.
            get => ObtenerValorObject<List<string>>(nameof(ListaTokenFuncionalidad)) ?? new();
            set => GuardarValorObject<List<string>>(nameof(ListaTokenFuncionalidad), value);
        }

        public static string VersionRenrotix
        {
            get => ObtenerValorString(nameof(VersionRenrotix));
            set => GuardarValorString(nameof(VersionRenrotix), value);
        }

        public static int? GestorLogin
        {
            get => ObtenerValorInteger(nameof(GestorLogin));
            set => GuardarValorInteger(nameof(GestorLogin), value);
        }

        #endregion

        #region // Ajustes de aplicación
        public static string ZonaHorariaServidor
        {
            get => ObtenerValorString(nameof(ZonaHorariaServidor));
            set => GuardarValorString(nameof(ZonaHorariaServidor), value);
        }

        public static TimeZoneInfo TimeZoneServidor
        {
            get
            {
                // A blank or missing id gives null. An id the system does not know makes
                // FindSystemTimeZoneById throw TimeZoneNotFoundException, and each access repeats
                // the lookup.
                if (string.IsNullOrWhiteSpace(ZonaHorariaServidor)) return null;
                return TimeZoneInfo.FindSystemTimeZoneById(ZonaHorariaServidor);
            }
        }

        public static long? TamanoMaximoFichero
        {
            get => ObtenerValorLong(nameof(TamanoMaximoFichero));
            set => GuardarValorLong(nameof(TamanoMaximoFichero), value);
        }

        public static bool RecordarPwd
        {
            get => ObtenerValorBool(nameof(RecordarPwd)) ?? false;
            set => GuardarValorBool(nameof(RecordarPwd), value);
        }

        public static bool AceptarPolitica
        {
            get => ObtenerValorBool(nameof(AceptarPolitica)) ?? false;
            set => GuardarValorBool(nameof(AceptarPolitica), value);
        }

        public static bool GuardarImagenesEnCache
        {
            // Unlike the other flags, this one defaults to true when nothing is stored.
            get => ObtenerValorBool(nameof(GuardarImagenesEnCache)) ?? true;
            set => GuardarValorBool(nameof(GuardarImagenesEnCache), value);
        }


        public static int RequestTimeOut
        {
            // Constant, not read from storage, and there is no setter to change it.
            get { return 60; }
        }

        public static bool BDActivada
        {
            // Always false. No setter exists, so nothing stored can change it.
            get { return false; }
        }

        #region //Parámetros de entorno de contacto
        public static string TextoContacto
        {
            get => ObtenerValorString(nameof(TextoContacto));
            set => GuardarValorString(nameof(TextoContacto), value);
        }

        public static string CorreoContacto
        {
            get => ObtenerValorString(nameof(CorreoContacto));
            set => GuardarValorString(nameof(CorreoContacto), value);
        }

        public static string NumeroContacto
        {
            get => ObtenerValorString(nameof(NumeroContacto));
            set => GuardarValorString(nameof(NumeroContacto), value);
        }

        public static long? IdIconoAtrasMenu
        {
            get => ObtenerValorLong(nameof(IdIconoAtrasMenu));
            set => GuardarValorLong(nameof(IdIconoAtrasMenu), value);
        }

        public static long? IdIconoSolicitudDirecta
        {
            get => ObtenerValorLong(nameof(IdIconoSolicitudDirecta));
            set => GuardarValorLong(nameof(IdIconoSolicitudDirecta), value);
        }

        public static string TituloSolicitudDirecta
        {
            get => ObtenerValorString(nameof(TituloSolicitudDirecta));
            set => GuardarValorString(nameof(TituloSolicitudDirecta), value);
        }

        public static bool ModoPruebas
        {
            get => ObtenerValorBool(nameof(ModoPruebas)) ?? false;
            set => GuardarValorBool(nameof(ModoPruebas), value);
        }


        #endregion
        #endregion
        #endregion

        #region //Métodos

        #region //String
        /// <summary>
        /// Null removes the key instead of storing it, so a later read returns null. An empty
        /// string is not treated as null and is still encrypted and stored.
        /// </summary>
        public static void GuardarValorString(string identificador, string valor)
        {
            if (valor == null)
            {
                Preferences.Remove(identificador);
                return;
            }
            Encriptador.Encriptar(valor, out string guardado);
            Preferences.Set(identificador, guardado);
        }

        public static string ObtenerValorString(string identificador)
        {
            // An absent key returns null without calling Desencriptar.
            string valorEncriptado = Preferences.Get(identificador, null);
            if (valorEncriptado == null) return null;
            Encriptador.Desencriptar(valorEncriptado, out string valor);
            return valor;
        }

        #endregion

        #region //Bool
        /// <summary>
        /// Null removes the key. Otherwise the text "True" or "False" from bool.ToString() is
        /// encrypted and stored.
        /// </summary>
        public static void GuardarValorBool(string identificador, bool? valor)
        {
            if (!valor.HasValue || valor == null)
            {
                Preferences.Remove(identificador);
                return;
            }
            Encriptador.Encriptar(valor.ToString(), out string guardado);
            Preferences.Set(identificador, guardado);
        }

        public static bool? ObtenerValorBool(string identificador)
        {
            string valorEncriptado = Preferences.Get(identificador, null);
            if (valorEncriptado == null) return null;
            Encriptador.Desencriptar(valorEncriptado, out string valor);
            // Compares with "True" exactly, so any other decrypted text, including "true", reads
            // as false rather than null.
            return (true.ToString().Equals(valor.ToString()));
        }

        #endregion

        #region //Int
        public static void GuardarValorInteger(string identificador, int? valor)
        {
            if (!valor.HasValue || valor == null)
            {
                Preferences.Remove(identificador);
                return;
            }
            Encriptador.Encriptar(valor.ToString(), out string guardado);
            Preferences.Set(identificador, guardado);
        }

        public static int? ObtenerValorInteger(string identificador)
        {
            string valorEncriptado = Preferences.Get(identificador, null);
            if (valorEncriptado == null) return default(int?);
            Encriptador.Desencriptar(valorEncriptado, out string valor);

            // Text that is not a 32-bit integer reads as null: "abc" and "3000000000" (above
            // Int32.MaxValue) both give null.
            if (!Int32.TryParse(valor, out int numero))
            {
                return default(int?);
            }
            return numero;
        }
        #endregion

        #region //Long
        public static void GuardarValorLong(string identificador, long? valor)
        {
            if (!valor.HasValue || valor == null)
            {
                Preferences.Remove(identificador);
                return;
            }
            Encriptador.Encriptar(valor.ToString(), out string guardado);
            Preferences.Set(identificador, guardado);
        }

        public static long? ObtenerValorLong(string identificador)
        {
            string valorEncriptado = Preferences.Get(identificador, null);
            if (valorEncriptado == null) return default(long?);
            Encriptador.Desencriptar(valorEncriptado, out string valor);

            // Same rule for 64-bit values: "42" gives 42, while "4.2" gives null.
            if (!Int64.TryParse(valor, out long numero))
            {
                return default(long?);
            }
            return numero;
        }
        #endregion

        #region // Objetos
        public static void GuardarValorObject<T>(string identificador, T valor)
        {
            if (valor == null)
            {
                Preferences.Remove(identificador);
                return;
            }
            // Objects are stored as encrypted Newtonsoft JSON, so only what the serializer writes
            // survives a round trip.
            Encriptador.Encriptar(JsonConvert.SerializeObject(valor), out string guardado);
            Preferences.Set(identificador, guardado);
        }

        public static T ObtenerValorObject<T>(string identificador)
        {
            string valorEncriptado = Preferences.Get(identificador, null);
            if (valorEncriptado == null) return default(T);
            Encriptador.Desencriptar(valorEncriptado, out string valor);
            // An absent key gives default(T), which is null for the reference and nullable types
            // used here. JSON that does not fit T makes DeserializeObject throw.
            return JsonConvert.DeserializeObject<T>(valor);
        }
        #endregion

        #region //Eliminar
        #region //Región Ajustes
        public static void EliminarValorAjustes<T>(string identificador)
        {
            // Removes the key directly, so the next typed read returns null or the property's
            // fallback.
            Preferences.Remove(identificador);
        }
        #endregion
        #endregion

        #endregion

        #region OT 2

        /// <summary>
        /// Número de concurrencias a la hora de llamar a los métodos IndicarAccesoOT
        /// </summary>
        public static int NumeroConcurrenciaOTs
        {
            get { return 10; }
        }

        /// <summary>
        /// Filtro que se ha aplicado en la lista de mis ot's
        /// </summary>
        public static Modelo.ot2.ClasificacionesMisOTS? ClasificacionMisOTs
        {
            // Stored as the enum's integer value under a literal key. Any stored integer converts
            // to the enum, even one with no named member.
            get { return (Modelo.ot2.ClasificacionesMisOTS?)ObtenerValorInteger("ClasificacionMisOTs") ?? default; }
            set { GuardarValorInteger("ClasificacionMisOTs", (int?)value); }
        }

        /// <summary>
        /// Filtros que hay que aplicar en la lista de ot's
        /// </summary>
        public static Dictionary<string, object> FiltrosListaOTs
        {
            // No fallback: a missing entry reads as null. After the JSON round trip, object values
            // come back as Newtonsoft types, such as long for whole numbers and JObject or JArray
            // for nested data, not as the types first stored.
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
        public static List<Modelo.ot2.OrdenListaOT> OrdenListaOTs
        {
            // Null when nothing is stored, unlike the user action and rule lists, which fall back
            // to an empty list.
            get { return ObtenerValorObject<List<Modelo.ot2.OrdenListaOT>>("OrdenListaOTs"); }
            set { GuardarValorObject<List<Modelo.ot2.OrdenListaOT>>("OrdenListaOTs", value); }
        }

        /// <summary>
        /// Orden que se ha aplicado en la lista de mis ot's
        /// </summary>
        public static List<Modelo.ot2.OrdenListaOT> OrdenMisOTs
        {
            get { return ObtenerValorObject<List<Modelo.ot2.OrdenListaOT>>("OrdenMisOTs"); }
            set { GuardarValorObject<List<Modelo.ot2.OrdenListaOT>>("OrdenMisOTs", value); }
        }

        /// <summary>
        /// Identificador del tipo doc por defecto
        /// </summary>
        public static long? IdTipoDocumentoPorDefecto
        {
            // Uses a literal key, so renaming the property keeps access to the stored value,
            // unlike the nameof-keyed settings above.
            get { return ObtenerValorLong("IdTipoDocumentoPorDefecto"); }
            set { GuardarValorLong("IdTipoDocumentoPorDefecto", value); }
        }

        /// <summary>
        /// Margen de error admitido entre la hora del servidor y la del móvil en milisegundos
        /// </summary>
        public static long? MargenErrorHoraServidor
        {
            // Falls back to 120000 ms, two minutes, when nothing is stored. Assigning null removes
            // the entry and brings this value back, so the getter never returns null.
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
            public static Modelo.Espacio InmuebleFiltroPorDefecto
            {
                // Each preference below reads and writes storage on every access under a literal
                // key. None has a fallback, so a missing entry reads as null, and that includes
                // the nullable flags.
                set { GuardarValorObject<Modelo.Espacio>("InmuebleFiltroPorDefecto", value); }
                get { return ObtenerValorObject<Modelo.Espacio>("InmuebleFiltroPorDefecto"); }
            }
            /// <summary>
            /// Rango de fecha que se mostrará en las OTs
            /// </summary>
            public static Presentacion.ModeloVista.ot2.FechaPredefinida FechaVisualizacion
            {
                set { GuardarValorObject<Presentacion.ModeloVista.ot2.FechaPredefinida>("FechaVisualizacion", value); }
                get { return ObtenerValorObject<Presentacion.ModeloVista.ot2.FechaPredefinida>("FechaVisualizacion"); }
            }
            /// <summary>
            /// Rango de fecha que se mostrará en las OTs cuando FechaVisualizacion = Manual desde
            /// </summary>
            public static DateTime? FechaVisualizacionDesde
            {
                // Goes through the object helpers, so the date is stored as JSON. Assigning null
                // matches the null check and removes the key rather than storing a JSON null.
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
                // Uses the bool helpers, so only the decrypted text "True" reads as true. A
                // missing entry stays null here.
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
            public static Modelo.TipoDocumento TipoDocumento
            {
                set { GuardarValorObject<Modelo.TipoDocumento>("TipoDocumento", value); }
                get { return ObtenerValorObject<Modelo.TipoDocumento>("TipoDocumento"); }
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
