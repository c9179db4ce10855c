using System.Runtime.CompilerServices;
using System.Text;
using Newtonsoft.Json.Linq;
using RenleZa.Nucleo.Utilidades;

namespace RenleZa.Nucleo.Componentes
{
    /// <summary>
    /// Inicio de sesión único: una página con la web de login del servidor de identidad. Cuando la web
    /// redirige de vuelta con el token de acceso, se cierra y entrega el token a LoginConAccessToken.
    /// </summary>
    public class LoginKeycloak : NavigationPage
    {
        /// <summary>
        /// Dirección a la que vuelve la web de login con el token en el fragmento.
        /// </summary>
        public const string URL_REDIRECCION = "renleza://login";

        private readonly string identificador;
        private readonly string url;
        private readonly WebView webView;

        /// <summary>
        /// Se llama con el token de acceso cuando la web de login lo devuelve.
        /// </summary>
        public Func<string, Task> LoginConAccessToken { get; set; }

        public LoginKeycloak(string identificador, string url)
        {
            this.identificador = identificador;
            this.url = url?.TrimEnd('/');
            webView = new WebView();
            webView.Navigating += WebView_Navigating;
            PushAsync(new ContentPage { Content = webView });
        }

        /// <summary>
        /// Abre la web de login del servidor de identidad.
        /// </summary>
        public async Task IniciarSesion()
        {
            webView.Source = $"{url}/protocol/openid-connect/auth?client_id={Uri.EscapeDataString(identificador ?? "")}" +
                $"&response_type=token&scope=openid&redirect_uri={Uri.EscapeDataString(URL_REDIRECCION)}";
            await Application.Current.MainPage.Navigation.PushModalAsync(this);
        }

        private async void WebView_Navigating(object sender, WebNavigatingEventArgs e)
        {
            if (e.Url == null || !e.Url.StartsWith(URL_REDIRECCION, StringComparison.OrdinalIgnoreCase))
                return;

            e.Cancel = true;
            string accessToken = ObtenerParametro(e.Url, "access_token");
            await Navigation.PopModalAsync();
            try
            {
                if (!string.IsNullOrEmpty(accessToken) && LoginConAccessToken != null)
                    await LoginConAccessToken(accessToken);
            }
            catch (Exception ex)
            {
                // Nadie espera a este evento: el error del token se muestra aquí.
                Log.e("Error en el login Keycloak.", ex);
                UtilidadesDialogos.Alerta(ex.Message);
            }
        }

        /// <summary>
        /// Lee los datos del usuario de las claims del token de acceso.
        /// </summary>
        public InformacionUsuario ObtenerInformacionUsuario(string accessToken)
        {
            string[] partes = accessToken?.Split('.');
            if (partes == null || partes.Length < 2)
                throw new LoginKeycloakException("token no válido");

            string payload = partes[1].Replace('-', '+').Replace('_', '/');
            payload = payload.PadRight(payload.Length + (4 - payload.Length % 4) % 4, '=');
            JObject claims = JObject.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(payload)));
            return new InformacionUsuario { Username = (string)claims["preferred_username"] };
        }

        /// <summary>
        /// Cierra la sesión en el servidor de identidad.
        /// </summary>
        public async Task CerrarSesion(string accessToken)
        {
            using HttpClient cliente = new HttpClient();
            var respuesta = await cliente.GetAsync($"{url}/protocol/openid-connect/logout?client_id={Uri.EscapeDataString(identificador ?? "")}" +
                $"&id_token_hint={Uri.EscapeDataString(accessToken ?? "")}");
            if (!respuesta.IsSuccessStatusCode)
                Log.e($"Logout Keycloak: {(int)respuesta.StatusCode}");
        }

        private static string ObtenerParametro(string direccion, string nombre)
        {
            int inicio = direccion.IndexOfAny(new[] { '#', '?' });
            if (inicio < 0)
                return null;
            foreach (string parametro in direccion.Substring(inicio + 1).Split('&'))
            {
                string[] par = parametro.Split('=', 2);
                if (par.Length == 2 && par[0] == nombre)
                    return Uri.UnescapeDataString(par[1]);
            }
            return null;
        }

        public class InformacionUsuario
        {
            public string Username { get; set; }
        }
    }

    public class LoginKeycloakException : Elementos.ElneTia
    {
        public LoginKeycloakException(string message, [CallerFilePath] string sourceFilePath = "", [CallerMemberName] string memberName = "")
            : base(message, sourceFilePath, memberName) { }
    }
}
