/*
 * Data carrier for a data type from the web service; ToObject copies id, name and simple type id
 * into a new TipoDato.
 */
using RenleZa.Nucleo.Modelo;
using Newtonsoft.Json;

namespace RenleZa.ServicioWeb.ModeloJson
{
    public class TipoDatoJson
    {
        [JsonProperty(PropertyName = "idTipoDato")]
        public long? Id;

        [JsonProperty(PropertyName = "nombreTipoDato")]
        public string Nombre;

        /// <summary>
        /// Only the id of the simple type is carried, and ToObject passes on that id rather than a
        /// TipoDatoSencillo object.
        /// </summary>
        [JsonProperty(PropertyName = "idTipoDatoSencillo")]
        public long? IdTipoDatoSencillo;

        public TipoDatoJson() { }

        public TipoDato ToObject()
        {
            var id = Id;
            var nombre = Nombre;

            var idTipoDatoSencillo = IdTipoDatoSencillo;

            return new TipoDato
            {
                Id = id,
                Nombre = nombre,
                IdTipoDatoSencillo = idTipoDatoSencillo
            };
        }
    }
}
