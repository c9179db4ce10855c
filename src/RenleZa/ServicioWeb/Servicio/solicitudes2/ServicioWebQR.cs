/*
 * Resolves a QR code into the space, zone and object it refers to. The URL-encoded code is put in
 * the URL path and a GET is made. The body is parsed as a dictionary, and the entries ESPACIO,
 * ZONA and OBJETO are taken from its "objeto" value. They are returned as a tuple of JSON models,
 * and any part not present stays null.
 */
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;
using System.Web;
using RenleZa.Nucleo;
using RenleZa.Nucleo.Utilidades;
using RenleZa.Recursos.Diccionario;
using RenleZa.ServicioWeb.ModeloJson;
using Newtonsoft.Json;
using RestSharp;

namespace RenleZa.ServicioWeb.Servicio.solicitudes2
{
    public class ServicioWebQR: ServicioWebBase
    {
        
        public static string FUNCION_QR_LEER = "leer";
        
        public async Task<(EspacioJson espacio, ZonaJson zona, ObjetoJson objeto)> LeerQR(string codigoQR)
        {
            // UrlEncode keeps characters such as spaces from breaking the path, so "a b" is sent
            // as "a+b".
            var urlAbsoluta = Ajustes.UrlServidor + "/" + ConstantesServicioWeb.PATH_QR + "/" + HttpUtility.UrlEncode(codigoQR);

            JsonConverter[] jsonConverters =
            {
                ConversorJson.DateTimeJsonConverter,
                ConversorJson.TimeSpanToDateJsonConverter
            };
            ConversorJson conversor = new ConversorJson(jsonConverters);
            dynamic json;
            // A null form body is passed, together with the same date and time converters used for
            // parsing.
            object porFormulario =null;
            var respuestaRestHttp = await EjecutarLlamadaAsync(urlAbsoluta, Method.Get, porFormulario, jsonConverters);
            // The whole body is read as a dictionary of string keys to dynamic values.
            json = conversor.FromJson<Dictionary<string, dynamic>>(respuestaRestHttp.Content);

            EspacioJson espacio = null;
            ZonaJson zonaJson = null;
            ObjetoJson objetoJson = null;

            if (respuestaRestHttp != null && json.Keys.Count > 0)
            {
                foreach (string key in json.Keys)
                {
                    var value=json[key];
                    // Only a non-null "objeto" entry is used, and every other top-level key is
                    // ignored.
                    if (!(value == null) && key.Equals("objeto"))
                    {
                        // The value is serialized again and parsed back so that it can be walked
                        // as a string-keyed dictionary, whatever dynamic type it came as.
                        string jsonObjeto = conversor.ToJson(value);
                        Dictionary<string, dynamic> objeto = conversor.FromJson<Dictionary<string, dynamic>>(jsonObjeto);
                        foreach (string keyObjeto in objeto.Keys)
                        {
                           try
                            {
                                // Keys other than the three listed are ignored, and each one found
                                // fills its typed model.
                                switch (keyObjeto)
                                {
                                    case "ESPACIO":
                                        espacio = conversor.FromJson<EspacioJson>(conversor.ToJson(objeto[keyObjeto]));
                                        break;
                                    case "ZONA":
                                        zonaJson = conversor.FromJson<ZonaJson>(conversor.ToJson(objeto[keyObjeto]));
                                        break;
                                    case "OBJETO":
                                        objetoJson = conversor.FromJson<ObjetoJson>(conversor.ToJson(objeto[keyObjeto]));
                                        break; 
                                }
                                
                            }
                            catch (JsonException jsonex)
                            {
                                // A parse failure is logged and turned into WebServiceException
                                // with the translated connection-error message, so any parts
                                // already read are lost.
                                Log.e("Error Deserializar objeto de QR", jsonex);
                                throw new WebServiceException(Traductor.Traducir("serviciosWeb.error.errorConexion"));
                            }
                        }


                    }

                }
            }
            // The tuple names match the declared return type, so callers read espacio, zona and
            // objeto.
            return (espacio, zona: zonaJson,objeto: objetoJson);
        }
    }
}
