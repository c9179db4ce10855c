/*
 * Backs the login screen: its properties copy each edited field into the persisted Ajustes
 * settings, and its commands drive the login flow. When the screen starts or resumes outside test
 * mode, a fixed server is selected and CargarDatosServidor fetches that server's pre-login data,
 * keeping its GestorLogin value. Login then dispatches on GestorLogin: credential logins go
 * through ServicioSesion.IniciarSesion, while code 8 opens a Keycloak web login whose access token
 * is turned into a session. A successful session pushes PaginaBaseVista, or pops the modal when
 * ActualizarSesion is set, meaning the screen was opened to renew an existing session.
 */
using RenleZa.Nucleo;
using RenleZa.Nucleo.Componentes;
using RenleZa.Nucleo.Elementos;
using RenleZa.Nucleo.Modelo;
using RenleZa.Nucleo.Utilidades;
using RenleZa.Negocio.Servicio;
using RenleZa.Presentacion.Vista;
using RenleZa.Recursos;
using RenleZa.Recursos.Diccionario;
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Maui.Controls;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Graphics;
using Colors = Microsoft.Maui.Graphics.Colors;
using System.Windows.Input;

namespace RenleZa.Presentacion.ModeloVista
{
    public class LoginModeloVista : BaseModeloVista
    {
        #region Propiedades

        /// <summary>
        /// Fixed at construction and read by AcercaDe and NavegarPaginaPrincipal to choose between
        /// pushing on the main navigation and working within a modal stack, and passed to both
        /// session services.
        /// </summary>
        public bool ActualizarSesion { get; }

        /// <summary>
        /// Built once when the object is created, so a VersionApp of 1.2 shows as "ver. 1.2".
        /// </summary>
        public string VersionApp { get; } = $"ver. {Ajustes.VersionApp}";

        private int? _GestorLogin;
        /// <summary>
        /// Set only by CargarDatosServidor from the server's pre-login data, and null when that
        /// load fails; Login switches on this value, so while it is null the login command does
        /// nothing.
        /// </summary>
        public int? GestorLogin
        {
            get => _GestorLogin;
            set => SetValue(ref _GestorLogin, value);
        }

        private string _usuario = Ajustes.NombreUsuarioPantalla;
        public string Usuario
        {
            get => _usuario;
            set
            {
                SetValue(ref _usuario, value);
                // Every edit is written straight back to the settings, so the last typed user name
                // is what the field starts with next time.
                Ajustes.NombreUsuarioPantalla = value;
            }
        }

        private string _password = Ajustes.PwdUsuario;
        public string Password
        {
            get => _password;
            set
            {
                SetValue(ref _password, value);
                // The password is persisted only if RecordarPwd is true at the moment of the edit;
                // otherwise the stored value is cleared to null. Changing RecordarPwd alone does
                // not rewrite the stored password; that happens on the next Password edit.
                Ajustes.PwdUsuario = Ajustes.RecordarPwd ? value : null;
            }
        }

        private string _servidor;
        public string Servidor
        {
            get => _servidor;
            set
            {
                SetValue(ref _servidor, value);
                Ajustes.IdentificadorServidorPantalla = value;
                // Unless the base flag _FirstTimeAppearing is set, editing the server clears the
                // stored IdentificadorServidor while keeping the displayed identifier in
                // IdentificadorServidorPantalla.
                if (!_FirstTimeAppearing)
                {
                    Ajustes.IdentificadorServidor = null;
                }
            }
        }

        private bool _recordarPwd = Ajustes.RecordarPwd;
        public bool RecordarPwd
        {
            get => _recordarPwd;
            set
            {
                SetValue(ref _recordarPwd, value);
                Ajustes.RecordarPwd = value;
            }
        }

        private bool _aceptarPolitica = Ajustes.AceptarPolitica;
        public bool AceptarPolitica
        {
            get => _aceptarPolitica;
            set
            {
                SetValue(ref _aceptarPolitica, value);
                Ajustes.AceptarPolitica = value;
            }
        }

