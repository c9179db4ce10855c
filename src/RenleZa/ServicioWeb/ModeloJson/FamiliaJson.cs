/*
 * Maps a family entry from JSON into the core Familia through ToObject. It copies the id, the name
 * and the server-supplied recursive name as they are, with no path building or defaults.
 */
using RenleZa.Nucleo.Modelo;
using Newtonsoft.Json;

namespace RenleZa.ServicioWeb.ModeloJson
{
    public class FamiliaJson
    {
        [JsonProperty(PropertyName = "idFamilia")]
        public long? Id;

        [JsonProperty(PropertyName = "nombreFamilia")]
        public string Nombre;

        [JsonProperty(PropertyName = "nombreRecursivoFamilia")]
        public string NombreRecursivo;

        public Familia ToObject()
        {
            var id = this.Id;
            var nombre = this.Nombre;
            var nombreRecursivo = this.NombreRecursivo;
            return new Familia
            {
                Id = id,
                Nombre = nombre,
                NombreRecursivo = nombreRecursivo,
            };
        }
    }
}
