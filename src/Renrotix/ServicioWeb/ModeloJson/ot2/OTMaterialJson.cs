/*
 * Converts a work-order material line between the core OTMaterial model and the JSON object
 * exchanged by the web service, with Newtonsoft.Json attributes fixing each camelCase key. Parse
 * copies a model into a new JSON object for sending, and ToObject copies a received JSON object
 * into a new model. Both copy field for field, except for the two synchronisation flags: Parse
 * turns a null delete flag into false, and ToObject sets the pending flag to false whatever
 * arrived.
 */
using RenleZa.Nucleo.Modelo.ot2;
using Newtonsoft.Json;

namespace RenleZa.ServicioWeb.ModeloJson.ot2
{
    public class OTMaterialJson
    {
        [JsonProperty(PropertyName = "id")]
        public long? Id;
        [JsonProperty(PropertyName = "idOt")]
        public long? IdOt { set; get; }
        [JsonProperty(PropertyName = "idMaterial")]
        public long? IdMaterial;
        [JsonProperty(PropertyName = "nombreMaterial")]
        public string NombreMaterial;
        [JsonProperty(PropertyName = "referenciaMaterial")]
        public string ReferenciaMaterial;
        [JsonProperty(PropertyName = "tipoMaterial")]
        public string TipoMaterial;
        [JsonProperty(PropertyName = "descripcionMaterial")]
        public string DescripcionMaterial;
        [JsonProperty(PropertyName = "idAlmacen")]
        public long? IdAlmacen;
        [JsonProperty(PropertyName = "nombreAlmacen")]
        public string NombreAlmacen;
        [JsonProperty(PropertyName = "referenciaLote")]
        public string ReferenciaLote;
        [JsonProperty(PropertyName = "cantidadPrevista")]
        public double? CantidadPrevista;
        [JsonProperty(PropertyName = "cantidadReal")]
        public double? CantidadReal;
        [JsonProperty(PropertyName = "stockDisponible")]
        public double? StockDisponible;
        [JsonProperty(PropertyName = "comentarios")]
        public string Comentarios;
        [JsonProperty(PropertyName = "precioUnitario")]
        public double? PrecioUnitario;
        [JsonProperty(PropertyName = "codigoDivisa")]
        public string CodigoDivisa;
        /// <summary>
        /// Unlike most members here this is a property, not a field. Newtonsoft reads and writes
        /// both kinds in the same way, so the JSON shape does not change.
        /// </summary>
        [JsonProperty(PropertyName = "eliminarDeServidor")]
        public bool? EliminarDeServidor { set; get; }
        [JsonProperty(PropertyName = "pendienteSinc")]
        public bool? PendienteSinc;

        public OTMaterialJson()
        {
        }

        /// <summary>
        /// Reads material without a null check, so a null argument throws a NullReferenceException.
        /// The pending flag is copied as is and may stay null, while the delete flag is forced to
        /// an explicit boolean. For example, a null EliminarDeServidor is sent as false.
        /// </summary>
        internal static OTMaterialJson Parse(OTMaterial material)
        {
            return new OTMaterialJson
            {
                Id = material.Id,
                IdOt = material.IdOt,
                IdMaterial = material.IdMaterial,
                NombreMaterial = material.NombreMaterial,
                ReferenciaMaterial = material.ReferenciaMaterial,
                TipoMaterial = material.TipoMaterial,
                DescripcionMaterial = material.DescripcionMaterial,
                IdAlmacen = material.IdAlmacen,
                NombreAlmacen = material.NombreAlmacen,
                ReferenciaLote = material.ReferenciaLote,
                CantidadPrevista = material.CantidadPrevista,
                CantidadReal = material.CantidadReal,
                StockDisponible = material.StockDisponible,
                Comentarios = material.Comentarios,
                PrecioUnitario = material.PrecioUnitario,
                CodigoDivisa = material.CodigoDivisa,
                EliminarDeServidor = material.EliminarDeServidor ?? false,
                PendienteSinc = material.PendienteSinc
            };
        }

        /// <summary>
        /// Builds a fresh model from the received values. The incoming pendienteSinc value is
        /// discarded and replaced by false. EliminarDeServidor is copied unchanged, so a null here
        /// stays null, unlike in Parse.
        /// </summary>
        public OTMaterial ToObject()
        {
            return new OTMaterial
            {
                Id = Id,
                IdOt = IdOt,
                IdMaterial = IdMaterial,
                NombreMaterial = NombreMaterial,
                ReferenciaMaterial = ReferenciaMaterial,
                TipoMaterial = TipoMaterial,
                DescripcionMaterial = DescripcionMaterial,
                IdAlmacen = IdAlmacen,
                NombreAlmacen = NombreAlmacen,
                ReferenciaLote = ReferenciaLote,
                CantidadPrevista = CantidadPrevista,
                CantidadReal = CantidadReal,
                StockDisponible = StockDisponible,
                Comentarios = Comentarios,
                PrecioUnitario = PrecioUnitario,
                CodigoDivisa = CodigoDivisa,
                PendienteSinc = false,
                EliminarDeServidor = EliminarDeServidor
            };
        }
    }
}
