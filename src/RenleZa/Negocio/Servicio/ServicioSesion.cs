/*
 * Signs the user in against the server, either with name and password or with an access token, and
 * on a first successful login wipes the previous user's local data before storing the new session
 * in Ajustes. Server error codes for an expired password or a required second factor are handled
 * by opening modal screens, waiting for them to close, and retrying the login with what they
 * return. Logout only clears local settings, after trying a remote logout when the matching login
 * manager is configured. Later checks of the stored session can send the user back to the login
 * screen.
 */
using System;
using System.Linq;
using System.Threading.Tasks;

using RenleZa.Nucleo;
using RenleZa.Nucleo.Componentes;
using RenleZa.Nucleo.Modelo;
using RenleZa.Nucleo.Utilidades;
using RenleZa.Persistencia;
using RenleZa.Persistencia.BaseDatos;
using RenleZa.Presentacion.Vista;
using RenleZa.Recursos.Diccionario;
using RenleZa.ServicioWeb;
using RenleZa.ServicioWeb.Modelo;
using RenleZa.ServicioWeb.Servicio;

using Microsoft.Maui.Controls;

namespace RenleZa.Negocio.Servicio
{
    public class ServicioSesion
    {
        /// <summary>
        /// Compared with Ajustes.GestorLogin in BorrarDatosSesion to decide whether the remote
        /// token logout runs before local data is cleared.
        /// </summary>
        private const int GESTOR_LOGIN_KEYCLOAK = 8;

        /// <summary>
        /// Starts a login with no second factor. The expired-password retry also re-enters here, so
        /// any TFA method and code are dropped on that retry.
        /// </summary>
        public async Task<Sesion> IniciarSesion(string nombreUsuario, string pwd, bool bajaSesion, bool actualizarSesion) =>
            await this.IniciarSesion(nombreUsuario, pwd, bajaSesion, actualizarSesion, null, null);

        /// <summary>
        /// Validates input and connectivity, calls the login service, and on the two handled error
        /// codes shows screens and calls itself again with the new password or the TFA method and
        /// code. Any other exception, including other WebServiceException codes, reaches the
        /// caller.
        /// </summary>
        public async Task<Sesion> IniciarSesion(string nombreUsuario, string pwd, bool bajaSesion, bool actualizarSesion, string metodoTFA, string codigoTFA)
        {
            // email and pushToken are always sent empty from here. The device fields are read from
            // Ajustes on every call.
            string email = string.Empty;
            string idDispositivo = Ajustes.IdDispositivo;
            string versionDispositivo = Ajustes.VersionDispositivo;
            string fabricante = Ajustes.FabricanteDispositivo;
            string modelo = Ajustes.ModeloDispositivo;
            string pushToken = string.Empty;
            string timeZone = Ajustes.TimeZone.ToString();

            // A blank user name fails before the connectivity check, as a NegocioException rather
            // than a WebServiceException.
            if (string.IsNullOrWhiteSpace(nombreUsuario))
            {
                Log.e("Falta información de pantalla.");
                throw new NegocioException(Traductor.Traducir("login.errorObtenerSesion"));
            }

            if (!UtilidadesServicioWeb.HayConexion())
            {
                Log.e("No hay acceso a internet.");
                throw new WebServiceException(Traductor.Traducir("serviciosWeb.error.noConexion"));
            }

            try
            {
                var servicioWebSesion = new ServicioWebSesion(nombreUsuario, pwd);
                var sesion = await servicioWebSesion.Login(nombreUsuario, pwd, email, idDispositivo, versionDispositivo, fabricante, modelo, pushToken, bajaSesion, timeZone, actualizarSesion, metodoTFA, codigoTFA);

                // Local data changes only on success (CodigoRespuesta 0) when this is not a
                // refresh. EliminarDatosLogin must run first because it nulls TokenSesion,
                // IdUsuario and the other fields that GuardarDatosSesion then writes.
                if (sesion.CodigoRespuesta == 0 && !actualizarSesion)
                {
                    // Eliminar los datos del último usuario logueado
                    EliminarDatosLogin();
                    GuardarDatosSesion(nombreUsuario, pwd, sesion);
                }
                // A non-zero CodigoRespuesta, or actualizarSesion true, returns the session
                // without touching stored data.
                return sesion;
            }
            catch (WebServiceException ex) when (ConstantesServicioWeb.CODIGO_WS_ERROR_PASSWORD_CADUCADA.Equals(ex.Codigo))
            {
                // The change-password screen blocks until it is closed, and the login is retried
                // with the password it returns. If the server reports expiry again, the same cycle
                // repeats.
                string nuevaPassword = await MostrarPantallaCambiarPasswordYEsperar(nombreUsuario);
                return await IniciarSesion(nombreUsuario, nuevaPassword, bajaSesion, actualizarSesion);
            }
            catch (WebServiceException ex) when (ConstantesServicioWeb.CODIGO_WS_ERROR_TFA_NECESARIO.Equals(ex.Codigo))
            {
                // With several factor options the user picks one, and with exactly one it is used
                // directly. With none, metodoTFA keeps what the caller passed (null on a first
                // attempt).
                if (ex.Opciones2FA.Count > 1)
                    metodoTFA = await MostrarPantallaSelectorTFAYEsperar(false);
                else if (ex.Opciones2FA.Count == 1)
                    metodoTFA = ex.Opciones2FA.First();

                // Each code screen waits until it is closed. Its code and the chosen method are
                // then sent with the original password on a fresh login call.
                if (Constantes.OTP_BY_EMAIL.Equals(metodoTFA))
                {
                    codigoTFA = await MostrarPantallaTFAMailYEsperar(false, false);
                    metodoTFA = Constantes.OTP_BY_EMAIL;
                }
                else if (Constantes.TOTP_BY_AUTHENTICATOR.Equals(metodoTFA))
                {
                    codigoTFA = await MostrarPantallaTFAAthenticatorYEsperar(false, false);
                    metodoTFA = Constantes.TOTP_BY_AUTHENTICATOR;
                }
                else
                {
                    // For a method that matches neither constant, a blocking error page is shown
                    // and null is returned, so callers must handle a null session.
                    await Application.Current.MainPage.Navigation.PushModalAsync(new PaginaErrorBloqueanteVista(Traductor.Traducir("general.tituloTFANecesario"), ex.Message, "icono_aviso"));
                    return null;
                }

                // The nested call has its own catch clauses, so a second TFA-required answer runs
                // this branch again.
                return await this.IniciarSesion(nombreUsuario, pwd, bajaSesion, actualizarSesion, metodoTFA, codigoTFA);
            }
        }

