/*
 * Wraps one work-order task (OTTarea) for binding and fixes at construction the rules that the
 * task popup enforces: a mandatory completion state, reading and observations, and a default state
 * id. Most properties pass through to the task via SetValue, while Lectura is a read-only display
 * string built from the reading and its unit. Ticking Realizada marks the task pending sync. When
 * a completion state is mandatory but missing, it also opens PopupTareaVista with the owning
 * FichaOTModeloVista and those rules.
 */
using RenleZa.Presentacion.ModeloVista.ot2;
using RenleZa.Presentacion.Vista.Elemento;
using RenleZa.Presentacion.Vista.ot2;
using RenleZa.Presentacion.Vista.ot2.FichaOT;
using RenleZa.Nucleo.Modelo;
using RenleZa.Nucleo.Utilidades;
using RenleZa.Nucleo.Modelo.ot2;

namespace RenleZa.Presentacion.Interfaz.ot2
{
    public class InterfazTarea: InterfazBase
    {
        /// <summary>
        /// In this class it is only handed on to PopupTareaVista.
        /// </summary>
        private readonly FichaOTModeloVista FichaOTModeloVista;

        private OTTarea OTTarea;
        public readonly bool EstadoRealizacionObligatorio;
        public readonly bool ObligarCampoObservacionesEstadoIncorrecto;
        public readonly bool ValorLecturaObligatorio;
        public readonly bool ObservacionesObligadas;
        public readonly bool ObservacionesTareaObligadas;
        public readonly long IdEstadoRealizacionDefecto;
        public bool? Correcto;

        public long? Id { get { return OTTarea.Id; } set { SetValue(valor => OTTarea.Id = valor, value); } }
        public string Nombre { get { return OTTarea.Nombre; } set { SetValue(valor => OTTarea.Nombre = valor, value); } }
        /// <summary>
        /// Setting either the reading or its unit also raises Lectura, which is built from both.
        /// </summary>
        public double? ValorLectura { get { return OTTarea.ValorLectura; } set { SetValue(valor => OTTarea.ValorLectura = valor, value); OnPropertyChanged(nameof(Lectura)); } }
        public string UnidadMedida { get { return OTTarea.UnidadMedida; } set { SetValue(valor => OTTarea.UnidadMedida = valor, value); OnPropertyChanged(nameof(Lectura)); } }
        public double? ValorLecturaMaximo { get { return OTTarea.ValorLecturaMaximo; } set { SetValue(valor => OTTarea.ValorLecturaMaximo = valor, value); } }
        public double? ValorLecturaMinimo { get { return OTTarea.ValorLecturaMinimo; } set { SetValue(valor => OTTarea.ValorLecturaMinimo = valor, value); } }
        public bool Realizada 
        {
            get { return OTTarea.Realizada; } 
            set 
            {
                // The old value is captured before SetValue so the check below can spot a change
                // from false to true.
                var valorAnterior = OTTarea.Realizada;

                // Only a real change marks the task pending sync; setting the same value again
                // leaves PendienteSinc as it was.
                if (!Equals(value, valorAnterior))
                    PendienteSinc = true;

                SetValue(valor => OTTarea.Realizada = valor, value);

                // Example: ticking a task that was not done, has no TareaRealizacion and has
                // EstadoRealizacionObligatorio true opens the popup in modification mode.
                // Unticking, re-ticking a done task, or having a state already recorded opens
                // nothing.
                if (!valorAnterior && value && OTTarea.TareaRealizacion == null && EstadoRealizacionObligatorio)
                    BasePopup.PushPopup(new PopupTareaVista(this, FichaOTModeloVista, OperacionFicha.Modificacion, PendienteSinc, EstadoRealizacionObligatorio, ValorLecturaObligatorio, ObservacionesObligadas, IdEstadoRealizacionDefecto, ObligarCampoObservacionesEstadoIncorrecto, ObservacionesTareaObligadas));
                    
            } 
        }
        public TareaRealizacion TareaRealizacion { get { return OTTarea.TareaRealizacion; } set { SetValue(valor => OTTarea.TareaRealizacion = valor, value); } }
        public string Elemento { get { return OTTarea.Elemento; } set { SetValue(valor => OTTarea.Elemento = valor, value); } }
        public bool RequiereLectura { get { return OTTarea.RequiereLectura; } set { SetValue(valor => OTTarea.RequiereLectura = valor, value); } }
        public string Observaciones { get { return OTTarea.Observaciones; } set { SetValue(valor => OTTarea.Observaciones = valor, value); } }
        public int? Orden { get { return OTTarea.Orden; } set { SetValue(valor => OTTarea.Orden = valor, value); } }
        public string Lectura
        {
            get
            {
                // Reading 12.5 with unit kPa gives "12.5 kPa", with the number formatted in the
                // current culture; a unit alone gives "kPa", and neither gives an empty string.
                string lectura = "";
                if (OTTarea.ValorLectura != null)
                    lectura += OTTarea.ValorLectura;

                if (!string.IsNullOrWhiteSpace(OTTarea.UnidadMedida))
                    lectura += (!string.IsNullOrWhiteSpace(lectura) ? " " : "") + OTTarea.UnidadMedida;

                return lectura;
            }
        }
        public bool PendienteSinc { get { return OTTarea.PendienteSinc; } set { SetValue(valor => OTTarea.PendienteSinc = valor, value); } }

        public OTTarea GetOTTarea()
        {
            return OTTarea;
        }

        public void SetOTTarea(OTTarea value)
        {
            OTTarea = value;
            OnPropertyChanged(null);
        }

        public InterfazTarea(OTTarea otTarea, FichaOTModeloVista fichaOtModeloVista, bool estadoRealizacionObligatorio, bool valorLecturaObligatorio, bool observacionesObligadas, long idEstadoRealizacionDefecto, bool obligarCampoObservacionesEstadoIncorrecto, bool observacionesTareaObligadas)
        {
            FichaOTModeloVista = fichaOtModeloVista;
		    this.EstadoRealizacionObligatorio = estadoRealizacionObligatorio;
            this.ObligarCampoObservacionesEstadoIncorrecto = obligarCampoObservacionesEstadoIncorrecto;
            this.ValorLecturaObligatorio = valorLecturaObligatorio;
            // SetOTTarea runs before the last three rule fields are assigned, so its
            // all-properties notification fires while they still hold defaults; no property getter
            // reads them.
            SetOTTarea(otTarea);
            this.ObservacionesObligadas = observacionesObligadas;
            this.IdEstadoRealizacionDefecto = idEstadoRealizacionDefecto;
            this.ObservacionesTareaObligadas = observacionesTareaObligadas;
        }
    }
}
