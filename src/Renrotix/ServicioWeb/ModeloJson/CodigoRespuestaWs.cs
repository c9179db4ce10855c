namespace Renrotix.ServicioWeb.ModeloJson;

/// <summary>
/// Result codes of web requests: zero means success and negative values mean errors.
/// </summary>
public static class CodigoRespuestaWS 
{
    //Respuestas básicas de códigos de error ante peticiones WS
    public const int Ok = 0;                         // La peticion se ha tratado Correctamente
    public const int ErrorServidor = -1;            // Se ha producido un error de servidor
    public const int ParametrosMalInformados = -2;  // Existe un error en el contenido del parametro de entrada del WS
}