        /// <summary>
        /// Follows the same success path as the password login, but with no blank-input check and
        /// no handling of expired-password or TFA codes, so every WebServiceException from
        /// LoginKeyCloack reaches the caller.
        /// </summary>
        public async Task<Sesion> IniciarSesionKeycloack(string accessToken, bool bajaSesion, bool actualizarSesion)
        {
            string idDispositivo = Ajustes.IdDispositivo;
            string versionDispositivo = Ajustes.VersionDispositivo;
            string fabricante = Ajustes.FabricanteDispositivo;
            string modelo = Ajustes.ModeloDispositivo;
            string pushToken = string.Empty;
            string timeZone = Ajustes.TimeZone.ToString();

            if (!UtilidadesServicioWeb.HayConexion())
            {
                Log.e("No hay acceso a internet.");
                throw new WebServiceException(Traductor.Traducir("serviciosWeb.error.noConexion"));
            }

            var servicioWebSesion = new ServicioWebSesion();
            var sesion = await servicioWebSesion.LoginKeyCloack(accessToken, idDispositivo, versionDispositivo, fabricante, modelo, pushToken, bajaSesion, timeZone, actualizarSesion);

            if (sesion.CodigoRespuesta == 0 && !actualizarSesion)
            {
                // Eliminar los datos del último usuario logueado
                EliminarDatosLogin();
                // No password is stored, and the user name comes from the session itself. If the
                // session has none, NombreUsuario stays null, because GuardarDatosSesion falls
                // back to this same value.
                GuardarDatosSesion(sesion.NombreUsuario, null, sesion);
            }
            return sesion;
        }

        /// <summary>
        /// Only clears local state through BorrarDatosSesion, which always returns true.
        /// </summary>
        public bool CerrarSesion() => BorrarDatosSesion();

