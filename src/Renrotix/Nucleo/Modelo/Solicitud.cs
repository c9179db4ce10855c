using System;
using System.Collections.Generic;

using Renrotix.Nucleo.Modelo.AtributosLibres;
using Renrotix.Nucleo.Modelo.Atributos.Enumerado;

namespace Renrotix.Nucleo.Modelo
{

	/// <summary>
	/// Service request. Names and references are stored beside each Id so the request can be shown
	/// without looking them up.
	/// </summary>
	public class Solicitud
	{
		/// <summary>
		/// Reference of the request's general tab.
		/// </summary>
		public const string REFERENCIA_SOLAPA_GENERAL = "SOLICITUD_SOLAPA1";

		public long? Id { get; set; }
		public string Asunto { get; set; }
		public string Descripcion { get; set; }
		public DateTime? FechaEntregaPrevista { get; set; }
		//Fecha de registro de la solicitud
		public DateTime? FechaRegistro { get; set; }
		/// <summary>
		/// Service type of the request.
		/// </summary>
		public TipoServicio Servicio { get; set; }
		/*   Valdrá la ubicación del espacio o zona y si escoge un elemento tendrá el valor de la ubicación del elemento o
        será la concatenación de espacio y zona.
        */
		public string Ubicacion { get; set; }
		/// <summary>
		/// Space, zone and element are each optional and are used to build Ubicacion.
		/// </summary>
		public Int64? IdEspacio { get; set; }
		public string NombreEspacio { get; set; }
		public string NombreIdentificadorEspacio { get; set; }
		public string ReferenciaEspacio { get; set; }
		public Int64? IdZona { get; set; }
		public string NombreZona { get; set; }
		public string ReferenciaZona { get; set; }
		public Int64? IdElemento { get; set; }
		public string NombreElemento { get; set; }
		public string ReferenciaElemento { get; set; }
		public Int64? IdEstado { get; set; }
		public string NombreEstado { get; set; }
		public double? CoordenadaX { get; set; }
		public double? CoordenadaY { get; set; }
		public Int64? IdPrioridad { get; set; }
		public String NombrePrioridad { get; set; }
		/// <summary>
		/// Task the request is linked to, if any.
		/// </summary>
		public Int64? IdTarea { get; set; }

		public List<AtributoLibre> AtributosLibres { get; set; }
		public List<Documento> Documentos { get; set; }

		/// <summary>
		/// Priority values offered for IdPrioridad.
		/// </summary>
		public List<ValorEnumerado> ValoresPrioridad { get; set; }
	}
}
