using RenleZa.Nucleo;
using RenleZa.Nucleo.Modelo;
using RenleZa.Nucleo.Utilidades;
using RenleZa.Recursos.Diccionario;
using RenleZa.ServicioWeb.ModeloJson;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace RenleZa.ServicioWeb.Servicio
{
    public class ServicioWebSesion : ServicioWebBase
    {
        public static string PARAMETRO_APP = "APP";
        public static string PARAMETRO_APP_VERSION = "APP_VERSION";
        public static string PARAMETRO_EMAIL = "EMAIL";
        public static string PARAMETRO_CPU = "CPU";
        public static string PARAMETRO_SO = "SO";
        public static string PARAMETRO_MARCA = "MARCA";
        public static string PARAMETRO_MODELO = "MODELO";
        public static string PARAMETRO_TELEFONO = "TELEFONO";
        public static string PARAMETRO_IDIOMA = "IDIOMA";
        public static string PARAMETRO_DIVISA = "DIVISA";
        public static string PARAMETRO_ZONA_HORARIA = "ZONA_HORARIA";
        public static string PARAMETRO_NOMBRE_MODULO = "NOMBRE_MODULO";
        public static string PARAMETRO_BAJA_SESION = "BAJA_SESION";
        public static string PARAMETRO_ACTUALIZAR_SESION = "ACTUALIZAR_SESION";
        public static string PARAMETRO_USER_AGENT = "USER_AGENT";

        public static string FUNCION_LOGIN = "login"; // Login v1
        public static string FUNCION_LOGIN2 = "login2"; // Login v2
        public static string FUNCION_VALIDAR_TFA = "login/validarTFA"; //Comprobamos el TFA
        public static string FUNCION_ENVIAR_MAIL_OTP = "login/enviarMailOTP"; //Pedimos el correo de MFA

        public ServicioWebSesion() : base()
        {
        }

        public ServicioWebSesion(string username, string password) : base(username, password)
        {
        }

        #region Login

        /// <summary>
        /// Método para logar al usuario contra el servidor 
        /// </summary>
        /// <param name="username">Usuario</param>
        /// <param name="password">PASSWORD</param>
        /// <param name="email">EMAIL</param>
        /// <param name="cpu">CPU</param>
        /// <param name="so">SO</param>
        /// <param name="marca">MARCA</param>
        /// <param name="modelo">MODELO</param>
        /// <param name="telefono">TELEFONO</param>
        /// <param name="bajaSesion">BAJA_SESION</param>
        /// <param name="zonaHoraria">ZONA_HORARIA</param>
        /// <param name="actualizarSesion">ACTUALIZAR_SESION</param>
        /// <param name="metodoTFA">Método del MFA</param>
        /// <param name="codigoTFA">Código del MFA</param>
        /// <returns>La sesión en caso de login correcto</returns>
        public async Task<Sesion> Login(string username, string password, string email, string cpu, string so, string marca,
            string modelo, string telefono, bool bajaSesion, string zonaHoraria, bool actualizarSesion, string metodoTFA, string codigoTFA)
        {
            // The login route depends on the functionality token: with the v2 token the password
            // login is used, otherwise the older login identifies the user by e-mail, and username
            // and password are dropped.
            if (UtilidadesSeguridad.UsuarioTieneTokenFuncionalidad(Constantes.TOKEN_LOGIN_V2)) //Si el token es el nuevo lo intenamos logar con el nuevo sistema de login
            {
                return await Login(username, password, cpu, so, marca, modelo, telefono, bajaSesion, zonaHoraria, actualizarSesion, metodoTFA, codigoTFA);
            }
            else //Si es el antiguo llamamos a la función vieja
            {
                return await LoginOld(email, cpu, so, marca, modelo, telefono, bajaSesion, zonaHoraria, actualizarSesion, metodoTFA, codigoTFA);
            }
        }

        /// <summary>
        /// Método para logar al usuario contra el servidor con el método antiguo
        /// </summary>
        /// <param name="email">EMAIL</param>
        /// <param name="cpu">CPU</param>
        /// <param name="so">SO</param>
        /// <param name="marca">MARCA</param>
        /// <param name="modelo">MODELO</param>
        /// <param name="telefono">TELEFONO</param>
        /// <param name="bajaSesion">BAJA_SESION</param>
        /// <param name="zonaHoraria">ZONA_HORARIA</param>
        /// <param name="actualizarSesion">ACTUALIZAR_SESION</param>
        /// <param name="metodoTFA">Método del MFA</param>
        /// <param name="codigoTFA">Código del MFA</param>
        /// <returns>La sesión en caso de login correcto</returns>
        public async Task<Sesion> LoginOld(string email, string cpu, string so, string marca,
            string modelo, string telefono, bool bajaSesion, string zonaHoraria, bool actualizarSesion, string metodoTFA, string codigoTFA)
        {
            String url = "";
            // Servers at 12.6 or later are sent to login2; older servers get the original login
            // function, both under the v1 generic path.
            if (UtilidadesSeguridad.ComprobarVersionRenrotixMayorIgual(Ajustes.VersionRenrotix, Constantes.VERSION_RENROTIX_12_6))
            {
                url = Ajustes.UrlServidor + "/" + ConstantesServicioWeb.PATH_GENERICOS + "/" + FUNCION_LOGIN2; // Este método funciona a partir de la versión 12.6 del Renrotix
            }
            else
            {
                url = Ajustes.UrlServidor + "/" + ConstantesServicioWeb.PATH_GENERICOS + "/" + FUNCION_LOGIN; // Este método funciona a partir de la versión 11.8.B del Renrotix
            }
            Uri uri;
            // A malformed server URL or a non-HTTP(S) scheme falls through to the logging and the
            // "page not found" exception instead of attempting a request.
            if (Uri.TryCreate(url, UriKind.Absolute, out uri))
            {
                if (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps)
                {
                    var parametros = new List<KeyValuePair<string, string>>()
                    {
                        new KeyValuePair<string, string>(PARAMETRO_EMAIL, email),
                        new KeyValuePair<string, string>(PARAMETRO_CPU, cpu),
                        new KeyValuePair<string, string>(PARAMETRO_SO, so),
                        new KeyValuePair<string, string>(PARAMETRO_MARCA, marca),
                        new KeyValuePair<string, string>(PARAMETRO_MODELO, modelo),
                        new KeyValuePair<string, string>(PARAMETRO_TELEFONO, telefono),
                        new KeyValuePair<string, string>(PARAMETRO_NOMBRE_MODULO, Ajustes.NombreModulo),
                        new KeyValuePair<string, string>(PARAMETRO_ZONA_HORARIA, zonaHoraria),
                        new KeyValuePair<string, string>(PARAMETRO_BAJA_SESION, bajaSesion.ToString())
                    };

                    // Servers older than 12.6 also need app name, app version, culture, an empty
                    // currency and a time zone. ZONA_HORARIA is then added a second time, from the
                    // local time zone, so the request carries that key twice.
                    if (!UtilidadesSeguridad.ComprobarVersionRenrotixMayorIgual(Ajustes.VersionRenrotix, Constantes.VERSION_RENROTIX_12_6))
                    {
                        parametros.Add(new KeyValuePair<string, string>(PARAMETRO_APP, Ajustes.NombreModulo));
                        parametros.Add(new KeyValuePair<string, string>(PARAMETRO_APP_VERSION, Ajustes.VersionApp));
                        parametros.Add(new KeyValuePair<string, string>(PARAMETRO_IDIOMA, Ajustes.Cultura.Name));
                        parametros.Add(new KeyValuePair<string, string>(PARAMETRO_DIVISA, String.Empty));
                        parametros.Add(new KeyValuePair<string, string>(PARAMETRO_ZONA_HORARIA, TimeZoneInfo.Local.ToString()));
                    }

                    // ACTUALIZAR_SESION is only understood from 12.6.2 onward, so it is left out
                    // for older servers.
                    if (UtilidadesSeguridad.ComprobarVersionRenrotixMayorIgual(Ajustes.VersionRenrotix, Constantes.VERSION_RENROTIX_12_6_2))
                    {
                        parametros.Add(new KeyValuePair<string, string>(PARAMETRO_ACTUALIZAR_SESION, actualizarSesion.ToString()));
                    }
                    //Nuevo body

                    Dictionary<string, object> jsonBody = new Dictionary<string, object>();
                    // The two-factor block is added only when a code is present; a null method
                    // with a non-null code is still sent as is.
                    if (codigoTFA != null)
                    {
                        Dictionary<string, object> jsonValidacionTFA = new Dictionary<string, object>()
                        {
                            { "metodo_tfa", metodoTFA },
                            { "codigo", codigoTFA }
                        };

                        jsonBody.Add("validacion_tfa", jsonValidacionTFA);
                    }

                    // The old login sends its parameters on a GET together with a JSON body that
                    // is empty unless a two-factor code was given.
                    SesionJson respuesta = await EjecutarLlamadaWebService<SesionJson>(url, Method.Get, parametros, jsonBody);
                    return respuesta.ToObject();
                }
            }
            Log.e("No se ha podido crear la url");
            throw new WebServiceException(Traductor.Traducir("serviciosWeb.error.paginaNoEncontrada"));
        }

        /// <summary>
        /// Método para logar al usuario contra el servidor con el método nuevo
        /// </summary>
        /// <param name="username">Usuario</param>
        /// <param name="password">PASSWORD</param>
        /// <param name="cpu">Id del equipo</param>
        /// <param name="plataforma">Plataforma</param>
        /// <param name="marca">MARCA</param>
        /// <param name="modelo">MODELO</param>
        /// <param name="telefono">TELEFONO</param>
        /// <param name="bajaSesion">Parámetro de baja sesión</param>
        /// <param name="zonaHoraria">Zona horaria</param>
        /// <param name="actualizarSesion">Parámetro de actualizar sesión</param>
        /// <param name="metodoTFA">Método del MFA</param>
        /// <param name="codigoTFA">Código del MFA</param>
        /// <returns>La sesión en caso de login correcto</returns>
        private async Task<Sesion> Login(string username, string password, string cpu, string plataforma, string marca,
            string modelo, string telefono, bool bajaSesion, string zonaHoraria, bool actualizarSesion, string metodoTFA, string codigoTFA)
        {
            // The v2 login posts all credentials and device data in the JSON body to the v2 path,
            // with no version check on the server.
            String url = Ajustes.UrlServidor + "/" + ConstantesServicioWeb.PATH_GENERICOS_V2 + "/" + FUNCION_LOGIN;

            Uri uri;
            if (Uri.TryCreate(url, UriKind.Absolute, out uri))
            {
                if (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps)
                {
                    //Nuevo body con sus parámetros
                    Dictionary<string, object> jsonParametros = new Dictionary<string, object>()
                    {
                        { "username", username },
                        { "password", password },
                        { "idCpu", cpu },
                        { "plataforma", plataforma },
                        { "marca", marca },
                        { "modelo", modelo },
                        { "telefono", telefono },
                        { "zonaHoraria", zonaHoraria },
                        { "bajaSesiones", bajaSesion },
                        { "actualizarSesiones", actualizarSesion }
                    };

                    // Without a code the request is a first-step login; when the server requires
                    // two-factor, the caller repeats the login with the method and code.
                    if (codigoTFA != null)
                    {
                        Dictionary<string, object> jsonValidacionTFA = new Dictionary<string, object>()
                        {
                            { "metodo_tfa", metodoTFA },
                            { "codigo", codigoTFA }
                        };

                        jsonParametros.Add("validacion_tfa", jsonValidacionTFA);
                    }

                    JsonConverter[] jsonConverters = new JsonConverter[] { ConversorJson.DateTimeJsonConverter, ConversorJson.TimeSpanToDateJsonConverter };

                    // The response body is deserialised with the same converters used for the
                    // request so that session dates round-trip in the same format.
                    RestResponse respuesta = await EjecutarLlamadaAsync(url, Method.Post, jsonParametros, jsonConverters);
                    return new ConversorJson(jsonConverters).FromJson<SesionJson>(respuesta.Content).ToObject();
                }
            }
            Log.e("No se ha podido crear la url");
            throw new WebServiceException(Traductor.Traducir("serviciosWeb.error.paginaNoEncontrada"));
        }

        /// <summary>
        /// Método para logar al usuario contra el servidor con el método de KeyCloack
        /// </summary>
        /// <param name="accessToken">Token de KeyCloack</param>
        /// <param name="cpu">Id del equipo</param>
        /// <param name="plataforma">APP nativa o Web</param>
        /// <param name="marca">Marca del dispositivo</param>
        /// <param name="modelo">Modelo del dispositivo</param>
        /// <param name="telefono">Teléfono del dispositivo</param>
        /// <param name="zonaHoraria">Zona horaria</param>
        /// <param name="bajaSesion">Parámetros de baja sesión</param>
        /// <param name="actualizarSesion">Parámetro de actualizar sesión</param>
        /// <returns>La sesión en caso de login correcto</returns>
        public async Task<Sesion> LoginKeyCloack(string accessToken, string cpu, string plataforma, string marca,
            string modelo, string telefono, bool bajaSesion, string zonaHoraria, bool actualizarSesion)
        {
            // The token login shares the v2 login endpoint with the password login; the server
            // tells them apart by "accessToken" being sent instead of username and password, and
            // no two-factor block is ever added.
            String url = Ajustes.UrlServidor + "/" + ConstantesServicioWeb.PATH_GENERICOS_V2 + "/" + FUNCION_LOGIN;

            Uri uri;
            if (Uri.TryCreate(url, UriKind.Absolute, out uri))
            {
                if (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps)
                {
                    //Nuevo body con sus parámetros
                    Dictionary<string, object> jsonParametros = new Dictionary<string, object>()
                    {
                        { "accessToken", accessToken },
                        { "idCpu", cpu },
                        { "plataforma", plataforma },
                        { "marca", marca },
                        { "modelo", modelo },
                        { "telefono", telefono },
                        { "zonaHoraria", zonaHoraria },
                        { "bajaSesiones", bajaSesion },
                        { "actualizarSesiones", actualizarSesion }
                    };

                    JsonConverter[] jsonConverters = new JsonConverter[] { ConversorJson.DateTimeJsonConverter, ConversorJson.TimeSpanToDateJsonConverter };

                    RestResponse respuesta = await EjecutarLlamadaAsync(url, Method.Post, jsonParametros, jsonConverters);
                    return new ConversorJson(jsonConverters).FromJson<SesionJson>(respuesta.Content).ToObject();
                }
            }
            Log.e("No se ha podido crear la url");
            throw new WebServiceException(Traductor.Traducir("serviciosWeb.error.paginaNoEncontrada"));
        }


        #endregion

        #region TFA

        /// <summary>
        /// Pide a la BD si el código es válido y activa la sesión en caso de serlo
        /// </summary>
        /// <param name="codigoTFA">Código del MFA</param>
        /// <param name="metodoTFA">Método del MFA</param>
        /// <returns></returns>
        public async Task ValidarTFA(string codigoTFA, string metodoTFA)
        {
            String url = Ajustes.UrlServidor + "/" + ConstantesServicioWeb.PATH_GENERICOS_V2 + "/" + FUNCION_VALIDAR_TFA;

            // The method and code travel as parameters of a GET; no result is read, so a rejected
            // code shows only through whatever EjecutarLlamadaAsync does on an error response.
            Dictionary<string, string> jsonParametros = new Dictionary<string, string>()
                    {
                        { "metodo_tfa", metodoTFA },
                        { "codigo", codigoTFA }
                    };

            await EjecutarLlamadaAsync(url, Method.Get, jsonParametros);
        }

        /// <summary>
        /// Envía un correo con el código de MFA al email del empleado
        /// </summary>
        /// <returns></returns>
        public async Task EnviarMailOTP()
        {
            String url = Ajustes.UrlServidor + "/" + ConstantesServicioWeb.PATH_GENERICOS_V2 + "/" + FUNCION_ENVIAR_MAIL_OTP;

            // No recipient is sent; the request relies on the session the client already holds.
            await EjecutarLlamadaAsync(url, Method.Get);
        }

        #endregion
    }
}