        /// <summary>
        /// Clears the token and identity settings plus UrlServidor and
        /// IdentificadorNotificacionApp. Unlike EliminarDatosLogin, it leaves PwdUsuario, the
        /// cache, the database and the files in place.
        /// </summary>
        public static bool BorrarDatosSesion()
        {
            // The remote logout is attempted first. Any failure is only logged and TokenKeyCloak
            // is cleared anyway, so local logout never waits on a successful network call.
            if (GESTOR_LOGIN_KEYCLOAK.Equals(Ajustes.GestorLogin))
            {
                LoginKeycloak loginKeycloak = new LoginKeycloak(Ajustes.IdentificadorKeyCloack, Ajustes.UrlKeycloack);
                try
                {
                    loginKeycloak.CerrarSesion(Ajustes.TokenKeyCloak);
                }
                catch (Exception e)
                {
                    Log.e("Ha ocurrido un error en el logout Keycloak.", e);
                }
                Ajustes.TokenKeyCloak = null;
            }

            Ajustes.TokenSesion = null;
            Ajustes.IdUsuario = null;
            Ajustes.IdSesion = null;
            Ajustes.NombreUsuario = null;
            Ajustes.UrlServidor = null;
            Ajustes.AccionesUsuario = null;
            Ajustes.ReglasUsuario = null;
            Ajustes.IdentificadorNotificacionApp = null;

            return true;
        }


        /// <summary>
        /// Deletes the whole cache, the login data in the database, the files in the documents and
        /// temporary folders, and the per-user settings, including the stored password, the contact
        /// data and the header and menu images.
        /// </summary>
        public virtual void EliminarDatosLogin()
        {
            // Borramos todo lo que hemos descargado anteriormente.
            Cache.EliminarTodo();

            // Borrar datos templates cabecera y menu lateral
            Ajustes.IdImagenCabecera = null;
            Ajustes.IdImagenMenuLateral = null;

            // Borramos los datos de la anterior sesion
            Ajustes.TokenSesion = null;
            Ajustes.IdUsuario = null;
            Ajustes.IdSesion = null;
            Ajustes.NombreUsuario = null;
            Ajustes.PwdUsuario = null;
            Ajustes.AccionesUsuario = null;
            Ajustes.ReglasUsuario = null;

            ControladorBaseDatos.EliminarDatosBDLogin();
            UtilidadesArchivos.EliminarArchivosEnDocumentos();
            UtilidadesArchivos.EliminarArchivosEnTemporal();

            Ajustes.TextoContacto = null;
            Ajustes.CorreoContacto = null;
            Ajustes.NumeroContacto = null;

            Ajustes.IdIconoAtrasMenu = null;
            Ajustes.IdIconoSolicitudDirecta = null;
            Ajustes.TituloSolicitudDirecta = null;
        }

        /// <summary>
        /// Both login paths call this right after EliminarDatosLogin to copy the server session
        /// into Ajustes.
        /// </summary>
        public void GuardarDatosSesion(string nombreUsuario, string pwd, Sesion sesion)
        {
            long? idUsuario;
            long? idSesion;
            // Servers at or above VERSION_RENROTIX_12_6 send the ids in the session; for older
            // ones they are read out of the token. Convert.ToInt64 turns a null from those helpers
            // into 0 and throws on non-numeric text.
            if (UtilidadesSeguridad.ComprobarVersionRenrotixMayorIgual(Ajustes.VersionRenrotix, Constantes.VERSION_RENROTIX_12_6))
            {
                idUsuario = sesion.IdUsuario;
                idSesion = sesion.IdSesion;
            }
            else
            {
                idUsuario = Convert.ToInt64(UtilidadesSeguridad.ObtenerIdUsuarioToken(sesion.Token));
                idSesion = Convert.ToInt64(UtilidadesSeguridad.ObtenerIdSesionToken(sesion.Token));
            }


            // The password is kept only when RecordarPwd is set; otherwise PwdUsuario is written
            // as null. The token login always passes null.
            string pwdEncriptada = Ajustes.RecordarPwd ? pwd : null;
            var listaAcciones = sesion.Acciones;
            var listaReglas = sesion.Reglas;

            Ajustes.EnviarLog = sesion.EnviarLog;
            Ajustes.TokenSesion = sesion.Token;
            Ajustes.IdUsuario = idUsuario;
            Ajustes.IdSesion = idSesion;
            // The server's user name wins, and the typed name is used only when the session
            // carries none.
            Ajustes.NombreUsuario = sesion.NombreUsuario == null ? nombreUsuario : sesion.NombreUsuario;
            Ajustes.PwdUsuario = pwdEncriptada;
            Ajustes.AccionesUsuario = listaAcciones;
            Ajustes.ReglasUsuario = listaReglas;
        }

