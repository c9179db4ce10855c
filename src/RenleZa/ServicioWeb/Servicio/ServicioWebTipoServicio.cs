/*
 * Queries service types and services from the server. ObtenerPaginaTiposServicio builds a paged
 * search on the service-type path and maps the results to TipoServicio. The other three methods
 * return raw TipoServicioJson from the service path without mapping: the full list, one service by
 * id, or the fixed solicitudDirecta function. All calls go through the inherited
 * EjecutarLlamadaWebService.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using RenleZa.Nucleo;
using RenleZa.Nucleo.Componentes;
using RenleZa.Nucleo.Modelo;
using RenleZa.ServicioWeb.Modelo;
using Newtonsoft.Json;
using RestSharp;

namespace RenleZa.ServicioWeb.Servicio
{
    public class ServicioWebTipoServicio : ServicioWebBase
    {

        
        public const string PARAMETRO_PAGINA = "PAGINA";
        public const string PARAMETRO_FILTROS = "FILTROS";
        public const string PARAMETRO_ELEMENTOS_PAGINA = "ELEMENTOS_PAGINA";
        public const string PARAMETRO_NOMBRE_MODULO = "NOMBRE_MODULO";
        public const string PARAMETRO_BUSQUEDA = "BUSQUEDA";


        public async Task<List<TipoServicio>> ObtenerPaginaTiposServicio(int? pagina, int? elementosPagina, string? nombreBusqueda)
        {
            
            var urlAbsoluta = Ajustes.UrlServidor + "/" + ConstantesServicioWeb.PATH_TIPO_SERVICIO;

            // An empty search text becomes null so that no BUSQUEDA parameter is added; "" becomes
            // null while "agua" passes through unchanged.
            nombreBusqueda = nombreBusqueda != null && nombreBusqueda.Equals("") ? null : nombreBusqueda;

            //Parametros recurso
            List<KeyValuePair<string, string>> parametros = new List<KeyValuePair<string, string>>();
            // The module name is always the first parameter, whatever the other arguments are.
            parametros.Add(new KeyValuePair<string, string>(PARAMETRO_NOMBRE_MODULO, Ajustes.NombreModulo));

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

            List<TipoServicio> tiposServicios = null;

            var tipoServicioLista = await EjecutarLlamadaWebService<List<TipoServicioJson>>(urlAbsoluta, Method.Get, parametros);
            // A null response stays null; otherwise each item is converted through ToObject,
            // keeping the server's order.
            tiposServicios = tipoServicioLista?.Select(familiaListaJson => familiaListaJson.ToObject("")).ToList();
            
            return tiposServicios;
        }

        /// <summary>
        /// The value is appended as the last URL segment by ObtenerServicioSolicitudDirecta.
        /// </summary>
        public static string FUNCION_SOLICITUD_DIRECTA = "solicitudDirecta";
        
        /// <summary>
        /// FILTROS is always sent with an empty value, and the JSON models are returned as the
        /// server sent them.
        /// </summary>
        public async Task<List<TipoServicioJson>> ObtenerServicios()
        {

            var urlAbsoluta = Ajustes.UrlServidor + "/" + ConstantesServicioWeb.PATH_SERVICIO;

            //Parametros recurso
            List<KeyValuePair<string, string>> parametros = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>(PARAMETRO_FILTROS, ""),
            };

            //Llamada al WebService y devolucion del objeto
            return await EjecutarLlamadaWebService<List<TipoServicioJson>>(urlAbsoluta, Method.Get, parametros);

        }

        public async Task<TipoServicioJson> ObtenerServicio(long idServicio)
        {

            // The id becomes a path segment with no query parameters, so id 42 requests
            // .../PATH_SERVICIO/42.
            var urlAbsoluta = Ajustes.UrlServidor + "/" + ConstantesServicioWeb.PATH_SERVICIO + "/" + idServicio;


            //Llamada al WebService y devolucion del objeto
            return await EjecutarLlamadaWebService<TipoServicioJson>(urlAbsoluta, Method.Get);
        }

        public async Task<TipoServicioJson> ObtenerServicioSolicitudDirecta()
        {

            // The request is a GET to the fixed "solicitudDirecta" segment with no parameters.
            var urlAbsoluta = Ajustes.UrlServidor + "/" + ConstantesServicioWeb.PATH_SERVICIO + "/" + FUNCION_SOLICITUD_DIRECTA;

            //Llamada al WebService y devolucion del objeto
            return await EjecutarLlamadaWebService<TipoServicioJson>(urlAbsoluta, Method.Get);

        }
    }
}
