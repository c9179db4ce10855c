/*
 * Wraps RestSharp so subclasses can make HTTP calls to the server with shared settings. The
 * timeout and session token are read from Nucleo.Ajustes when the object is built, and optional
 * HTTP basic credentials are fixed by the constructor. A fixed set of module, version, platform,
 * OS, language and user-agent headers goes on each request. Every overload funnels into the
 * four-argument EjecutarLlamadaAsync, which checks connectivity, builds and sends the request, and
 * turns failures into WebServiceException with a translated message. The generic overloads
 * deserialize the body, and EjecutarLlamadaWebService also unwraps a RespuestaWS envelope,
 * throwing ServerException when its code is non-zero.
 */
using RestSharp;

namespace RenleZa.ServicioWeb.Servicio
{
    /// <summary>
    /// Subclasses pass a URL and call the protected overloads. RequestTimeout and Token are field
    /// initializers, so they take the settings' values at construction; a token changed in
    /// Nucleo.Ajustes afterwards is not seen by an existing instance.
    /// </summary>
    public abstract class ServicioWebBase
    {
        /// <summary>
        /// Timeout para todas las peticiones realizadas en el web service
        /// </summary>
        protected TimeSpan? RequestTimeout { get; set; } = TimeSpan.FromSeconds((double)RenleZa.Nucleo.Ajustes.RequestTimeOut);

        /// <summary>
        /// Token de sesión que se envía en la cabecera de la llamada
        /// </summary>
        protected string Token = RenleZa.Nucleo.Ajustes.TokenSesion;

        /// <summary>
        /// Autenticador común a todas las llamadas de la clase.
        /// </summary>
        private readonly RestSharp.Authenticators.IAuthenticator? Authenticator;

        #region Cabeceras de petición
        /// <summary>
        /// Parámetro de cabecera de petición de autenticación
        /// </summary>
        private static readonly string HEADER_PARAM_AUTHORIZATION = "Authorization";
        /// <summary>
        /// Header names sent on every request; their values come from Nucleo.Ajustes and the MAUI
        /// runtime platform at call time, not at construction.
        /// </summary>
        private static readonly string HEADER_PARAM_MODULO = "Modulo";
        private static readonly string HEADER_PARAM_VERSION_APP = "VersionApp";
        private static readonly string HEADER_PARAM_PLATAFORMA = "Plataforma";
        private static readonly string HEADER_PARAM_SO = "SO";
        private static readonly string HEADER_PARAM_IDIOMA = "IdiomaApp";
        private static readonly string HEADER_PARAM_USER_AGENT = "User-Agent";
        #endregion

        /// <summary>
        /// Constructor de ServicioWeb.
        /// </summary>
        protected ServicioWebBase()
        {
        }

        /// <summary>
        /// Constructor de servicio web con autenticación http en cabecera
        /// </summary>
        /// <param name="username">Nombre de usuario</param>
        /// <param name="password">Contraseña</param>
        protected ServicioWebBase(string username, string password) : this()
        {
            // Once this authenticator is set it takes precedence over the session token, so
            // instances built with this constructor never send Token as the Authorization header.
            Authenticator = new RestSharp.Authenticators.HttpBasicAuthenticator(username, password);
        }

        /// <summary>
        /// Ejecuta una llamada de Api asincronamente
        /// </summary>
        /// <param name="url">URL de la llamada a ejecutar asincronamente</param>
        /// <param name="metodo">Método GET/POST/PUT/DELETE</param>
        /// <returns><see cref="RestSharp.RestResponse"/></returns>
        protected async Task<RestSharp.RestResponse> EjecutarLlamadaAsync(string url, RestSharp.Method metodo, [System.Runtime.CompilerServices.CallerFilePath] string sourceFilePath = "", [System.Runtime.CompilerServices.CallerMemberName] string memberName = "")
        {
            // Passes the caller info on explicitly, so logs name the original caller rather than
            // this overload, whose own file and member would otherwise be filled in.
            return await this.EjecutarLlamadaAsync(url, metodo, parametros: null, cuerpo: null, converters: null, sourceFilePath, memberName);
        }

        /// <summary>
        /// Overload for query parameters only, with no body and no converters.
        /// </summary>
        protected async Task<RestSharp.RestResponse> EjecutarLlamadaAsync(string url, RestSharp.Method metodo, List<KeyValuePair<string, string>>? parametros, [System.Runtime.CompilerServices.CallerFilePath] string sourceFilePath = "", [System.Runtime.CompilerServices.CallerMemberName] string memberName = "")
        {
            return await this.EjecutarLlamadaAsync(url, metodo, parametros, cuerpo: null, converters: null, sourceFilePath, memberName);
        }