        /// <summary>
        /// Shows the page modally inside a NavigationPage, waits until it is closed, and only then
        /// reads the new password. Whatever the page returns, null included, goes straight into the
        /// login retry.
        /// </summary>
        public async Task<string> MostrarPantallaCambiarPasswordYEsperar(string nombreUsuario)
        {
            CambiarPasswordVista paginaCambiarPassword = new CambiarPasswordVista(nombreUsuario, true);
            await UtilidadesPresentacion.PushModaAndWaitAsync(new NavigationPage(paginaCambiarPassword));
            return paginaCambiarPassword.ObtenerPasswordNuevo();
        }

        /// <summary>
        /// Checks with the server that the saved session still holds. When the server answers that
        /// the session no longer exists or the password was changed, the login screen is shown over
        /// the current one and this waits for it to close.
        /// </summary>
        public async Task ValidarInformacionServidor()
        {
            try
            {
                await new ServicioUsuario().ValidarParametrosConexionUsuario();
            }
            catch (WebServiceException e) when (ConstantesServicioWeb.CODIGO_WS_ERROR_SESION_NO_EXISTE.Equals(e.Codigo)
                || ConstantesServicioWeb.CODIGO_WS_ERROR_PASSWORD_CAMBIADA.Equals(e.Codigo))
            {
                await MostrarPantallaLoginYEsperar(e.Message);
            }
        }

        /// <summary>
        /// Shows the server's message, then the login screen, and waits for it to close.
        /// </summary>
        private async Task MostrarPantallaLoginYEsperar(string mensaje)
        {
            await UtilidadesDialogos.AlertaAsync(mensaje, null);
            await UtilidadesPresentacion.PushModaAndWaitAsync(new NavigationPage(new LoginVista(true)));
        }

        /// <summary>
        /// puedeIrAtras and validarTFA go to the page unchanged, and IniciarSesion passes false for
        /// both. The code is read only after the page closes.
        /// </summary>
        public async Task<string> MostrarPantallaTFAMailYEsperar(bool puedeIrAtras, bool validarTFA)
        {
            PaginaTFAMailVista paginaTfaMail = new PaginaTFAMailVista(puedeIrAtras, validarTFA);
            await UtilidadesPresentacion.PushModaAndWaitAsync(new NavigationPage(paginaTfaMail));
            return paginaTfaMail.ObtenerCodigoTFA();
        }

        /// <summary>
        /// Works like the mail variant, reading the authenticator code after the page closes.
        /// </summary>
        public async Task<string> MostrarPantallaTFAAthenticatorYEsperar(bool puedeIrAtras, bool validarTFA)
        {
            PaginaTFAAuthenticatorVista paginaTfaAuthenticator = new PaginaTFAAuthenticatorVista(puedeIrAtras, validarTFA);
            await UtilidadesPresentacion.PushModaAndWaitAsync(new NavigationPage(paginaTfaAuthenticator));
            return paginaTfaAuthenticator.ObtenerCodigoTFA();
        }

        /// <summary>
        /// Returns the method chosen on the page. IniciarSesion then compares it with OTP_BY_EMAIL
        /// and TOTP_BY_AUTHENTICATOR.
        /// </summary>
        public async Task<string> MostrarPantallaSelectorTFAYEsperar(bool validarTFA)
        {
            PaginaSelectorTFAVista paginaSelectorTfa = new PaginaSelectorTFAVista(validarTFA);
            await UtilidadesPresentacion.PushModaAndWaitAsync(new NavigationPage(paginaSelectorTfa));
            return paginaSelectorTfa.ObtenerMetodoTFA();
        }

        /// <summary>
        /// Uses a ServicioWebSesion built without credentials, unlike the password login.
        /// </summary>
        public async Task ValidarTFA(string codigoTFA, string metodoTFA)
        {
            ServicioWebSesion servicioWebSesion = new ServicioWebSesion();
            await servicioWebSesion.ValidarTFA(codigoTFA, metodoTFA);
        }

        /// <summary>
        /// Also uses a credential-less ServicioWebSesion and only forwards the request.
        /// </summary>
        public async Task EnviarMailOTP()
        {
            ServicioWebSesion servicioWebSesion = new ServicioWebSesion();
            await servicioWebSesion.EnviarMailOTP();
        }
    }
}
