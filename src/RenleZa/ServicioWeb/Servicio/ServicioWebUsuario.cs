/*
 * Handles user calls: fetching the logged-in user, changing the password, and validating
 * connection parameters. ObtenerUsuario receives a RespuestaWS wrapper and checks its response
 * code itself before converting the user. CambiarPassword posts the four password fields. When
 * there is no session token, it first stores in Token a value produced by Encriptador from the
 * server URL's path. ValidarParametrosConexionUsuario posts to a fixed function with no body.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using RenleZa.Nucleo;
using RenleZa.Nucleo.Componentes;
using RenleZa.Nucleo.Modelo;
using RenleZa.ServicioWeb.ModeloJson;
using RestSharp;

namespace RenleZa.ServicioWeb.Servicio
{
    public class ServicioWebUsuario: ServicioWebBase
    {

        /// <summary>
        /// Both values are appended as the last segment of the v2 user path.
        /// </summary>
        public static string FUNCION_CAMBIAR_PASSWORD = "cambiarPassword";
        public static string FUNCION_VALIDAR_PARAMETROS_CONEXION = "validarParametrosConexion";

        public static string PARAMETRO_NOMBRE_MODULO = "NOMBRE_MODULO";
        public static string PARAMETRO_USER_AGENT = "USER_AGENT";

        /// <summary>
        /// Recupera la información del usuario logeado
        /// </summary>
        /// <returns></returns>
        /// <exception cref="ServerException">Error al recuperar el usuario</exception>
        public async Task<Usuario> ObtenerUsuario()
        {

            var urlAbsoluta = Ajustes.UrlServidor+"/"+ConstantesServicioWeb.PATH_USUARIO;

            List<KeyValuePair<string, string>> parametros = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>(PARAMETRO_NOMBRE_MODULO, Ajustes.NombreModulo),
            };
            // EjecutarLlamadaAsync is used here instead of EjecutarLlamadaWebService, so the code
            // and message wrapper is examined in this method.
            var respuestaJson = await EjecutarLlamadaAsync<RespuestaWS<UsuarioJson>>(urlAbsoluta, Method.Get, parametros);

            // A missing code counts as success. Only a present, non-zero code raises
            // ServerException with the server's message and code; code 0 or null goes on to the
            // conversion.
            if (respuestaJson.CodigoRespuesta.HasValue)
            {
                if (respuestaJson.CodigoRespuesta.Value != 0)
                {
                    throw new ServerException(respuestaJson.MensajeRespuesta, respuestaJson.CodigoRespuesta.Value);
                }
            }

            return respuestaJson.Objeto.ToObject();
        }




        /// <summary>
        /// Envio de datos de cambio de contraseña y enviar al servidor
        /// </summary>
        /// <param name="nombreUsuario">Nombre del usuario</param>
        /// <param name="password">Válidación con la antigua password</param>
        /// <param name="nuevaPassword">Nueva password</param>
        /// <param name="nuevaPasswordConfirmado">Confirmación de la nueva password</param>
        /// <exception cref="ServerException"></exception>
        /// <exception cref="WebServiceException"></exception>
        public async Task CambiarPassword(string nombreUsuario, string password, string nuevaPassword, string nuevaPasswordConfirmado)
        {
            string urlAbsoluta = Ajustes.UrlServidor+"/"+ConstantesServicioWeb.PATH_USUARIO_V2+"/"+FUNCION_CAMBIAR_PASSWORD;
            
            
            if(Ajustes.TokenSesion==null)
            {
                Encriptador.Encriptar(new Uri(Ajustes.UrlServidor).LocalPath, out string token);
                Token = token;
            }
            
            // These keys are the field names the server receives; renaming one changes the
            // request.
            Dictionary<string, string> parametros = new Dictionary<string, string>
            {
                {"usuario", nombreUsuario},
                {"password", password},
                {"nuevaPassword", nuevaPassword},
                {"nuevaPasswordConfirmado", nuevaPasswordConfirmado},
            };

            // No result is read, so the task completes without a value and any failure comes from
            // the call itself.
            await EjecutarLlamadaAsync(urlAbsoluta, Method.Post, parametros);

        }

        public async Task ValidarParametrosConexionUsuario()
        {
            string urlAbsoluta = Ajustes.UrlServidor + "/" + ConstantesServicioWeb.PATH_USUARIO_V2 + "/" + FUNCION_VALIDAR_PARAMETROS_CONEXION;
            // The POST carries no parameters; only the URL selects the function.
            await EjecutarLlamadaAsync(urlAbsoluta, Method.Post);
            
        }
    }
}
