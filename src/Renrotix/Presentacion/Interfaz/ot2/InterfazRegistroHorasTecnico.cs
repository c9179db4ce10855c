/*
 * Exposes one technician time entry (OTRegistroHorasTecnico) for binding. Each property reads the
 * wrapped record and writes back through SetValue from InterfazBase. SetOTRegistroHorasTecnico
 * swaps the record and raises a change for every property. The constructor goes through it, so the
 * record is set as soon as the wrapper exists.
 */
using RenleZa.Nucleo.Modelo;
using RenleZa.Nucleo.Modelo.ot2;
using System;

namespace RenleZa.Presentacion.Interfaz.ot2
{
    public class InterfazRegistroHorasTecnico : InterfazBase
    {
        private OTRegistroHorasTecnico OTRegistroHorasTecnico;
        public long? Id { get { return OTRegistroHorasTecnico.Id; } set { SetValue(valor => OTRegistroHorasTecnico.Id = valor, value); } }
        public long? IdApp { get { return OTRegistroHorasTecnico.IdApp; } set { SetValue(valor => OTRegistroHorasTecnico.IdApp = valor, value); } }
        /// <summary>
        /// This flag lives on the wrapper, not on the record, so it keeps its value when
        /// SetOTRegistroHorasTecnico swaps records.
        /// </summary>
        public bool Modificado { get; set; }
        public Operario Tecnico { get { return OTRegistroHorasTecnico.Tecnico; } set { SetValue(valor => OTRegistroHorasTecnico.Tecnico = valor, value); } }
        public DateTime? Fecha { get { return OTRegistroHorasTecnico.Fecha; } set { SetValue(valor => OTRegistroHorasTecnico.Fecha = valor, value); } }
        public TipoHora TipoHora { get { return OTRegistroHorasTecnico.TipoHora; } set { SetValue(valor => OTRegistroHorasTecnico.TipoHora = valor, value); } }
        public TimeSpan? HoraInicio { get { return OTRegistroHorasTecnico.HoraInicio; } set { SetValue(valor => OTRegistroHorasTecnico.HoraInicio = valor, value); } }
        public TimeSpan? HoraFin { get { return OTRegistroHorasTecnico.HoraFin; } set { SetValue(valor => OTRegistroHorasTecnico.HoraFin = valor, value); } }
        /// <summary>
        /// TotalMinutos is stored as given; setting HoraInicio or HoraFin here neither recalculates
        /// it nor raises its change.
        /// </summary>
        public double? TotalMinutos { get { return OTRegistroHorasTecnico.TotalMinutos; } set { SetValue(valor => OTRegistroHorasTecnico.TotalMinutos = valor, value); } }
        public bool PendienteSinc { get { return OTRegistroHorasTecnico.PendienteSinc; } set { SetValue(valor => OTRegistroHorasTecnico.PendienteSinc = valor, value); } }

        public OTRegistroHorasTecnico GetOTRegistroHorasTecnico()
        {
            return OTRegistroHorasTecnico;
        }

        public void SetOTRegistroHorasTecnico(OTRegistroHorasTecnico value)
        {
            OTRegistroHorasTecnico = value;
            // A null property name makes bindings re-read every property from the new record.
            OnPropertyChanged(null);
        }

        public InterfazRegistroHorasTecnico(OTRegistroHorasTecnico registroHorasTecnico)
        {
            SetOTRegistroHorasTecnico(registroHorasTecnico);
        }
    }
}
