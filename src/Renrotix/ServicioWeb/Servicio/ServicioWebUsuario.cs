/*
 * Handles user account calls against the server. Loading the current user sends the module name
 * and unwraps a RespuestaWS envelope, turning a non-zero response code into a ServerException.
 * Changing the password posts the four form fields. If there is no session token yet, it first
 * sets Token by encrypting the path of the server URL. Validating connection parameters posts to
 * its own function path and returns no data.
 */
using static Renrotix.Nucleo.Ajustes;
using Renrotix.ServicioWeb.Modelo;
using Renrotix.Nucleo.Modelo;
using Renrotix.ServicioWeb.ModeloJson;

namespace Renrotix.ServicioWeb.Servicio
{
	public class ServicioWebUsuario: ServicioWebBase
	{
	    public static string FUNCION_CAMBIAR_PASSWORD = "cambiarPassword";
	    public static string FUNCION_VALIDAR_PARAMETROS_CONEXION = "validarParametrosConexion";
	
	    public static string PARAMETRO_NOMBRE_MODULO = "NOMBRE_MODULO";
	    public static string PARAMETRO_USER_AGENT = "USER_AGENT";
	
	    public async Task<Usuario> ObtenerUsuario()
	    {
	        var path = UrlServidor + '/' + ConstantesServicioWeb.PATH_USUARIO;

	        List<KeyValuePair<String, string>> parametros = new List<KeyValuePair<String, string>>
	        {
	            new KeyValuePair<string, string>(PARAMETRO_NOMBRE_MODULO, Renrotix.Nucleo.Ajustes.NombreModulo)
			};

	        RespuestaWS<UsuarioJson> respuesta = await EjecutarLlamadaAsync<RespuestaWS<UsuarioJson>>(path, RestSharp.Method.Get, parametros);

	        // A null code counts as success. Only a non-zero code, such as 5, throws
	        // ServerException with the server message and that code; 0 or null goes on to read
	        // Objeto.
	        if (respuesta.CodigoRespuesta != null)
	        {
	            if (respuesta.CodigoRespuesta != 0)
	            {
	                throw new ServerException(respuesta.MensajeRespuesta, (Int32)respuesta.CodigoRespuesta);
	            }
	        }

	        Usuario usuario = respuesta.Objeto.ToObject();

	        return usuario;
	    }

	    public async System.Threading.Tasks.Task CambiarPassword(string nombreUsuario, string password, string nuevaPassword, string nuevaPasswordConfirmado)
	    {

	        String path = UrlServidor + '/' + ConstantesServicioWeb.PATH_USUARIO_V2 + '/' + FUNCION_CAMBIAR_PASSWORD;

	        // With no session token, the path component of UrlServidor is encrypted and stored in
	        // Token before the POST.
	        if (Renrotix.Nucleo.Ajustes.TokenSesion == null)
	        {
	            String tokenSesion;
	            Renrotix.Nucleo.Componentes.Encriptador.Encriptar(new System.Uri(UrlServidor).LocalPath, out tokenSesion);
	            Token = tokenSesion;
	        }

	        // The four values are sent as given in the request body; the keys are the field names
	        // the endpoint reads.
	        var parametrosBody = new Dictionary<String, String>
			{         
                { "usuario", nombreUsuario },
                { "password", password },
                { "nuevaPassword", nuevaPassword },
                { "nuevaPasswordConfirmado", nuevaPasswordConfirmado }
            };

	        await EjecutarLlamadaAsync(path, RestSharp.Method.Post, parametrosBody);

	    }

        public async Task ValidarParametrosConexionUsuario()
        {
            String path = UrlServidor + '/' + ConstantesServicioWeb.PATH_USUARIO_V2 + '/' + FUNCION_VALIDAR_PARAMETROS_CONEXION;
            // The POST has no body or parameters; completing the await is the only outcome.
            await EjecutarLlamadaAsync(path, RestSharp.Method.Post);
        }
	}
}
