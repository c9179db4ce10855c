/*
 * Data carrier for a space received from the web service; ToObject copies its id, name, parent id,
 * identifier name, reference, image id and child flag into a new Espacio.
 */
using Renrotix.Nucleo.Modelo;
using Newtonsoft.Json;

namespace Renrotix.ServicioWeb.ModeloJson
{
    public class EspacioJson
    {

        [JsonProperty(PropertyName = "idEspacio")]
        public long? Id;

        [JsonProperty(PropertyName = "nombreEspacio")]
        public string Nombre;

        [JsonProperty(PropertyName = "idPadre")]
        public long? IdPadre;

        [JsonProperty(PropertyName = "nombreIdentificadorEspacio")]
        public string NombreIdentificador;

        [JsonProperty(PropertyName = "referencia")]
        public string Referencia;

        [JsonProperty(PropertyName = "direccion")]
        public string Direccion;

        [JsonProperty(PropertyName = "coordenadaX")]
        public double? CoordenadaX;

        [JsonProperty(PropertyName = "coordenadaY")]
        public double? CoordenadaY;

        [JsonProperty(PropertyName = "idImagen")]
        public long? IdImagen;

        /// <summary>
        /// Not nullable, so a reply without "tieneHijos" leaves this false.
        /// </summary>
        [JsonProperty(PropertyName = "tieneHijos")]
        public bool TieneHijos;

        public EspacioJson() { }

        /// <summary>
        /// Creates a new Espacio on every call with no validation; null ids and names pass straight
        /// through to the model.
        /// </summary>
        public Espacio ToObject()
        {
            var id = Id;
            var nombre = Nombre;

            var idPadre = IdPadre;

            var nombreIdentificador = NombreIdentificador;
            var referencia = Referencia;

            var idImagen = IdImagen;

            var tieneHijos = TieneHijos;

            return new Espacio
            {
                Id = id,
                Nombre = nombre,
                IdPadre = idPadre,
                NombreIdentificador = nombreIdentificador,
                Referencia = referencia,
                IdImagen = idImagen,
                TieneHijos = tieneHijos
            };
        }
    }
}
