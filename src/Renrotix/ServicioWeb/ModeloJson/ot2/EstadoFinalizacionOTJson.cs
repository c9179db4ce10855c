/*
 * Receives an EstadoFinalizacionOT record from JSON and builds the EstadoFinalizacionOT model,
 * resolving IdApp through BaseDatosEstadoFinalizacionOT.
 */
using RenleZa.Nucleo.Modelo.ot2;
using RenleZa.Persistencia.BaseDatos.ot2;
using Newtonsoft.Json;

namespace RenleZa.ServicioWeb.ModeloJson.ot2
{
    public class EstadoFinalizacionOTJson
    {
        [JsonProperty(PropertyName = "idEstadoFinalizacionOt")]
        public long? Id { set; get; }

        [JsonProperty(PropertyName = "nombreEstadoFinalizacionOt")]
        public string? Nombre { set; get; }
        [JsonProperty(PropertyName = "descripcionEstadoFinalizacionOt")]
        public string? Descripcion { set; get; }
        public EstadoFinalizacionOTJson() { }
        /// <summary>
        /// The IdApp lookup runs whenever Id is non-null, without the Ajustes.BDActivada check the
        /// other conversions make; a null Id yields a null IdApp and no query.
        /// </summary>
        public EstadoFinalizacionOT ToObject() {
            var BDEstadoFinalizacionOT = new BaseDatosEstadoFinalizacionOT();
            return new EstadoFinalizacionOT() {
                IdApp = (Id != null) ? BDEstadoFinalizacionOT.ObtenerIdApp(Id) : null,
                Id = Id,
                Nombre = Nombre,
                Descripcion = Descripcion,
            };
        }
    }
}
