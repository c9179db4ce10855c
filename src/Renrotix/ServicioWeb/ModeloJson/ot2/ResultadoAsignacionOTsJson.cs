/*
 * Holds three lists of order ids, keyed listaOtsNuevas, listaOtsActualizadas and listaOtsEliminar.
 * ToObject hands them to a new ResultadoAsignacionOTs.
 */
namespace RenleZa.ServicioWeb.ModeloJson.ot2
{
    using System.Collections.Generic;
    using RenleZa.Nucleo.Modelo.ot2;
    using Newtonsoft.Json;

    public class ResultadoAsignacionOTsJson
    {
        [JsonProperty(PropertyName = "listaOtsNuevas")]
        public List<long> ListaOTsNuevas { set; get; }
        [JsonProperty(PropertyName = "listaOtsActualizadas")]
        public List<long> ListaOTsActualizadas { set; get; }
        [JsonProperty(PropertyName = "listaOtsEliminar")]
        public List<long> ListaOTsEliminar { set; get; }

        public ResultadoAsignacionOTsJson()
        {
        }

        public ResultadoAsignacionOTs ToObject()
        {
            // The same list instances are passed on without copying. Changes through either object
            // show in the other, and a missing JSON key leaves that list null.
            List<long> listaOTs = ListaOTsNuevas, listaOTsActualizar = ListaOTsActualizadas, listaOTsBorrar = ListaOTsEliminar;
            return new ResultadoAsignacionOTs
            {
                ListaOTsNuevas = listaOTs,
                ListaOTsActualizadas = listaOTsActualizar,
                ListaOTsEliminar = listaOTsBorrar,
            };
        }
    }
}
