/*
 * Requests a page of Familia records from the server's family path and maps each returned
 * FamiliaJson to a Familia through ToObject. The module name is always sent; search text, page
 * number and page size are sent only when given.
 */
using RenleZa.ServicioWeb.ModeloJson;
using RenleZa.Nucleo.Modelo;

namespace RenleZa.ServicioWeb.Servicio
{
    public class ServicioWebFamilia : ServicioWebBase
    {
        public const string PARAMETRO_PAGINA = "PAGINA";
        public const string PARAMETRO_ELEMENTOS_PAGINA = "ELEMENTOS_PAGINA";
        public const string PARAMETRO_NOMBRE_MODULO = "NOMBRE_MODULO";
        public const string PARAMETRO_BUSQUEDA = "BUSQUEDA";
        
        public  async Task<List<Familia>> ObtenerPaginaFamilias(int? pagina, int? elementosPagina, string? nombreBusqueda)
        {
            string url = Nucleo.Ajustes.UrlServidor + "/" + ConstantesServicioWeb.PATH_FAMILIA;

            // An empty search string counts as no search, so no BUSQUEDA parameter is sent;
            // whitespace-only text is still sent.
            nombreBusqueda = (nombreBusqueda != null && nombreBusqueda.Equals("")) ? null : nombreBusqueda;

            //añadimos parámetros a la navegación
            var parametros = new List<KeyValuePair<string, string>>();
            parametros.Add(new KeyValuePair<string, string>(PARAMETRO_NOMBRE_MODULO, Nucleo.Ajustes.NombreModulo));
            if (nombreBusqueda != null)
            {
                parametros.Add(new KeyValuePair<string, string>(PARAMETRO_BUSQUEDA, nombreBusqueda));
            }
            if (pagina != null)
            {
                parametros.Add(new KeyValuePair<string, string>(PARAMETRO_PAGINA, pagina.ToString()));
            }
            if (elementosPagina != null)
            {
                parametros.Add(new KeyValuePair<string, string>(PARAMETRO_ELEMENTOS_PAGINA, elementosPagina.ToString()));
            }

            var respuesta = await this.EjecutarLlamadaWebService<List<FamiliaJson>>(url, RestSharp.Method.Get, parametros);
            // If the envelope's Objeto is null the method returns null, not an empty list.
            return respuesta?.Select((FamiliaJson familiaListaJson) =>
            {
                return familiaListaJson.ToObject();
            }).ToList();
        }
    }
}
