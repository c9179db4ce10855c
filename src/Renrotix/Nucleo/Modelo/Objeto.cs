/*
 * Represents an object record. It stores denormalised names next to the ids of its family,
 * functional classification, space, zone and state, and holds technical, financial and date fields
 * along with its documents and free attributes. It has PendienteSinc, Validado and
 * EliminarDeServidor flags, but no IdApp or EnLocal like several other records in this namespace.
 */
using System;
using System.Collections.Generic;
using Renrotix.Nucleo.Modelo.AtributosLibres;

namespace Renrotix.Nucleo.Modelo
{
	public class Objeto
	{
		public long? Id { get; set; }
		public string Referencia { get; set; }
		public string Nombre { get; set; }
		public string NombreIdentificador { get; set; }

		public long? IdFamilia { get; set; }
		public string NombreFamilia { get; set; }
		/// <summary>
		/// The name fields are plain copies stored beside each id. Nothing here keeps them in step
		/// when IdFamilia or IdClasificacionFuncional changes.
		/// </summary>
		public string NombreRecursivoFamilia { get; set; }
		public long? IdClasificacionFuncional { get; set; }
		public string NombreClasificacionFuncional { get; set; }
		public string NombreRecursivoClasificacionFuncional { get; set; }

		public long? IdEspacio { get; set; }
		public string NombreIdentificadorEspacio { get; set; }
		public long? IdZona { get; set; }
		public string NombreIdentificadorZona { get; set; }
		public long? IdEstado { get; set; }
		public string NombreEstado { get; set; }

		public string NombreCatalogo { get; set; }
		public DateTime? FechaAlta { get; set; }
		public DateTime? FechaRecepcion { get; set; }
		public DateTime? FechaInstalacion { get; set; }

		public string CaracteristicasTecnicas { get; set; }
		public string Ubicacion { get; set; }

		public string Marca { get; set; }
		public string Modelo { get; set; }
		public string NumeroSerie { get; set; }
		public string Observaciones { get; set; }
		/// <summary>
		/// Unidades is a nullable long and CosteUnitario a nullable double; no total is computed
		/// from them here.
		/// </summary>
		public long? Unidades { get; set; }
		public double? CosteUnitario { get; set; }
		public double? AmortizacionAcumulada { get; set; }
		public double? ValorNetoContable { get; set; }
		public string Moneda { get; set; }

		public bool PendienteSinc { get; set; }

        public bool? Validado { get; set; }
        /// <summary>
        /// The initializer makes a new Objeto report false rather than null. Validado has no
        /// initializer, so it starts as null.
        /// </summary>
        public bool? EliminarDeServidor { get; set; } = false;

		public string Imagen { get; set; }
		/// <summary>
		/// No constructor creates Documentos or AtributosLibres, so both are null until assigned
		/// and callers must check before adding to them.
		/// </summary>
		public List<Documento> Documentos { get; set; }
		public List<AtributoLibre> AtributosLibres { get; set; }

		public Objeto() { }

		public Objeto(long? id, string nombre)
		{
			this.Id = id;
			this.Nombre = nombre;
		}

		public Objeto(long? id, string nombre, string referencia)
		{
			this.Id = id;
			this.Nombre = nombre;
			this.Referencia = referencia;
		}
	}
}