        /// <summary>
        /// Ejecuta una llamada de Api asincronamente
        /// </summary>
        /// <param name="url">URL de la llamada a ejecutar asincronamente</param>
        /// <param name="metodo">Método GET/POST/PUT/DELETE</param>
        /// <returns><see cref="RestSharp.RestResponse"/></returns>
        protected async Task<RestSharp.RestResponse> EjecutarLlamadaAsync(string url, RestSharp.Method metodo, object cuerpo, Newtonsoft.Json.JsonConverter[]? converters = null, [System.Runtime.CompilerServices.CallerFilePath] string sourceFilePath = "", [System.Runtime.CompilerServices.CallerMemberName] string memberName = "")
        {
            // Overload for a body only; converters affect only how the body is serialized here.
            return await this.EjecutarLlamadaAsync(url, metodo, parametros: null, cuerpo, converters, sourceFilePath, memberName);
        }

        /// <summary>
        /// Ejecuta una llamada de Api asincronamente
        /// </summary>
        /// <param name="url">URL de la llamada a ejecutar asincronamente</param>
        /// <param name="metodo">Método GET/POST/PUT/DELETE</param>
        /// <returns><see cref="RestSharp.RestResponse"/></returns>
        protected async Task<RestSharp.RestResponse> EjecutarLlamadaAsync(string url, RestSharp.Method metodo, List<KeyValuePair<string, string>>? parametros, object? cuerpo, Newtonsoft.Json.JsonConverter[]? converters = null, [System.Runtime.CompilerServices.CallerFilePath] string sourceFilePath = "", [System.Runtime.CompilerServices.CallerMemberName] string memberName = "")
        {
            //comprobamos si hay conexión
            if (!Nucleo.Utilidades.UtilidadesServicioWeb.HayConexion())
            {
                // Connectivity is checked before anything is built, so with no network the call
                // fails at once with the noConexion message and no request is sent.
                Nucleo.Utilidades.Log.e("No hay acceso a internet.", sourceFilePath, memberName);
                throw new WebServiceException(Recursos.Diccionario.Traductor.Traducir("serviciosWeb.error.noConexion"));
            }

            //inicializamos el cliente rest
            RestSharp.RestClientOptions options = new(url)
            {
                Timeout = RequestTimeout,
            };
            // The timeout is set on both the client options and the request; only the request
            // value is raised later for large bodies.
            RestSharp.RestRequest request = new()
            {
                Timeout = RequestTimeout,
                RequestFormat = RestSharp.DataFormat.Json
            };

            //si no tenemos un autenticador establecido pero tenemos token de sesión añadimos cabecera http
            if (Authenticator != null)
            {
                // Basic credentials go on the client options, so they apply to this call's client
                // only.
                options.Authenticator = Authenticator;
            }
            else if (Token != null)
            {
                // The token value becomes the Authorization header as it is; no scheme prefix is
                // added here, and an empty token would still be sent.
                request.AddHeader(HEADER_PARAM_AUTHORIZATION, Token);
            }

            // A new client is built for each call, so options such as the authenticator and
            // timeout never leak between calls; it is disposed when the call returns.
            using RestSharp.RestClient client = new(options, configureDefaultHeaders: null, configureSerialization: null);

            //añadimos parámetros a la cabecera
            request.AddHeader(HEADER_PARAM_MODULO, Nucleo.Ajustes.NombreModulo);
            request.AddHeader(HEADER_PARAM_VERSION_APP, Nucleo.Ajustes.VersionApp);
            // Platform comes from MAUI's Device.RuntimePlatform, while the SO header carries the
            // device version setting.
            request.AddHeader(HEADER_PARAM_PLATAFORMA, Microsoft.Maui.Controls.Device.RuntimePlatform);
            request.AddHeader(HEADER_PARAM_SO, Nucleo.Ajustes.VersionDispositivo);
            request.AddHeader(HEADER_PARAM_IDIOMA, Nucleo.Ajustes.Localizacion);
            request.AddHeader(HEADER_PARAM_USER_AGENT, Nucleo.Ajustes.UserAgent);

            RestSharp.RestResponse restResponse;

            //añadimos parámetros de navegación a la request
            if (parametros != null && parametros.Count > 0)
            {
                foreach (var parametro in parametros)
                {
                    // Each pair becomes a URL query parameter in list order; a null or empty list
                    // adds none.
                    request.AddQueryParameter(parametro.Key, parametro.Value);
                }
            }

            //añadimos cuerpo a la request
            if (cuerpo != null)
            {
                // The caller's converters are used to serialize the body, so date and time-span
                // formats follow whatever the caller passed.
                Nucleo.Utilidades.ConversorJson conversorJson = new(converters);
                string json = conversorJson.ToJson(cuerpo);

                // Size is taken from the Base64 byte-size helper and divided by 1,000,000, giving
                // decimal megabytes; a helper result of 12,000,000 gives 12, which passes the
                // check below.
                double tamanoEnMB = Nucleo.Componentes.Codificador.TamanoEnBytesDeStringEnBase64(json) / (1000 * 1000);

                // Only bodies over 10 MB get their request timeout raised to 300 seconds; the
                // client options keep RequestTimeout, and exactly 10 MB keeps the normal timeout.
                if (tamanoEnMB > 10)
                {
                    Nucleo.Utilidades.Log.w($"Llamada de gran tamaño: {tamanoEnMB} MB");
                    request.Timeout = TimeSpan.FromSeconds(300);
                }

                // The already-serialized JSON string is attached as the body, so RestSharp is not
                // asked to serialize the object again.
                request.AddParameter("text/plain", json, RestSharp.ParameterType.RequestBody);
            }

            // ExecuteAsync reports HTTP and transport failures through the response instead of
            // throwing, which is why IsSuccessful is checked next.
            restResponse = await client.ExecuteAsync(request, metodo);

            if (restResponse == null)
            {
                // A null response is reported with the same generic connection-failure message
                // used for unmapped statuses.
                Nucleo.Utilidades.Log.e($"Respuesta nula", sourceFilePath, memberName);
                throw new WebServiceException(Recursos.Diccionario.Traductor.Traducir("serviciosWeb.error.falloConexion"));
            }
            else if (!restResponse.IsSuccessful)
            {
                var conversorJson = new Nucleo.Utilidades.ConversorJson();
                // A codigo property in the error body marks an error the server reported itself;
                // it is logged at info level, while responses without it log as errors. Either way
                // an exception follows.
                string? codigo = conversorJson.FromJsonObject<string>("codigo", restResponse.Content);
                if (codigo != null)
                {
                    // The log text uses ErrorMessage, else StatusDescription, else the status enum
                    // name, followed by the body when there is one; a 500 with no error message
                    // logs its status description.
                    Nucleo.Utilidades.Log.i($"El servidor ha devuelto un error: {restResponse.ErrorMessage ?? restResponse.StatusDescription ?? Enum.GetName(typeof(System.Net.HttpStatusCode), restResponse.StatusCode)}{(restResponse.Content != null ? $" {restResponse.Content}" : "")}", sourceFilePath, memberName);
                }
                else
                    Nucleo.Utilidades.Log.e($"Fallo en la llamada: {restResponse.ErrorMessage ?? restResponse.StatusDescription ?? Enum.GetName(typeof(System.Net.HttpStatusCode), restResponse.StatusCode)}{(restResponse.Content != null ? $" {restResponse.Content}" : "")}", sourceFilePath, memberName);
                // Statuses map to translated message keys and every branch throws, so an
                // unsuccessful response is never returned; the body and status code travel in the
                // exception for callers to inspect.
                switch (restResponse.StatusCode)
                {
                    case System.Net.HttpStatusCode.NotFound:
                        throw new WebServiceException(Recursos.Diccionario.Traductor.Traducir("serviciosWeb.error.paginaNoEncontrada"), restResponse.Content, restResponse.StatusCode);
                    case System.Net.HttpStatusCode.RequestTimeout:
                    case System.Net.HttpStatusCode.GatewayTimeout:
                        throw new WebServiceException(Recursos.Diccionario.Traductor.Traducir("serviciosWeb.error.timeout"), restResponse.Content, restResponse.StatusCode);
                    case System.Net.HttpStatusCode.Unauthorized:
                        // A 401 gets a different message key depending on whether basic
                        // credentials or the session token were used.
                        if (Authenticator != null)
                        {
                            throw new WebServiceException(Recursos.Diccionario.Traductor.Traducir("serviciosWeb.error.unauthorizedLogin"), restResponse.Content, restResponse.StatusCode);
                        }
                        else
                        {
                            throw new WebServiceException(Recursos.Diccionario.Traductor.Traducir("serviciosWeb.error.unauthorized"), restResponse.Content, restResponse.StatusCode);
                        }
                    case System.Net.HttpStatusCode.InternalServerError:
                        throw new WebServiceException(Recursos.Diccionario.Traductor.Traducir("serviciosWeb.error.errorServidor"), restResponse.Content, restResponse.StatusCode);
                    default:
                        // Any status not listed above uses the generic connection-failure message.
                        throw new WebServiceException(Recursos.Diccionario.Traductor.Traducir("serviciosWeb.error.falloConexion"), restResponse.Content, restResponse.StatusCode);
                }
            }
            else if (Nucleo.Utilidades.UtilidadesServicioWeb.PaginaRenrotixNoEncontrada(restResponse))
            {
                //comprobación de página Renrotix no encontrada (un Ok remoto pero que no tiene el cuerpo de un Ok Renrotix)
                Nucleo.Utilidades.Log.e($"Servidor RENROTIX no encontrado", sourceFilePath, memberName);
                // The exception carries no body and a NotFound status even though the HTTP status
                // itself was successful.
                throw new WebServiceException(Recursos.Diccionario.Traductor.Traducir("serviciosWeb.error.servidorIncorrecto"), null, System.Net.HttpStatusCode.NotFound);
            }

            // Only a successful response that passes the server check reaches here.
            return restResponse;
        }
        /// <summary>
        /// These generic shortcuts only fill in null parameters or body; deserialization happens in
        /// the four-argument generic overload.
        /// </summary>
        [Obsolete("Esta llamada no permite especificar convertidores Json. Usar la llamada específica y tratrar el objeto RestResponse.")]
        protected async Task<T> EjecutarLlamadaAsync<T>(string url, RestSharp.Method metodo, [System.Runtime.CompilerServices.CallerFilePath] string sourceFilePath = "", [System.Runtime.CompilerServices.CallerMemberName] string memberName = "")
        {
            // Null is passed positionally for parametros, matching the list overload below.
            return await this.EjecutarLlamadaAsync<T>(url, metodo, null, cuerpo: null, sourceFilePath, memberName);
        }

