using System;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

using Microsoft.Maui.Networking;

using Newtonsoft.Json;

using RestSharp;

namespace RenleZa.Nucleo.Utilidades
{
    /// <summary>
    /// Clase que contiene métodos de utilidad para la llamada de servicios web.
    /// </summary>
    public static class UtilidadesServicioWeb
    {
        #region CONSTANTES
        /// <summary>
        /// Nombre de parámetro en Web Services que indica que la llamada es para renrotix 4.0.
        /// </summary>
        public const string VALOR_WEB_SERVICE_SYSDATE = "SYSDATE";

        /// <summary>
        /// Nombre del parámetro devuelto en la respuesta del servidor renrotix.
        /// </summary>
        public const string PARAMETRO_SERVIDOR_RENROTIX_ERROR_NUMBER = "errornumber";
        #endregion
        #region PETICIONES HTTP

        /// <summary>
        /// Comprueba si hay conexión a internet.
        /// </summary>
        /// <returns></returns>
        public static bool HayConexion()
        {
            // Only NetworkAccess.Internet counts as connected. ConstrainedInternet, Local and the
            // other states return false.
            return Connectivity.NetworkAccess == NetworkAccess.Internet;
        }
        
        /// <summary>
        /// Comprueba si hay conexión al servidor.
        /// </summary>
        /// <returns></returns>
        public static async Task<bool> HayConexionServidor([CallerFilePath] string sourceFilePath = "", [CallerMemberName] string memberName = "")
        {
            // The device network state is checked first, so no HTTP probe is made while offline.
            bool hayConexion = HayConexion();
         
            if (hayConexion)
            {
                // The caller's file and member are passed on, so the probe's log lines name the
                // original caller.
                hayConexion = await  UtilidadesServicioWeb.ServidorRenrotixAccesible(Ajustes.UrlServidor, sourceFilePath, memberName);
            }

            return hayConexion;
        }

        /// <summary>
        /// Obtiene si el texto recibido es HTML.
        /// </summary>
        /// <param name="texto">Texto de validar si es HTML</param>
        /// <returns>Verdadero si es HTML.</returns>
        public static bool EsHTML(string texto)
        {
            // The \1 backreference requires a closing tag with the same name as the opening one.
            // "<b>x</b>" matches and a lone "<br/>" does not. Without Singleline, ".*?" does not
            // cross line breaks, so "<p>\n</p>" does not match either.
            System.Text.RegularExpressions.Regex tagcheck = new Regex(@"<\s*([^ >]+)[^>]*>.*?<\s*/\s*\1\s*>");
            return tagcheck.IsMatch(texto);
        }

        /// <summary>
        /// Comprueba si en la respuesta de renrotix devuelve el error 404 lo que significa que no se ha encontrado la url solictidada.
        /// </summary>
        /// <param name="response">Respuesta al intentar alcanzar el nombre de dominio Renrotix.</param>
        /// <returns>Verdadero cuando ha ocurrdio el error 404.</returns>
        public static bool PaginaRenrotixNoEncontrada(RestSharp.RestResponse response)
        {
            // With no response URI there is no query to read, so the response is not treated as a
            // 404.
            if (string.IsNullOrWhiteSpace(response.ResponseUri?.ToString()))
            {
                return false;
            }

            // The server reports a missing page through errornumber=404 in the query of the final
            // URI, not through the HTTP status.
            if (System.Web.HttpUtility.ParseQueryString(response.ResponseUri.Query).Get(PARAMETRO_SERVIDOR_RENROTIX_ERROR_NUMBER) != null &&
                System.Web.HttpUtility.ParseQueryString(response.ResponseUri.Query).Get(PARAMETRO_SERVIDOR_RENROTIX_ERROR_NUMBER).Equals("404"))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Comprueba si esta alcanzable.
        /// </summary>
        /// <param name="urlServidor">Url del servidor renrotix.</param>
        /// <returns>Verdadero cuando esta alcanzable.</returns>
        public static async Task<bool> ServidorRenrotixAccesible(string urlServidor = null, [CallerFilePath] string sourceFilePath = "", [CallerMemberName] string memberName = "")
        {
            // A null urlServidor falls back to Ajustes.UrlServidor. The probe always targets
            // /psp/licenciar under that base.
            string urlDominio = (urlServidor ?? Ajustes.UrlServidor) + "/psp/licenciar";
            Log.i("Inicio proceso para comprobar el acceso al servidor RENROTIX.");

            System.Diagnostics.Stopwatch timer = new Stopwatch(); 
            timer.Start();

            try
            {
                var clienteRestClient = new RestClient(new RestClientOptions(urlDominio) { ThrowOnAnyError = false, Timeout = TimeSpan.FromMilliseconds(5000) });

                RestRequest request = null;
                request = new RestRequest()
                {
                    Timeout = TimeSpan.FromSeconds(5),
                    RequestFormat = DataFormat.Json
                };

                RestSharp.RestResponse response = null;

                int Timeout = 5000;
                var timeoutTokenSource = new CancellationTokenSource();
                timeoutTokenSource.CancelAfter(Timeout);
                var httpTask = clienteRestClient.GetAsync(request, timeoutTokenSource.Token);
      
                // Task.Delay(-1, token) only ends when the 5 s token fires. WhenAny then returns
                // the delay, so the check gives up after 5 s even if the HTTP task has not yet
                // honoured cancellation.
                if (await Task.WhenAny(httpTask, Task.Delay(-1, timeoutTokenSource.Token)) == httpTask)
                {
                    response = await httpTask;
                }
                else
                {
                    timer.Stop();
                    Log.i("Servidor RENROTIX no encontrado tras " + timer.Elapsed.TotalSeconds + "s.", sourceFilePath, memberName);
                    return false;
                }

                if (response == null)
                {
                    timer.Stop();
                    Log.i("Servidor RENROTIX no encontrado tras " + timer.Elapsed.TotalSeconds + "s.", sourceFilePath, memberName);
                    return false;
                }

                // Transport failures such as errors, timeouts and aborts stop here. RestSharp
                // marks HTTP error status codes as Completed, so those go on to the next checks.
                if(response.ResponseStatus != ResponseStatus.Completed)
                {
                    timer.Stop();
                    Log.i("Servidor RENROTIX no encontrado tras " + timer.Elapsed.TotalSeconds + "s.", sourceFilePath, memberName);
                    return false;
                }

                if (response.Content == null)
                {
                    timer.Stop();
                    Log.i("Servidor RENROTIX no encontrado tras " + timer.Elapsed.TotalSeconds + "s.", sourceFilePath, memberName);
                    return false;
                }

                if (PaginaRenrotixNoEncontrada(response))
                {
                    timer.Stop();
                    Log.i("Servidor RENROTIX no encontrado tras " + timer.Elapsed.TotalSeconds + "s.", sourceFilePath, memberName);
                    return false;
                }

                timer.Stop();
                Log.i("Servidor RENROTIX alcanzado en en " + timer.Elapsed.TotalSeconds + "s.", sourceFilePath, memberName);
                // A reply counts as the server only if its body contains "fichero". Any other
                // completed reply returns false, although the log line says the server was
                // reached.
                return response.Content.Contains("fichero");
            }
            catch (Exception ex)
            {
                timer.Stop();
                Log.e("Ha ocurrido un error al comprobar si el servidor es accesible tras " + timer.Elapsed.TotalSeconds + "s.", ex, sourceFilePath, memberName);
                return false;
            }
        }

        #endregion
    }
}
