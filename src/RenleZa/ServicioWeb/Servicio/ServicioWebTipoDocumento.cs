/*
 * Fetches document types from the server, either as one full list or filtered by search text and
 * paged. Both methods build the same absolute URL from Ajustes.UrlServidor and the document-type
 * path, and always send the module name. They then call the inherited EjecutarLlamadaWebService
 * for a list of TipoDocumentoJson and convert each item with ToObject. A null response gives a
 * null result rather than an empty list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;
using RenleZa.Nucleo;
using RenleZa.Nucleo.Componentes;
using RenleZa.Nucleo.Modelo;
using RenleZa.ServicioWeb.ModeloJson;
using Newtonsoft.Json;
using RestSharp;

namespace RenleZa.ServicioWeb.Servicio
{
    public class ServicioWebTipoDocumento : ServicioWebBase
    {

        public async Task<List<TipoDocumento>> ObtenerTiposDocumento(int? requestTimeOut = null)
        {
            var urlAbsoluta = Ajustes.UrlServidor + "/" + ConstantesServicioWeb.PATH_TIPOS_DOCUMENTO;
            
            // The timeout is set on the instance only when a value is given; null leaves
            // RequestTimeout untouched.
            if (requestTimeOut.HasValue)
            {
                // The value is read as seconds, so requestTimeOut 30 becomes a 30-second TimeSpan.
                this.RequestTimeout = TimeSpan.FromSeconds(requestTimeOut.Value);
            }


            List<TipoDocumento> listaTipos = null;

            List<KeyValuePair<string, string>> parametros = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>(PARAMETRO_NOMBRE_MODULO, Ajustes.NombreModulo),
            };
            var listaTiposDocumentoJson = await EjecutarLlamadaWebService<List<TipoDocumentoJson>>(urlAbsoluta, Method.Get, parametros);
            // The null-conditional keeps a null response as null; otherwise each JSON item is
            // converted in its original order.
            listaTipos = listaTiposDocumentoJson?.Select(tipoDocumentoJson => tipoDocumentoJson.ToObject()).ToList();
           
            return listaTipos;
        }


        /// <summary>
        /// These are the query keys the server reads; changing a value changes what is sent.
        /// </summary>
        public const string PARAMETRO_NOMBRE_MODULO = "NOMBRE_MODULO";
        public const string PARAMETRO_PAGINA = "PAGINA";
        public const string PARAMETRO_ELEMENTOS_PAGINA = "ELEMENTOS_PAGINA";
        public const string PARAMETRO_BUSQUEDA = "BUSQUEDA";

        /// <summary>
        /// Only null arguments are skipped, so an empty nombreBusqueda is still sent as BUSQUEDA.
        /// </summary>
        public async Task<List<TipoDocumento>> ObtenerPaginaTiposDocumento(int? pagina, int? numeroElementosPorPagina, string? nombreBusqueda)
        {
            var urlAbsoluta = Ajustes.UrlServidor + "/" + ConstantesServicioWeb.PATH_TIPOS_DOCUMENTO;

            
            List<KeyValuePair<string, string>> parametros = new List<KeyValuePair<string, string>>();
            parametros.Add(new KeyValuePair<string, string>(PARAMETRO_NOMBRE_MODULO, Ajustes.NombreModulo));
            
            if (nombreBusqueda != null)
            {
                parametros.Add(new KeyValuePair<string, string>(PARAMETRO_BUSQUEDA, nombreBusqueda));
            }

            if (pagina != null)
            {
                // A nullable int prints its value, so pagina 3 is sent as "3".
                parametros.Add(new KeyValuePair<string, string>(PARAMETRO_PAGINA, pagina.ToString()));
            }
            if (numeroElementosPorPagina != null)
            {
                parametros.Add(new KeyValuePair<string, string>(PARAMETRO_ELEMENTOS_PAGINA, numeroElementosPorPagina.ToString()));
            }

            var tiposDocumentoLista = await EjecutarLlamadaWebService<List<TipoDocumentoJson>>(urlAbsoluta, Method.Get, parametros);
            List<TipoDocumento> listaTipos = tiposDocumentoLista?.Select(objetoListaJson => objetoListaJson.ToObject()).ToList();


            return listaTipos;
        }


    }
}