        [Obsolete("Esta llamada no permite especificar convertidores Json. Usar la llamada específica y tratrar el objeto RestResponse.")]
        protected async Task<T> EjecutarLlamadaAsync<T>(string url, RestSharp.Method metodo, List<KeyValuePair<string, string>>? parametros, [System.Runtime.CompilerServices.CallerFilePath] string sourceFilePath = "", [System.Runtime.CompilerServices.CallerMemberName] string memberName = "")
        {
            return await this.EjecutarLlamadaAsync<T>(url, metodo, parametros, cuerpo: null, sourceFilePath, memberName);
        }

        [Obsolete("Esta llamada no permite especificar convertidores Json. Usar la llamada específica y tratrar el objeto RestResponse.")]
        protected async Task<T> EjecutarLlamadaAsync<T>(string url, RestSharp.Method metodo, object cuerpo, [System.Runtime.CompilerServices.CallerFilePath] string sourceFilePath = "", [System.Runtime.CompilerServices.CallerMemberName] string memberName = "")
        {
            return await this.EjecutarLlamadaAsync<T>(url, metodo, parametros: null, cuerpo, sourceFilePath, memberName);
        }

        [Obsolete("Esta llamada no permite especificar convertidores Json. Usar la llamada específica y tratrar el objeto RestResponse.")]
        protected async Task<T> EjecutarLlamadaAsync<T>(string url, RestSharp.Method metodo, List<KeyValuePair<string, string>>? parametros, object? cuerpo, [System.Runtime.CompilerServices.CallerFilePath] string sourceFilePath = "", [System.Runtime.CompilerServices.CallerMemberName] string memberName = "")
        {
            // The same converter pair serializes the body and deserializes the response, so both
            // sides use the same date and time-span handling.
            Newtonsoft.Json.JsonConverter[] converters = new Newtonsoft.Json.JsonConverter[] { Nucleo.Utilidades.ConversorJson.DateTimeJsonConverter, Nucleo.Utilidades.ConversorJson.TimeSpanToDateJsonConverter };
            // Content goes to FromJson as it is; error statuses never get here because the inner
            // call throws on them first.
            return new Nucleo.Utilidades.ConversorJson(converters).FromJson<T>((await this.EjecutarLlamadaAsync(url, metodo, parametros, cuerpo, converters, sourceFilePath, memberName)).Content);
        }

