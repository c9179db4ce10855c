/*
 * Turns a priority received as JSON into a Prioridad. It resolves the local IdApp through
 * BaseDatosPrioridad when Id is set, and derives the icon from the description text with
 * Prioridad.IconoPrioridadDeIconoRenrotix.
 */
using RenleZa.Nucleo.Modelo.ot2;
using RenleZa.Persistencia.BaseDatos;
using RenleZa.Persistencia.BaseDatos.ot2;
using Newtonsoft.Json;

namespace RenleZa.ServicioWeb.ModeloJson.ot2
{
    public class PrioridadJson
    {
        [JsonProperty(PropertyName = "id")]
        public long? Id { set; get; }
        [JsonProperty(PropertyName = "nombre")]
        public string Nombre { set; get; }
        [JsonProperty(PropertyName = "referencia")]
        public string Referencia { set; get; }
        [JsonProperty(PropertyName = "descripcion")]
        public string Descripcion { set; get; }

        public PrioridadJson()
        {
        }

        public Prioridad ToObject()
        {
            BaseDatosPrioridad bdPrioridad = new BaseDatosPrioridad();

            // Only a non-null Id triggers the lookup. The server Id is also kept as Id.
            long? id = (Id != null ? bdPrioridad.ObtenerIdApp(Id) : null) ,
                idprioridad = Id;
            string nombre = Nombre,
                referencia = Referencia,
                descripcion = Descripcion;
            // The icon depends on Descripcion alone, so a different description text can give a
            // different icon for the same priority id.
            string icono = Prioridad.IconoPrioridadDeIconoRenrotix(Descripcion);

            return new Prioridad
            {
                IdApp = id,
                Id = idprioridad,
                Nombre = nombre,
                Referencia = referencia,
                Descripcion = descripcion,
                Icono = icono
            };
        }
    }
}
