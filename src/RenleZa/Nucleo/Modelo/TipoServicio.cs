using RenleZa.Nucleo.Modelo.Atributos.Enumerado;
using RenleZa.Nucleo.Modelo.AtributosLibres;
using System.Collections.Generic;
using System.ComponentModel;

namespace RenleZa.Nucleo.Modelo
{
    /// <summary>
    /// Modelo que representa un tipo de servicio en RENROTIX.
    /// </summary>
    public class TipoServicio : INotifyPropertyChanged
    {

        /// <summary>
        /// Only Imagen raises this event. Every other property is a plain auto-property, so bound
        /// views do not see later changes to them.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Id del servicio en el que se cuelga este tipo de servicio en el servidor
        /// </summary>
        public long? IdServicioPadre { get; set; }

        /// <summary>
        /// Id del tipo de servicio en el servidor
        /// </summary>
        public long? Id { get; set; }

        /// <summary>
        /// Id de la imagen en el servidor
        /// </summary>
        public long? IdImagen { get; set; }

        /// <summary>
        /// Imagen del tipo de servicio
        /// </summary>
        private ImageSource _Imagen = "icono_defecto_servicio";
        /// <summary>
        /// Starts as an image source built from the string "icono_defecto_servicio" through
        /// ImageSource's implicit string conversion. A service with no loaded image therefore still
        /// shows that icon, and assigning a real one later notifies bindings.
        /// </summary>
        public ImageSource Imagen
        {
            get
            {
                return _Imagen;
            }
            set
            {
                _Imagen = value;
                // Raised on every assignment, even when the same value is set again. The property
                // name is a literal string and must match the property if it is renamed.
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Imagen"));
            }
        }

        /// <summary>
        /// Nombre del tipo de servicio
        /// </summary>
        public string Nombre { get; set; }

        /// <summary>
        /// Nombre para mostrar del tipo de servicio en el portal
        /// </summary>
        public string NombrePortal { get; set; }

        /// <summary>
        /// Nombre recursivo del tipo de servicio. Aparece el servicio padre y el servicio del que se trata
        /// </summary>
        public string NombreRecursivo { get; set; }

        /// <summary>
        /// Indica si el servicio es o no solicitable por el usuario
        /// </summary>
        public bool Solicitable { get; set; } = false;

        /// <summary>
        /// Orden
        /// </summary>
        public long? Orden { get; set; }

        /// <summary>
        /// Indica si se muestra o no el apartado del <see cref="Solicitud.Asunto"/>
        /// en las solicitudes del tipo de servicio
        /// </summary>
        public bool MostrarAsunto { get; set; } = false;

        /// <summary>
        /// Indica si se muestra o no el apartado de la <see cref="Solicitud.Descripcion"/>
        /// en las solicitudes del tipo de servicio
        /// </summary>
        public bool MostrarDescripcionDetallada { get; set; } = false;

        /// <summary>
        /// Indica si el apartado <see cref="Solicitud.Descripcion"/> es o no obligatoria
        /// en las solicitudes del tipo de servicio
        /// </summary>
        public bool ObligatorioDescripcionDetallada { get; set; } = false;

        /// <summary>
        /// Indica si se muestra o no el apartado de la prioridad
        /// en las solicitudes del tipo de servicio
        /// </summary>
        public bool MostrarPrioridad { get; set; } = false;

        /// <summary>
        /// Indica si se muestra o no el apartado de la fecha de <see cref="Solicitud.FechaEntregaPrevista"/>
        /// en las solicitudes del tipo de servicio
        /// </summary>
        public bool MostrarFechaEntregaPrevista { get; set; } = false;

        /// <summary>
        /// Indica si las solicitudes de este tipo de servicio son o no autorizables de forma obllgatoria por QR
        /// </summary>
        public bool AutorizacionQR { get; set; } = false;

        /// <summary>
        /// Indica si se muestra o no el apartado de agregar las fotos a la <see cref="Solicitud"/>
        /// </summary>
        public bool MostrarFotos { get; set; } = false;

        /// <summary>
        /// Indica si se muestra o no el apartado de la <see cref="Solicitud.Ubicacion"/>
        /// en las solicitudes del tipo de servicio
        /// </summary>
        public bool MostrarUbicacion { get; set; } = false;

        /// <summary>
        /// Indica si la <see cref="Solicitud.Ubicacion"/> es o no obligatoria
        /// en las solicitudes del tipo de servicio
        /// </summary>
        public bool ObligatorioUbicacion { get; set; } = false;

        /// <summary>
        /// Lista de atributos libres que tiene el tipo de servicio
        /// </summary>
        public List<AtributoLibre> AtributosLibres { get; set; }

        /// <summary>
        /// Lista de tipos de servicios hijos, es decir lista de tipo de servicios que tiene este tipo de servicio
        /// </summary>
        public List<TipoServicio> ListaHijos { get; set; }

        /// <summary>
        /// Priority values offered for requests of this service type. It is null until assigned and
        /// is not sorted here.
        /// </summary>
        public List<ValorEnumerado> ValoresPrioridad { get; set; }

        /// <summary>
        /// Imagen gets the default icon. All the Mostrar, Obligatorio and AutorizacionQR flags
        /// start false, so nothing is shown or required until they are set.
        /// </summary>
        public TipoServicio() { }


        /// <summary>
        /// Constructor por id del tipo de servicio en el servidor
        /// </summary>
        /// <param name="idServicio"></param>
        public TipoServicio(long? idServicio)
        {
            // Only Id is set. Imagen still gets the default icon from its initializer.
            Id = idServicio;
        }

        /// <summary>
        /// Constructor por nombre del tipo de servicio
        /// </summary>
        /// <param name="servicio"></param>
        public TipoServicio(string servicio)
        {
            // Only the name carries a value. Id stays null, so the instance has no server
            // identity.
            this.Nombre = servicio;
            this.NombrePortal = NombrePortal;
        }


    }
}
