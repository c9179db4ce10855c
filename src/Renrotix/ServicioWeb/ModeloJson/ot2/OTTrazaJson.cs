/*
 * Maps a work-order trace entry between OTTraza and its JSON form. Parse reads every member
 * through ?., so a null OTTraza yields null ids and text and passes null dates to
 * UtilidadesPersistencia.NormalizarFecha. ToObject converts both dates back with ObtenerFechaLocal
 * and resolves the local IdApp through BaseDatosOTTraza. It loads the trace type and order state
 * from the database only when informarAtributosDeBBDD is true. This type carries no pending-sync
 * flag.
 */
using RenleZa.Nucleo.Modelo;
using RenleZa.Nucleo.Modelo.ot2;
using RenleZa.Nucleo.Utilidades;
using RenleZa.Persistencia.BaseDatos;
using RenleZa.Persistencia.BaseDatos.ot2;
using RenleZa.ServicioWeb.ModeloJson;
using Newtonsoft.Json;
using System;

namespace RenleZa.ServicioWeb.ModeloJson.ot2
{
    public class OTTrazaJson
    {
        [JsonProperty(PropertyName = "idTraza")]
        public long? Id { set; get; }
        [JsonProperty(PropertyName = "idOt")]
        public long? IdOT { set; get; }
        [JsonProperty(PropertyName = "idTrazaTipo")]
        public long? IdTrazaTipo { set; get; }
        [JsonProperty(PropertyName = "idEstadoOt")]
        public long? IdEstadoOT { set; get; }
        [JsonProperty(PropertyName = "idUsuario")]
        public long? IdUsuario { set; get; }
        [JsonProperty(PropertyName = "nombreUsuario")]
        public string NombreUsuario { set; get; }
        [JsonProperty(PropertyName = "fechaMovimiento")]
        public DateTime? FechaMovimiento { set; get; }
        [JsonProperty(PropertyName = "fechaEfecto")]
        public DateTime? FechaEfecto { set; get; }
        [JsonProperty(PropertyName = "subtipo")]
        public string Subtipo { set; get; }
        [JsonProperty(PropertyName = "observaciones")]
        public string Observaciones { set; get; }

        public OTTrazaJson()
        {
        }

        /// <summary>
        /// Sends only the ids of the trace type and order state, not the objects. Both dates pass
        /// through NormalizarFecha, which ToObject pairs with ObtenerFechaLocal.
        /// </summary>
        internal static OTTrazaJson Parse(OTTraza otTraza)
        {
            return new OTTrazaJson
            {
                Id = otTraza?.Id,
                IdOT = otTraza?.IdOT,
                IdTrazaTipo = otTraza?.TrazaTipo?.Id,
                IdEstadoOT = otTraza?.EstadoOT?.Id,
                IdUsuario = otTraza?.IdUsuario,
                NombreUsuario = otTraza?.NombreUsuario,
                FechaMovimiento = UtilidadesPersistencia.NormalizarFecha(otTraza?.FechaMovimiento),
                FechaEfecto = UtilidadesPersistencia.NormalizarFecha(otTraza?.FechaEfecto),
                Subtipo = otTraza?.Subtipo,
                Observaciones = otTraza?.Observaciones
            };
        }

        public OTTraza ToObject(bool informarAtributosDeBBDD)
        {
            BaseDatosOTTraza bdOTTraza = new BaseDatosOTTraza();
            BaseDatosTrazaTipo bdTrazaTipo = new BaseDatosTrazaTipo();
            BaseDatosEstadoOT bdEstadoOT = new BaseDatosEstadoOT();

            // A null server Id skips the query, leaving IdApp null.
            long? id = (Id == null ? null : bdOTTraza.ObtenerIdApp(Id));
            // idot holds the trace's server Id and idOperacion holds the order id. They go to Id
            // and IdOT in the result.
            long? idot = Id;
            long? idOperacion = IdOT;
            // The cast to long cannot fail, because the id was checked for null first. With the
            // flag false, both TrazaTipo and EstadoOT stay null.
            TrazaTipo trazaTipo = (informarAtributosDeBBDD && IdTrazaTipo != null ? bdTrazaTipo.Obtener((long)IdTrazaTipo) : null);
            EstadoOT estadoOT = (informarAtributosDeBBDD && IdEstadoOT != null ? bdEstadoOT.Obtener((long)IdEstadoOT) : null);
            long? idUsuario = IdUsuario;
            string nombreUsuario = NombreUsuario;
            DateTime? fechaMovimiento = UtilidadesPersistencia.ObtenerFechaLocal(FechaMovimiento),
                 fechaEfecto = UtilidadesPersistencia.ObtenerFechaLocal(FechaEfecto);
            string subtipo = Subtipo;
            string observaciones = Observaciones;

            return new OTTraza
            {
                IdApp = id,
                Id = idot,
                IdOT = idOperacion,
                TrazaTipo = trazaTipo,
                EstadoOT = estadoOT,
                IdUsuario = idUsuario,
                NombreUsuario = nombreUsuario,
                FechaMovimiento = fechaMovimiento,
                FechaEfecto = fechaEfecto,
                Subtipo = subtipo,
                Observaciones = observaciones
            };
        }
    }
}
