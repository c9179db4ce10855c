/*
 * Receives a space record from JSON and copies it into the core Espacio through ToObject. ToObject
 * transfers the id, name, parent id, identifier name, reference, image id and child flag as they
 * are, with no defaults applied.
 */
using RenleZa.Nucleo.Modelo;
using Newtonsoft.Json;

namespace RenleZa.ServicioWeb.ModeloJson
{
    public class EspacioJson
    {
        /// <summary>
        /// These are public fields rather than properties; Newtonsoft maps them through the same
        /// JsonProperty names.
        /// </summary>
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
        /// This is a non-nullable bool, so if tieneHijos is missing from the JSON it stays false
        /// rather than null.
        /// </summary>
        [JsonProperty(PropertyName = "tieneHijos")]
        public bool TieneHijos;

        public Espacio ToObject()
        {
            var id = this.Id;
            var nombre = this.Nombre;
            var idPadre = this.IdPadre;
            var nombreIdentificador = this.NombreIdentificador;
            var referencia = this.Referencia;
            var idImagen = this.IdImagen;
            var tieneHijos = this.TieneHijos;
            return new Espacio
            {
                Id = id,
                Nombre = nombre,
                IdPadre = idPadre,
                NombreIdentificador = nombreIdentificador,
                Referencia = referencia,
                IdImagen = idImagen,
                TieneHijos = tieneHijos,
            };
        }
    }
}
