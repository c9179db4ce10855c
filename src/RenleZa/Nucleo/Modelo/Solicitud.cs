using RenleZa.Nucleo.Modelo.AtributosLibres;
using System;
using System.Collections.Generic;

namespace RenleZa.Nucleo.Modelo
{
    /// <summary>
    /// Modelo que representa una solicitud en RENROTIX.
    /// </summary>
    public class Solicitud
    {
        /// <summary>
        /// Referencia a la solapa General de una solicitud
        /// </summary>
        public const string REFERENCIA_SOLAPA_GENERAL = "SOLICITUD_SOLAPA1";

        /// <summary>
        /// Backed by long, so it matches the type of IdEstado and can be cast from it directly.
        /// Casting an id with no member here gives an unnamed value, not an exception, so check it
        /// with Enum.IsDefined when the id comes from outside.
        /// </summary>
        public enum EstadoSolicitud : long
        {
            /// <summary>
            /// A cast from IdEstado matches on these numbers, not on the names. Renumbering a
            /// member changes which state every stored id maps to.
            /// </summary>
            Elaboracion = 1,
            Pdte_Autorizacion = 2,
            Devuelta = 3,
            Autorizada = 4,
            Ejecucion = 5,
            Finalizada = 6,
            Recepcionada = 7,
            Cerrada = 8,
            /// <summary>
            /// Anulada and Pendiente sit outside the consecutive 1–8 run. A range test such as
            /// "from Elaboracion to Cerrada" excludes them.
            /// </summary>
            Anulada = 20,
            /// <summary>
            /// The gaps from 9 to 19 and from 21 to 99 have no members; an id in them casts to an
            /// unnamed value.
            /// </summary>
            Pendiente = 100
        }

        /// <summary>
        /// Id de la solicitud en el servidor
        /// </summary>
        public long? Id { get; set; } = null;

        /// <summary>
        /// Asunto de la solicitud
        /// </summary>
        public string Asunto { get; set; } = null;

        /// <summary>
        /// Descripción de la solicitud
        /// </summary>
        public string Descripcion { get; set; } = null;

        /// <summary>
        /// Fecha de la entrega prevista de la solicitud
        /// </summary>
        public DateTime? FechaEntregaPrevista { get; set; }

        /// <summary>
        /// Fecha en la que se ha registrado la solicitud
        /// </summary>
        public DateTime? FechaRegistro { get; set; }

        /// <summary>
        /// Tipo de servicio de la solicitud
        /// </summary>
        public TipoServicio Servicio { get; set; }

        /// <summary>
        /// Ubicacion en texto libre de la solicitud
        /// </summary>
        public string Ubicacion { get; set; }

        /// <summary>
        /// Id del espacio en el servidor
        /// </summary>
        public long? IdEspacio { get; set; } = null;

        /// <summary>
        /// Nombre del espacio
        /// </summary>
        public string NombreEspacio { get; set; }

        /// <summary>
        /// Nombre identificador del espacio
        /// </summary>
        public string NombreIdentificadorEspacio { get; set; }

        /// <summary>
        /// Referencia del espacio
        /// </summary>
        public string ReferenciaEspacio { get; set; }

        /// <summary>
        /// Id de la zona en el servidor
        /// </summary>
        public long? IdZona { get; set; } = null;

        /// <summary>
        /// Nombre de la zona
        /// </summary>
        public string NombreZona { get; set; }

        /// <summary>
        /// Referencia de la zona
        /// </summary>
        public string ReferenciaZona { get; set; }

        /// <summary>
        /// Id del objeto en el servidor
        /// </summary>
        public long? IdElemento { get; set; } = null;

        /// <summary>
        /// Nombre del objeto
        /// </summary>
        public string NombreElemento { get; set; }

        /// <summary>
        /// Referencia del objeto
        /// </summary>
        public string ReferenciaElemento { get; set; }

        /// <summary>
        /// Id del estado de la solicitud en el servidor
        /// </summary>
        public long? IdEstado { get; set; } = null;

        /// <summary>
        /// Nombre del estado
        /// </summary>
        public string NombreEstado { get; set; }

        /// <summary>
        /// Coordenada X
        /// </summary>
        public double? CoordenadaX { get; set; } = null;

        /// <summary>
        ///  Coordenada Y
        /// </summary>
        public double? CoordenadaY { get; set; } = null;

        /// <summary>
        /// Id del ANS prioridad de la solicitud en el servidor
        /// </summary>
        public long? IdPrioridad { get; set; } = null;

        /// <summary>
        /// Nombre del ANS prioridad de la solicitud
        /// </summary>
        public string NombrePrioridad { get; set; }

        /// <summary>
        /// Id de la tarea de la OT que se ha generado de la solicitud
        /// </summary>
        public long? IdTarea { get; set; } = null;

        /// <summary>
        /// Indica si este solicitud requiere o no que se recepcione
        /// </summary>
        public bool? RequiereRecepcionar { get; set; } = null;

        /// <summary>
        /// Lista de los atributos libres de la solicitud
        /// </summary>
        public List<AtributoLibre> AtributosLibres { get; set; }

        /// <summary>
        /// Lista de los documentos de la solicitud
        /// </summary>
        public List<Documento> Documentos { get; set; }

        /// <summary>
        /// Lista de los valores de prioridad posibles de la solicitud
        /// </summary>
        public List<Atributos.Enumerado.ValorEnumerado> ValoresPrioridad { get; set; }
    }
}
