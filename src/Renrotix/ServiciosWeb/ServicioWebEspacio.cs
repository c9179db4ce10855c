/*
 * Fetches one page of spaces over GET, sending the module name plus any given search text and
 * paging values as parameters, then checks the response code and maps each JSON item to an
 * Espacio.
 */
using Renrotix.Nucleo;
using Renrotix.Nucleo.Modelo;
using Renrotix.ServicioWeb;
using Renrotix.ServicioWeb.ModeloJson;
using Renrotix.ServicioWeb.Servicio;
using RestSharp;

namespace Renrotix.ServiciosWeb;

public class ServicioWebEspacio : ServicioWebBase
{
    public const string PARAMETRO_PAGINA = "PAGINA";
    public const string PARAMETRO_ELEMENTOS_PAGINA = "ELEMENTOS_PAGINA";
    public const string PARAMETRO_ID_PADRE = "ID_PADRE";
    public const string PARAMETRO_ESPADRE = "ESPADRE";
    public const string PARAMETRO_BUSQUEDA = "BUSQUEDA";
    public const string PARAMETRO_NOMBRE_MODULO = "NOMBRE_MODULO";

    public async Task<List<Espacio>> ObtenerPaginaEspacios(int? pagina, int? elementosPagina, string? nombreBusqueda)
    {
        var path = Ajustes.UrlServidor + "/" + ConstantesServicioWeb.PATH_ESPACIOS;
        // An empty search string is dropped like null, so no BUSQUEDA parameter is sent;
        // whitespace-only text is still sent.
        nombreBusqueda = nombreBusqueda != null && nombreBusqueda.Equals("") ? null : nombreBusqueda;
        var parameters = new List<KeyValuePair<string, string>>
        {
            new (PARAMETRO_NOMBRE_MODULO, Ajustes.NombreModulo)
        };
        if (nombreBusqueda != null)
            parameters.Add(new (PARAMETRO_BUSQUEDA, nombreBusqueda));
        // E.g. pagina 2 and elementosPagina 20 add PAGINA=2 and ELEMENTOS_PAGINA=20; null values
        // leave the parameter out.
        if (pagina != null)
            parameters.Add(new (PARAMETRO_PAGINA, pagina.ToString()));
        if (elementosPagina != null)
            parameters.Add(new (PARAMETRO_ELEMENTOS_PAGINA, elementosPagina.ToString()));


        var result = await EjecutarLlamadaAsync<RespuestaWS<List<EspacioJson>>>(path, Method.Get, parameters);

        // A missing code counts as success; any nonzero code becomes a ServerException carrying
        // it.
        if (result.CodigoRespuesta != null)
            if (result.CodigoRespuesta.Value != 0)
                throw new ServerException(result.MensajeRespuesta, result.CodigoRespuesta.Value);

        // Returns null, not an empty list, when the response has no Objeto.
        return result?.Objeto?.Select(espacioListaJson => espacioListaJson.ToObject()).ToList();
    }
}