        private bool _mostrarCargando;
        public bool MostrarCargando
        {
            get => _mostrarCargando;
            set => SetValue(ref _mostrarCargando, value);
        }

        private bool _DatosServidorCargando;
        public bool DatosServidorCargando
        {
            get => _DatosServidorCargando;
            set => SetValue(ref _DatosServidorCargando, value);
        }

        /// <summary>
        /// Starts true and is flipped by CommandPasswordIsPassword through
        /// CambiarPasswordIsPassword.
        /// </summary>
        private bool _PasswordIsPassword = true;
        public bool PasswordIsPassword
        {
            get => _PasswordIsPassword;
            set => SetValue(ref _PasswordIsPassword, value);
        }

        #region Comandos

        /// <summary>
        /// Each read of these properties builds a new command object around the same private
        /// method.
        /// </summary>
        public IAsyncCommand CommandAcercaDe => new AsyncCommand(AcercaDe);
        public IAsyncCommand CommandLogin => new AsyncCommand(Login);

        public IAsyncCommand CommandRenrotixInfo => new AsyncCommand(WebRenrotix);
        public IAsyncCommand CommandPolitica => new AsyncCommand(Politica);

        public IAsyncCommand CommandAsyncCargarDatosServidor => new AsyncCommand(CargarDatosServidorBoton);

        public ICommand CommandPasswordIsPassword => new Command(CambiarPasswordIsPassword);
        #endregion

        #endregion

        #region Constructor

        public LoginModeloVista(bool actualizarSesion)
        {
            ActualizarSesion = actualizarSesion;
            if (Ajustes.GestorLogin != null)
            {
                // Assigns the backing field rather than the property so the Servidor setter's
                // writes to Ajustes do not run during construction.
                _servidor = Ajustes.IdentificadorServidorPantalla;
            }
        }

        #endregion

        #region Metodos

        public override void OnStart()
        {
            base.OnStart();
            // Outside test mode the server is forced to a fixed identifier and URL, and its
            // pre-login data is loaded without awaiting, so OnStart returns before GestorLogin is
            // known.
            if (!Ajustes.ModoPruebas)
            {
                Servidor = "taldelio";
                Ajustes.IdentificadorServidorPantalla = Servidor;
                // Written after the Servidor assignment on purpose: the setter may clear
                // IdentificadorServidor, and this line restores it.
                Ajustes.IdentificadorServidor = "taldelio";
                Ajustes.UrlServidor = "https://servidor.example/taldelio";
                _ = CargarDatosServidor().SafeFireAndForget(false);
            }
            if (Ajustes.GestorLogin != null)
            {
                // Reassigns Servidor from the stored display identifier, running the setter's side
                // effects again.
                Servidor = Ajustes.IdentificadorServidorPantalla;
            }
        }

        /// <summary>
        /// Repeats the test-mode server setup from OnStart so the pre-login data is reloaded each
        /// time the app resumes, without the GestorLogin check.
        /// </summary>
        public override void OnResume()
        {
            base.OnResume();
            if (!Ajustes.ModoPruebas)
            {
                Servidor = "taldelio";
                Ajustes.IdentificadorServidorPantalla = Servidor;
                Ajustes.IdentificadorServidor = "taldelio";
                Ajustes.UrlServidor = "https://servidor.example/taldelio";
                _ = CargarDatosServidor().SafeFireAndForget(false);
            }
        }

        private async Task AcercaDe()
        {
            // The action runs only when DisableClick returns true, and EnableClick is called once
            // it finishes.
            if (DisableClick())
            {
                if (!ActualizarSesion)
                {
                    await Application.Current.MainPage.Navigation.PushAsync(new AcercaDeVista()).SafeFireAndForget(false);
                }
                else
                {
                    // When renewing a session the about page is pushed inside the NavigationPage
                    // found by PaginaModalEstaEnTop; if none is found nothing is shown, but
                    // EnableClick still runs.
                    if (UtilidadesPresentacion.PaginaModalEstaEnTop<NavigationPage>(out NavigationPage paginaActiva))
                        await paginaActiva.PushAsync(new AcercaDeVista()).SafeFireAndForget(false);
                }
                EnableClick();
            }
        }

