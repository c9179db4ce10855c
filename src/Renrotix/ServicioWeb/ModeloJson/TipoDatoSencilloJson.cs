/*
 * Data carrier for a simple data type; ToObject copies id and name into a new TipoDatoSencillo,
 * passing nulls through unchanged.
 */
using RenleZa.Nucleo.Modelo;
using Newtonsoft.Json;

namespace RenleZa.ServicioWeb.ModeloJson
{
    public class TipoDatoSencilloJson
    {
        [JsonProperty(PropertyName = "idTipoDatoSencillo")]
        public long? Id;

        [JsonProperty(PropertyName = "nombreTipoDatoSencillo")]
        public string Nombre;


        public TipoDatoSencilloJson() { }

        public TipoDatoSencillo ToObject()
        {
            var id = Id;
            var nombre = Nombre;

            return new TipoDatoSencillo
            {
                Id = id,
                Nombre = nombre
            };
        }
    }
}
