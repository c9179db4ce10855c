/*
 * Reads a work-order substatus from the keys idSubestado and nombreSubestado and copies both into
 * a new OTSubestado through ToObject, with no reverse mapping.
 */
using RenleZa.Nucleo.Modelo.ot2;
using Newtonsoft.Json;

namespace RenleZa.ServicioWeb.ModeloJson.ot2
{
    public class OTSubestadoJson
    {
        [JsonProperty(PropertyName = "idSubestado")]
        public long? Id;
        [JsonProperty(PropertyName = "nombreSubestado")]
        public string Nombre;

        public OTSubestadoJson()
        {
        }

        public OTSubestado ToObject()
        {
            return new OTSubestado
            {
                Id = Id,
                Nombre = Nombre
            };
        }
    }
}
