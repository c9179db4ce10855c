/*
 * Maps a technician's time entry between OTRegistroHorasTecnico and its JSON form. The model keeps
 * one date plus separate start and end times of day, while the JSON carries full start and end
 * date-times. Parse joins the date with each time, and ToObject splits them back. ToObject also
 * asks BaseDatosOTRegistrosHorasTecnicos for the local IdApp whenever Id is set. The technician
 * and hour type are sent as id and name pairs, and are rebuilt as new Operario and TipoHora
 * objects.
 */
using RenleZa.Nucleo.Modelo;
using RenleZa.Nucleo.Modelo.ot2;
using RenleZa.Persistencia.BaseDatos.ot2;
using Newtonsoft.Json;
using System;

namespace RenleZa.ServicioWeb.ModeloJson.ot2
{
    public class OTRegistrosHorasTecnicosJson
    {
        [JsonProperty(PropertyName = "id")]
        public long? Id { set; get; }
        [JsonProperty(PropertyName = "idOt")]
        public long? IdOt { set; get; }
        [JsonProperty(PropertyName = "idOperario")]
        public long? IdOperario { set; get; }
        [JsonProperty(PropertyName = "nombreOperario")]
        public string NombreOperario { set; get; }
        [JsonProperty(PropertyName = "idTipoHora")]
        public long? IdTipoHora { set; get; }
        [JsonProperty(PropertyName = "nombreTipoHora")]
        public string NombreTipoHora { set; get; }
        [JsonProperty(PropertyName = "horaInicio")]
        public DateTime? HoraInicio { set; get; }
        [JsonProperty(PropertyName = "horaFin")]
        public DateTime? HoraFin { set; get; }
        /// <summary>
        /// Sent under the key "totalHoras", but the value is copied unchanged in both directions,
        /// with no conversion between minutes and hours.
        /// </summary>
        [JsonProperty(PropertyName = "totalHoras")]
        public double? TotalMinutos { set; get; }
        /// <summary>
        /// If the JSON has no eliminarDeServidor key, this initializer leaves the flag true. An
        /// explicit null arrives as null and becomes false in ToObject. Parse always overwrites the
        /// flag.
        /// </summary>
        [JsonProperty(PropertyName = "eliminarDeServidor")]
        public bool? EliminarDeServidor { set; get; } = true;
        [JsonProperty(PropertyName = "pendienteSinc")]
        public bool? PendienteSinc;

        public OTRegistrosHorasTecnicosJson()
        {
        }

        internal static OTRegistrosHorasTecnicosJson Parse(OTRegistroHorasTecnico otRegistroHoraTecnico)
        {
            // The time of day on Fecha is dropped through .Date. With Fecha set, a start of 08:30
            // becomes Fecha's day at 08:30. With Fecha set but no times, both ends become midnight
            // of that day. With a start but no end, HoraFin is null. Without Fecha, both are null
            // whatever the times say.
            return new OTRegistrosHorasTecnicosJson
            {
                Id = otRegistroHoraTecnico.Id,
                IdOt = otRegistroHoraTecnico.IdOt,
                IdOperario = otRegistroHoraTecnico.Tecnico?.Id,
                NombreOperario = otRegistroHoraTecnico.Tecnico?.Nombre,
                IdTipoHora = otRegistroHoraTecnico.TipoHora?.Id,
                NombreTipoHora = otRegistroHoraTecnico.TipoHora?.Nombre,
                HoraInicio = otRegistroHoraTecnico.Fecha.HasValue ? (otRegistroHoraTecnico.HoraInicio.HasValue ? otRegistroHoraTecnico.Fecha.Value.Date + otRegistroHoraTecnico.HoraInicio.Value : otRegistroHoraTecnico.Fecha.Value.Date) : ((DateTime?)null),
                HoraFin = otRegistroHoraTecnico.Fecha.HasValue ? (otRegistroHoraTecnico.HoraFin.HasValue ? otRegistroHoraTecnico.Fecha.Value.Date + otRegistroHoraTecnico.HoraFin.Value : (otRegistroHoraTecnico.HoraInicio.HasValue ? ((DateTime?)null) : otRegistroHoraTecnico.Fecha.Value.Date)) : ((DateTime?)null),
                TotalMinutos = otRegistroHoraTecnico.TotalMinutos,
                EliminarDeServidor = otRegistroHoraTecnico.EliminarDeServidor ?? false,
                PendienteSinc = otRegistroHoraTecnico.PendienteSinc
            };
        }

        public OTRegistroHorasTecnico ToObject()
        {
            BaseDatosOTRegistrosHorasTecnicos bdOtRegistroHorasTecnicos = new BaseDatosOTRegistrosHorasTecnicos();

            // The lookup runs only for a non-null server Id. Otherwise IdApp stays null.
            long? idApp = (Id == null ? null : bdOtRegistroHorasTecnicos.ObtenerIdApp(Id));
            long? id = Id;
            long? idot = IdOt;
            long? idOperario = IdOperario;
            string nombreOperario = NombreOperario;
            TipoHora tipoHora = new TipoHora { Id = IdTipoHora, Nombre = NombreTipoHora };
            double? totalMinutos = TotalMinutos;
            bool? eliminarDeServidor = EliminarDeServidor ?? false;

            // The model's date comes only from HoraInicio. If HoraFin falls on another day, only
            // its time of day is kept.
            DateTime? fechaLocal = HoraInicio?.Date;
            TimeSpan? horaInicio = HoraInicio?.TimeOfDay;
            TimeSpan? horaFin = HoraFin?.TimeOfDay;
            // Turns a date-only entry back into one with no times. For example, Parse sends both
            // ends at midnight, so 00:00 equals 00:00, and with 90 minutes both times are cleared.
            // With null or zero minutes the equal times are kept.
            if (horaInicio == horaFin && totalMinutos > 0) { horaInicio = horaFin = null; }
            //Crear el operario de la OT
            Operario operario = new Operario
            {
                Id = idOperario,
                Nombre = nombreOperario
            };
            // PendienteSinc is always false in the rebuilt model.
            return new OTRegistroHorasTecnico
            {
                IdApp = idApp,
                Id = id,
                IdOt = idot,
                Tecnico = operario,
                Fecha = fechaLocal,
                TipoHora = tipoHora,
                HoraInicio = horaInicio,
                HoraFin = horaFin,
                TotalMinutos = totalMinutos,
                PendienteSinc = false,
                EliminarDeServidor = eliminarDeServidor
            };
        }
    }
}
