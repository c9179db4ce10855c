/*
 * Fetches one page of spaces from the server's space endpoint and turns the JSON items into
 * Espacio model objects. The method builds a query-parameter list from the optional arguments and
 * makes a GET call through EjecutarLlamadaAsync. It raises ServerException when the reply carries
 * a non-zero response code.
 */
using RenleZa.Nucleo;
using RenleZa.Nucleo.Modelo;
using RenleZa.Nucleo.Utilidades;
using RenleZa.ServicioWeb;
using RenleZa.ServicioWeb.ModeloJson;
using RenleZa.ServicioWeb.Servicio;
using RestSharp;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace RenleZa.ServiciosWeb
{
    public class ServicioWebEspacio : ServicioWebBase
    {

        /// <summary>
        /// Names of the query parameters sent to the server; only four of them are used by the
        /// method below.
        /// </summary>
        public const string
            PARAMETRO_PAGINA = "PAGINA",
            PARAMETRO_ELEMENTOS_PAGINA = "ELEMENTOS_PAGINA",
            PARAMETRO_ID_PADRE = "ID_PADRE",
            PARAMETRO_ESPADRE = "ESPADRE",
            PARAMETRO_BUSQUEDA = "BUSQUEDA",
            PARAMETRO_NOMBRE_MODULO = "NOMBRE_MODULO";
        
        public async Task<List<Espacio>> ObtenerPaginaEspacios(int? pagina, int? elementosPagina, string nombreBusqueda)
        {
            var url = $"{Ajustes.UrlServidor}/{ConstantesServicioWeb.PATH_ESPACIOS}"; 

            // An empty search is treated as no search, so no BUSQUEDA parameter is sent; a string
            // of spaces is not empty and is still sent.
            if (nombreBusqueda != null && nombreBusqueda.Equals(""))
            {
               nombreBusqueda = null;
            }

            // The module name is always sent first; the other parameters are added only when
            // present. For pagina 2, elementosPagina 20 and search "", the list is NOMBRE_MODULO,
            // PAGINA=2, ELEMENTOS_PAGINA=20.
            var parametros = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string,string>(PARAMETRO_NOMBRE_MODULO, Ajustes.NombreModulo),
            };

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

            var espaciosListaArrayJson = await EjecutarLlamadaAsync<RespuestaWS<List<EspacioJson>>>(url, Method.Get, parametros);
            // A null response code means success, as does 0; any other value becomes a
            // ServerException with the server's message and code.
            if (espaciosListaArrayJson.CodigoRespuesta != null)
            {
                if (espaciosListaArrayJson.CodigoRespuesta != 0)
                    throw new ServerException(espaciosListaArrayJson.MensajeRespuesta, (int)espaciosListaArrayJson.CodigoRespuesta);

            }
            // Returns null when the reply has no Objeto; otherwise each EspacioJson is turned into
            // an Espacio in order.
            return espaciosListaArrayJson?.Objeto?.Select(espacioListaJson => espacioListaJson.ToObject()).ToList();
        }


    }

}