        /// <summary>
        /// These shortcuts fill in null parameters or body and return only the envelope's Objeto.
        /// </summary>
        [Obsolete("Esta llamada retorna un 'ResultadoWS<T>. Se abandona este retorno por uno personalizado.")]
        protected async Task<T> EjecutarLlamadaWebService<T>(string url, RestSharp.Method metodo, [System.Runtime.CompilerServices.CallerFilePath] string sourceFilePath = "", [System.Runtime.CompilerServices.CallerMemberName] string memberName = "")
        {
            return await this.EjecutarLlamadaWebService<T>(url, metodo, parametros: null, cuerpo: null, sourceFilePath, memberName);
        }

        [Obsolete("Esta llamada retorna un 'ResultadoWS<T>. Se abandona este retorno por uno personalizado.")]
        protected async Task<T> EjecutarLlamadaWebService<T>(string url, RestSharp.Method metodo, List<KeyValuePair<string, string>>? parametros, [System.Runtime.CompilerServices.CallerFilePath] string sourceFilePath = "", [System.Runtime.CompilerServices.CallerMemberName] string memberName = "")
        {
            return await this.EjecutarLlamadaWebService<T>(url, metodo, parametros, cuerpo: null, sourceFilePath, memberName);
        }

        [Obsolete("Esta llamada retorna un 'ResultadoWS<T>. Se abandona este retorno por uno personalizado.")]
        protected async Task<T> EjecutarLlamadaWebService<T>(string url, RestSharp.Method metodo, object cuerpo, [System.Runtime.CompilerServices.CallerFilePath] string sourceFilePath = "", [System.Runtime.CompilerServices.CallerMemberName] string memberName = "")
        {
            return await this.EjecutarLlamadaWebService<T>(url, metodo, parametros: null, cuerpo, sourceFilePath, memberName);
        }

