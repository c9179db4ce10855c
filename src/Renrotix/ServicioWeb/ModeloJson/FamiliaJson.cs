/*
 * Data carrier for a family from the web service; ToObject copies id, name and recursive name into
 * a new Familia, passing nulls through unchanged.
 */
using Renrotix.Nucleo.Modelo;
using Newtonsoft.Json;

namespace Renrotix.ServicioWeb.ModeloJson
{
    public class FamiliaJson
    {
        [JsonProperty(PropertyName = "idFamilia")]
        public long? Id;

        [JsonProperty(PropertyName = "nombreFamilia")]
        public string Nombre;

        [JsonProperty(PropertyName = "nombreRecursivoFamilia")]
        public string NombreRecursivo;

        public FamiliaJson() {}

        public Familia ToObject()
        {
            var id = Id;
            var nombre = Nombre;
            var nombreRecursivo = NombreRecursivo;

            return new Familia
            {
                Id = id,
                Nombre = nombre,
                NombreRecursivo = nombreRecursivo
            };
        }
    }
}
