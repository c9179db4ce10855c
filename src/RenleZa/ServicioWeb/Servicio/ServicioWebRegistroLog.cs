/*
 * Sends app log records to the server's generic v2 API. Each record's fields are copied into a
 * dictionary keyed by JSON field name. The resulting list is posted through the base class's
 * EjecutarLlamadaAsync with date and time-span converters. Both overloads build the same URL and
 * payload shape.
 */
using RenleZa.Nucleo;
using RenleZa.Nucleo.Modelo;
using RenleZa.Nucleo.Utilidades;
using RenleZa.Recursos.Diccionario;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace RenleZa.ServicioWeb.Servicio
{
    public class ServicioWebRegistroLog : ServicioWebBase
    {


        public static string FUNCION_ENVIAR_REGISTRO_LOG = "enviarLog";

        public static string PARAMETRO_NOMBRE_MODULO = "NOMBRE_MODULO"; // Nombre del módulo desde el que entra

        /// <summary>
        /// Envía un listado de registros a log a la API
        /// </summary>
        /// <param name="listaRegistros"></param>
        /// <returns></returns>
        public async Task EnviarRegistroLog(List<RegistroLog> listaRegistros)
        {
            // Joins the server base URL, the v2 generic path and the function name with slashes.
            // It is rebuilt on every call, so a changed server setting applies to the next send.
            string url = Ajustes.UrlServidor + "/" + ConstantesServicioWeb.PATH_GENERICOS_V2 + "/" + ServicioWebRegistroLog.FUNCION_ENVIAR_REGISTRO_LOG;

            var listaRegistrosUpload = new List<Dictionary<string, object>>();
            // An empty input list skips the loop but still posts an empty array.
            foreach (RegistroLog registro in listaRegistros)
            {
                // The normalized date is nullable, and the "fecha" key is added even when it is
                // null.
                DateTime? fecha = UtilidadesPersistencia.NormalizarFecha(registro.Fecha);

                // These keys are the field names the server receives; the single-record overload
                // repeats the same set, so both must change together.
                var dictRegistro = new Dictionary<string, object> {
                    { "fecha", fecha },
                    { "motivo", registro.Motivo },
                    { "observaciones", registro.Observaciones },
                    { "error", registro.Error },
                    { "versionApp", registro.VersionApp },
                    { "plataforma", registro.Plataforma },
                    { "so", registro.SO },
                };
                listaRegistrosUpload.Add(dictRegistro);
            }

            // These converters decide how DateTime and TimeSpan values inside the dictionaries are
            // written to JSON.
            JsonConverter[] jsonConverters = new JsonConverter[] { ConversorJson.DateTimeJsonConverter, ConversorJson.TimeSpanToDateJsonConverter };

            // The response is not inspected; awaiting only ties completion of this task to the
            // call.
            await EjecutarLlamadaAsync(url, RestSharp.Method.Post, listaRegistrosUpload, jsonConverters);
        }

        /// <summary>
        /// Envía un registro a log a la API
        /// </summary>
        /// <param name="registroLog"></param>
        /// <returns></returns>
        public async Task EnviarRegistroLog(RegistroLog registroLog)
        {
            string url = Ajustes.UrlServidor + "/" + ConstantesServicioWeb.PATH_GENERICOS_V2 + "/" + ServicioWebRegistroLog.FUNCION_ENVIAR_REGISTRO_LOG;

            // A single record is still sent as a one-element list, so the payload matches the
            // batch overload.
            var listaRegistrosUpload = new List<Dictionary<string, object>>();
            DateTime? fecha = UtilidadesPersistencia.NormalizarFecha(registroLog.Fecha);

            var dictRegistro = new Dictionary<string, object> {
                    { "fecha", fecha },
                    { "motivo", registroLog.Motivo },
                    { "observaciones", registroLog.Observaciones },
                    { "error", registroLog.Error },
                    { "versionApp", registroLog.VersionApp },
                    { "plataforma", registroLog.Plataforma },
                    { "so", registroLog.SO },
                };
            listaRegistrosUpload.Add(dictRegistro);

            JsonConverter[] jsonConverters = new JsonConverter[] { ConversorJson.DateTimeJsonConverter, ConversorJson.TimeSpanToDateJsonConverter };

            await EjecutarLlamadaAsync(url, RestSharp.Method.Post, listaRegistrosUpload, jsonConverters);
        }
    }
}