        [Obsolete("Esta llamada retorna un 'ResultadoWS<T>. Se abandona este retorno por uno personalizado.")]
        protected async Task<T> EjecutarLlamadaWebService<T>(string url, RestSharp.Method metodo, List<KeyValuePair<string, string>>? parametros, object? cuerpo, [System.Runtime.CompilerServices.CallerFilePath] string sourceFilePath = "", [System.Runtime.CompilerServices.CallerMemberName] string memberName = "")
        {
            // A null or zero CodigoRespuesta counts as success; any other value is logged and
            // thrown as ServerException with the envelope's message and code. Code 5 throws, code
            // 0 returns Objeto.
            ModeloJson.RespuestaWS<T> respuesta = await this.EjecutarLlamadaAsync<ModeloJson.RespuestaWS<T>>(url, metodo, parametros, cuerpo, sourceFilePath, memberName);
            if (respuesta.CodigoRespuesta.HasValue && respuesta.CodigoRespuesta.Value != 0)
            {
                Nucleo.Utilidades.Log.e(respuesta.MensajeRespuesta, sourceFilePath, memberName);
                throw new ServerException(respuesta.MensajeRespuesta, respuesta.CodigoRespuesta.Value);
            }
            // Objeto is returned as it is, without a null check.
            return respuesta.Objeto;
        }
    }

    /// <summary>
    /// Clase que contiene las funciones que gestiona la descarga de documentos del servidor.
    /// </summary>
    public class ServicioWebDocumento : ServicioWebBase
    {
        #region VARIABLES CONSTANTES
        //nombres de funciones del ws
        public static string FUNCION_DESCARGA_DOCUMENTO = "descarga";

        //parámetros de la funciones descritas por literales
        public static string PARAMETRO_NOMBRE_MODULO = "NOMBRE_MODULO";
        #endregion

        /// <summary>
        /// Builds UrlServidor/PATH_DOCUMENTO/descarga/{id}, so id 42 gives a URL ending in
        /// /descarga/42, and sends the module name as a query parameter.
        /// </summary>
        public async Task<string> DescargarBinarioDocumento(long idDocumento)
        {
            string url = Nucleo.Ajustes.UrlServidor + "/" + ConstantesServicioWeb.PATH_DOCUMENTO + "/" + FUNCION_DESCARGA_DOCUMENTO + "/" + idDocumento;

            //añadimos parámetros a la navegación
            var parametros = new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>(PARAMETRO_NOMBRE_MODULO, Nucleo.Ajustes.NombreModulo) };

            // Repeats the envelope check of EjecutarLlamadaWebService inline, with the same rule:
            // a null or zero code counts as success.
            ModeloJson.RespuestaWS<string> respuesta = await this.EjecutarLlamadaAsync<ModeloJson.RespuestaWS<string>>(url, RestSharp.Method.Get, parametros);
            if (respuesta.CodigoRespuesta.HasValue && respuesta.CodigoRespuesta.Value != 0)
            {
                Nucleo.Utilidades.Log.e(respuesta.MensajeRespuesta);
                throw new ServerException(respuesta.MensajeRespuesta, respuesta.CodigoRespuesta.Value);
            }
            return respuesta.Objeto;
        }
    }
}
