/*
 * Reads an operator record from JSON, naming its user and technician group by both id and name and
 * carrying an optional fechaBaja date, and copies those values into the Operario model.
 */
using RenleZa.Nucleo.Modelo;
using RenleZa.Nucleo.Modelo.ot2;
using Newtonsoft.Json;
using System;

namespace RenleZa.ServicioWeb.ModeloJson.ot2
{
    public class OperarioJson
    {
        [JsonProperty(PropertyName = "idOperario")]
        public long? Id;

        [JsonProperty(PropertyName = "nombreOperario")]
        public string? Nombre;

        [JsonProperty(PropertyName = "idUsuario")]
        public long? IdUsuario;

        [JsonProperty(PropertyName = "nombreUsuario")]
        public string? NombreUsuario;

        [JsonProperty(PropertyName = "siglasUsuario")]
        public string? SiglasUsuario;

        [JsonProperty(PropertyName = "comentarios")]
        public string? Comentarios;

        [JsonProperty(PropertyName = "idGrupoTecnicos")]
        public long? IdGrupoTecnicos;

        [JsonProperty(PropertyName = "nombreGrupoTecnicos")]
        public string? NombreGrupoTecnicos;

        /// <summary>
        /// Json.NET parses this from a date string; when the key is absent the field remains null.
        /// </summary>
        [JsonProperty(PropertyName = "fechaBaja")]
        public DateTime? FechaBaja;


        public OperarioJson() { }
        /// <summary>
        /// Builds the Operario straight from the fields, with no database lookup; ids and names
        /// arrive as separate values, so nothing here checks that they agree.
        /// </summary>
        public Operario ToObject() {
            return new Operario() {
                Id = Id,
                Nombre = Nombre,
                IdUsuario = IdUsuario,
                NombreUsuario = NombreUsuario,
                SiglasUsuario = SiglasUsuario,
                IdGrupoTecnicos = IdGrupoTecnicos,
                NombreGrupoTecnicos = NombreGrupoTecnicos,
                FechaBaja = FechaBaja
            };
        }
    }
}