        private async Task Politica()
        {
            if (DisableClick())
            {
                // Opens the privacy policy link from settings with the system launcher.
                await Launcher.OpenAsync(new Uri(Ajustes.EnlacePoliticaPrivacidadApp));
                EnableClick();
            }
        }

        private async Task WebRenrotix()
        {
            if (DisableClick())
            {
                // Opens the web link from settings in the same way as Politica.
                await Launcher.OpenAsync(new Uri(Ajustes.EnlaceWeb));
                EnableClick();
            }
        }

        #region Login

        private async Task Login()
        {
            // Code 6 routes to the LDAP check, 8 to the Keycloak web login, null does nothing, and
            // any other value uses the plain credential check; both credential paths end in
            // LoginUsuarioPsw.
            switch (GestorLogin)
            {
                case null:
                    break;
                case 6:
                    await LoginLDAP();
                    break;
                case 8:
                    await LoginKeycloak();
                    break;
                default:
                    await LoginRenrotix();
                    break;
            }
        }

        private async Task LoginRenrotix()
        {
            if (ComprobarCamposLoginRenrotix())
            {
                await LoginUsuarioPsw(Usuario, Password, false);
            }
        }

        private async Task LoginLDAP()
        {
            if (ComprobarCamposLoginLDAP())
            {
                await LoginUsuarioPsw(Usuario, Password, false);
            }
        }

        private async Task LoginKeycloak()
        {
            if (ComprobarCamposLoginKEYCLOAK())
            {
                // The Keycloak page gets the client identifier and URL from settings and the app's
                // bar colours.
                LoginKeycloak loginKeycloak = new LoginKeycloak(Ajustes.IdentificadorKeyCloack, Ajustes.UrlKeycloack)
                {
                    BarTextColor = Colors.Black,
                    BarBackgroundColor = RecursosInfo.GrisRenrotix
                };
                // Runs when the web login delivers an access token; the token is stored in
                // settings before choosing the session path.
                loginKeycloak.LoginConAccessToken = async (access_token) =>
                {
                    Ajustes.TokenKeyCloak = access_token;

                    // With the TOKEN_LOGIN_V2 functionality the token itself opens the session;
                    // otherwise the user name is read from the token and passed to the credential
                    // login with an empty password.
                    if (UtilidadesSeguridad.UsuarioTieneTokenFuncionalidad(Constantes.TOKEN_LOGIN_V2))
                        await LoginKeycloack(access_token, false);
                    else
                    {
                        string username = loginKeycloak.ObtenerInformacionUsuario(access_token)?.Username;
                        if (string.IsNullOrWhiteSpace(username))
                            throw new LoginKeycloakException("username nulo");
                        await LoginUsuarioPsw(username, "", false);
                    }
                };
                try
                {
                    await loginKeycloak.IniciarSesion();
                }
                catch (Exception e)
                {
                    // Only exceptions raised while opening the web login reach this handler.
                    await TratarExcepcionAsync(e, "Error no controlado al abrir el webView de Login Keycloak");
                }
            }
        }

