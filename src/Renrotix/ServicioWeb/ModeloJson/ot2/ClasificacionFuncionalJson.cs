/*
 * Reads a functional classification from JSON into public fields and copies its id, name and
 * recursive name into the ClasificacionFuncional model.
 */
using RenleZa.Nucleo.Modelo.ot2;
using Newtonsoft.Json;

namespace RenleZa.ServicioWeb.ModeloJson.ot2
{
    public class ClasificacionFuncionalJson
    {

        [JsonProperty(PropertyName = "idClasificacion")]
        public long? Id;

        [JsonProperty(PropertyName = "nombreClasificacion")]
        public string? Nombre;

        [JsonProperty(PropertyName = "nombreRecursivoClasificacion")]
        public string? NombreRecursivo;


        public ClasificacionFuncionalJson() { }

        /// <summary>
        /// A plain field-for-field copy; null values are passed on as they are.
        /// </summary>
        public ClasificacionFuncional ToObject() {
            return new ClasificacionFuncional() {
                Id = Id,
                Nombre = Nombre,
                NombreRecursivo = NombreRecursivo,
            };
        }

    }
}
