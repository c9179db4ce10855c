/*
 * Provides two login helpers. GetBasicAuth turns a user name and password into an HTTP Basic
 * Authorization header value. FormatearUrlAplicacion turns a server code, bare host or full URL
 * into an https address, and returns null for blank input.
 */
using System;
using System.Text;

namespace RenleZa.Nucleo.Utilidades
{
    public class UtilidadesLogin
    {
        public const int GESTOR_LOGIN_RENROTIX = 1;
        public const int GESTOR_LOGIN_LDAP = 6;
        public const int GESTOR_LOGIN_KEYCLOAK = 8;

        public string GetBasicAuth(string username, string password)
        {
            // Joined as user:password, then UTF-8 encoded and Base64 encoded, so user and pw give
            // user:pw, then dXNlOnB3, and the result Basic dXNlOnB3.
            string credentials = string.Format("{0}:{1}", username, password);
            var bytes = Encoding.UTF8.GetBytes(credentials);
            credentials = Convert.ToBase64String(bytes);
            return string.Format("{0} {1}", "Basic", credentials);
        }

        // <summary>
        // Transforma un código o url del servidor en una url válida
        // Ejemplos:
        // codigoservidor --> https://servidor.example/codigoservidor
        // cliente.servidor.example.com --> https://cliente.servidor.example.com
        // https://beta.servidor.example --> https://beta.servidor.example
        // </summary>
        public static string FormatearUrlAplicacion(string identificadorServidor)
        {
            if (!string.IsNullOrWhiteSpace(identificadorServidor))
            {
                string urlAplicacion;

                string identificador = UtilidadesTexto.EliminarCaracteresEspacio(identificadorServidor);
                // An explicit http or https scheme, in any letter case, is kept as given, so http
                // is not upgraded to https.
                if (identificador.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || identificador.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                {
                    urlAplicacion = identificador;
                }
                else if (!identificador.StartsWith("http://", StringComparison.OrdinalIgnoreCase)
                         && !identificador.StartsWith("https://", StringComparison.OrdinalIgnoreCase) && UtilidadesTexto.ContainsIgnoreCase(identificador, ".com"))
                {
                    // A value containing .com is taken as a host name and only gets the https
                    // prefix.
                    urlAplicacion = "https://" + identificador;
                }
                else
                {
                    // En este caso almacenamos el codigo del servidor que es el código que está al final de la url
                    urlAplicacion = "https://servidor.example/" + identificador;
                }

                return (urlAplicacion);
            }
            return null;
        }
    }
}