        private async Task LoginUsuarioPsw(string nombreUsuario, string pwd, bool bajaSesion)
        {
            ServicioSesion servicioSesion = new ServicioSesion();
            // MostrarCargando is set before the call and reset in finally, so the loading
            // indicator goes off on success, on a dialog, on an exception and on a null session.
            MostrarCargando = true;
            try
            {
                Sesion sesion = await servicioSesion.IniciarSesion(nombreUsuario, pwd, bajaSesion, ActualizarSesion);
                if (sesion != null)
                {
                    // Response code 0 means success and leads to navigation; -1 asks the user a
                    // question; any other code shows the message as an alert.
                    if (sesion.CodigoRespuesta == 0)
                    {
                        await NavegarPaginaPrincipal();
                    }
                    else if (sesion.CodigoRespuesta == -1)
                    {
                        // The message is split on a blank line into a title and a body. For
                        // example, "A\n\nB" gives title "A" and body "B"; a message with no blank
                        // line is shown whole with no title, and any parts after the second are
                        // dropped.
                        string[] textos = sesion.MensajeRespuesta.Split(new[] { "\n\n" }, StringSplitOptions.None);
                        string titulo = textos.Length >= 2 ? textos[0] : null;
                        if (await UtilidadesDialogos.Pregunta(textos.Length >= 2 ? textos[1] : sesion.MensajeRespuesta, titulo))
                        {
                            // If the user confirms, the same login is retried with bajaSesion
                            // true; a second -1 asks again.
                            await LoginUsuarioPsw(nombreUsuario, pwd, true);
                        }
                    }
                    else
                    {
                        UtilidadesDialogos.Alerta(sesion.MensajeRespuesta);
                    }
                }
            }
            catch (Exception e)
            {
                TratarExcepcion(e, "Error no controlado en el Login", null, Traductor.Traducir("login.error.titulo"));
            }
            finally
            {
                MostrarCargando = false;
            }
        }

        private async Task LoginKeycloack(string accessToken, bool bajaSesion)
        {
            ServicioSesion servicioSesion = new ServicioSesion();
            MostrarCargando = true;
            try
            {

                // Same response handling as LoginUsuarioPsw, but using the Keycloak access token
                // and with no null check on the returned session.
                Sesion sesion = await servicioSesion.IniciarSesionKeycloack(accessToken, bajaSesion, ActualizarSesion);
                if (sesion.CodigoRespuesta == 0)
                {
                    await NavegarPaginaPrincipal();
                }
                else if (sesion.CodigoRespuesta == -1)
                {
                    string[] textos = sesion.MensajeRespuesta.Split(new[] { "\n\n" }, StringSplitOptions.None);
                    string titulo = textos.Length >= 2 ? textos[0] : null;
                    if (await UtilidadesDialogos.Pregunta(textos.Length >= 2 ? textos[1] : sesion.MensajeRespuesta, titulo))
                    {
                        // On confirmation the same token is retried with bajaSesion true.
                        await LoginKeycloack(accessToken, true);
                    }
                }
                else
                {
                    UtilidadesDialogos.Alerta(sesion.MensajeRespuesta);
                }
            }
            catch (Exception e)
            {
                TratarExcepcion(e, "Error no controlado en el Login", null, Traductor.Traducir("login.error.titulo"));
            }
            finally
            {
                MostrarCargando = false;
            }
        }

        private async Task NavegarPaginaPrincipal()
        {
            if (!ActualizarSesion)
            {
                // Pushes PaginaBaseVista on the main thread and, once the push finishes, removes
                // whichever page is first in the navigation stack, so the new page replaces the
                // root.
                await MainThread.InvokeOnMainThreadAsync(async () => await Application.Current.MainPage.Navigation.PushAsync(new PaginaBaseVista())
                                        .ContinueWith(t => MainThread.InvokeOnMainThreadAsync(() => Application.Current.MainPage.Navigation.RemovePage(Application.Current.MainPage.Navigation.NavigationStack.FirstOrDefault()))));
            }
            else
            {
                // When renewing a session, closing the modal returns the user to the screen they
                // were on.
                await Application.Current.MainPage.Navigation.PopModalAsync();
            }
        }
        #endregion

        private async Task CargarDatosServidorBoton()
        {
            await CargarDatosServidor();
            // After a manual reload, a server whose code is 8 goes straight into the Keycloak web
            // login without awaiting it.
            if (GestorLogin == 8)
            {
                _ = LoginKeycloak().SafeFireAndForget(false);
            }
        }

