/*
 * Requests one page of zones. Optional search text, page number, page size and a filter dictionary
 * are added as query parameters, and the filters are sent as a single JSON string. The resulting
 * ZonaJson list is mapped to Zona, and a null response stays null.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RenleZa.Nucleo;
using RenleZa.Nucleo.Modelo;
using RenleZa.Nucleo.Utilidades;
using RenleZa.ServicioWeb.ModeloJson;
using RestSharp;

namespace RenleZa.ServicioWeb.Servicio
{
    public class ServicioWebZona: ServicioWebBase
    {
        public const string PARAMETRO_PAGINA = "PAGINA";
        public const string PARAMETRO_FILTROS = "FILTROS";
        public const string PARAMETRO_ELEMENTOS_PAGINA = "ELEMENTOS_PAGINA";
        public const string PARAMETRO_NOMBRE_MODULO = "NOMBRE_MODULO";
        public const string PARAMETRO_BUSQUEDA = "BUSQUEDA";


        public async Task<List<Zona>> ObtenerPaginaZonas(int? pagina, int? elementosPagina, string nombreBusqueda, Dictionary<string, object> filtros)
        {
            
            var urlAbsoluta = Ajustes.UrlServidor + "/" + ConstantesServicioWeb.PATH_ZONA;

            // An empty search text is treated as null, so "" adds no BUSQUEDA parameter.
            nombreBusqueda = nombreBusqueda != null && nombreBusqueda.Equals("") ? null : nombreBusqueda;

            //Parametros recurso
            List<KeyValuePair<string, string>> parametros = new List<KeyValuePair<string, string>>();
            // The module name is always sent, before any optional parameter.
            parametros.Add(new KeyValuePair<string, string>(PARAMETRO_NOMBRE_MODULO, Ajustes.NombreModulo));


            // The date and time-span converters decide how DateTime and TimeSpan values inside the
            // filters are written into the JSON.
            ConversorJson conversor = new ConversorJson(ConversorJson.DateTimeJsonConverter,
                ConversorJson.TimeSpanToDateJsonConverter);
            // A null or empty dictionary produces no JSON, so FILTROS is sent only when at least
            // one filter exists.
            string json = filtros != null && filtros.Count > 0 ? conversor.ToJson(filtros) : null;

            if (json != null)
            {
                parametros.Add(new KeyValuePair<string, string>(PARAMETRO_FILTROS, json));
            }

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


            var tipoServicioLista = await EjecutarLlamadaWebService<List<ZonaJson>>(urlAbsoluta, Method.Get, parametros);
            // Each ZonaJson is converted with ToObject, and the server's order is kept.
            List<Zona> zonas = tipoServicioLista?.Select(zonaListaJson => zonaListaJson.ToObject()).ToList();
            
            return zonas;
        }

    }
}