        public async Task CargarDatosServidor()
        {
            // The body runs only when BloquearMetodo returns true, and LiberarMetodo sits in
            // finally so it runs even if the service call throws.
            if (BloquearMetodo())
            {
                DatosServidorCargando = true;
                try
                {
                    ServicioGenericos servicioGenericos = new ServicioGenericos();
                    // With a blank server nothing is requested and GestorLogin keeps its previous
                    // value.
                    if (!string.IsNullOrWhiteSpace(Servidor))
                    {
                        var datosServidorPreLogin = await servicioGenericos.ObtenerDatosServidorPreLogin(Servidor);
                        GestorLogin = datosServidorPreLogin.GestorLogin;
                    }
                }
                catch (Exception e)
                {
                    TratarExcepcion(e, "Error no controlado al cargar datos de servidor");
                    // A failed load resets GestorLogin to null, which leaves Login with nothing to
                    // do until the next successful load.
                    GestorLogin = null;
                }
                finally
                {
                    DatosServidorCargando = false;
                    LiberarMetodo();
                }
            }
        }

        private bool ComprobarCamposLoginRenrotix()
        {
            // Checks run in order and stop at the first failure, so only one alert is shown: user,
            // then password, then server, then policy acceptance.
            bool result = true;
            if (string.IsNullOrWhiteSpace(Usuario))
            {
                UtilidadesDialogos.Alerta(Traductor.Traducir("login.campoUsuarioVacio"));
                result = false;
            }
            else if (string.IsNullOrWhiteSpace(Password))
            {
                UtilidadesDialogos.Alerta(Traductor.Traducir("login.campoPdwVacio"));
                result = false;
            }
            else if (string.IsNullOrWhiteSpace(Servidor))
            {
                UtilidadesDialogos.Alerta(Traductor.Traducir("login.campoServidorVacio"));
                result = false;
            }
            else if (!AceptarPolitica)
            {
                UtilidadesDialogos.Alerta(Traductor.Traducir("login.politicaNoAceptada"));
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Applies the same four checks in the same order as ComprobarCamposLoginRenrotix.
        /// </summary>
        private bool ComprobarCamposLoginLDAP()
        {
            bool result = true;
            if (string.IsNullOrWhiteSpace(Usuario))
            {
                UtilidadesDialogos.Alerta(Traductor.Traducir("login.campoUsuarioVacio"));
                result = false;
            }
            else if (string.IsNullOrWhiteSpace(Password))
            {
                UtilidadesDialogos.Alerta(Traductor.Traducir("login.campoPdwVacio"));
                result = false;
            }
            else if (string.IsNullOrWhiteSpace(Servidor))
            {
                UtilidadesDialogos.Alerta(Traductor.Traducir("login.campoServidorVacio"));
                result = false;
            }
            else if (!AceptarPolitica)
            {
                UtilidadesDialogos.Alerta(Traductor.Traducir("login.politicaNoAceptada"));
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Only server and policy are checked because the Keycloak path gets its credentials from
        /// the web login.
        /// </summary>
        private bool ComprobarCamposLoginKEYCLOAK()
        {
            bool result = true;
            if (string.IsNullOrWhiteSpace(Servidor))
            {
                UtilidadesDialogos.Alerta(Traductor.Traducir("login.campoServidorVacio"));
                result = false;
            }
            else if (!AceptarPolitica)
            {
                UtilidadesDialogos.Alerta(Traductor.Traducir("login.politicaNoAceptada"));
                result = false;
            }
            return result;
        }

        private void CambiarPasswordIsPassword()
        {
            PasswordIsPassword = !PasswordIsPassword;
        }

        #endregion
        
        /// <summary>
        /// Returns false on every call and has no other effect.
        /// </summary>
        public override bool OnBackButtonPressed()
        {
            return false;
        }
    }
}
