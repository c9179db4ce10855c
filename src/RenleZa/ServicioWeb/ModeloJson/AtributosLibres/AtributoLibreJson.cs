/*
 * Carries free-attribute data between the web service JSON and the core AtributoLibre model,
 * together with the enumerated values an attribute can offer. Json.NET maps each property to the
 * key named in its JsonProperty attribute. Incoming data goes through ToObject, which resolves a
 * local IdApp when the database setting is on and converts and sorts the nested values. Outgoing
 * data goes through Parse, which sends only the identifier, the value and the pending-sync flag.
 */
using RenleZa.Nucleo;
using RenleZa.Nucleo.Modelo;
using RenleZa.Nucleo.Modelo.AtributosLibres;
using RenleZa.Persistencia.BaseDatos.AtributosLibres;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;

namespace RenleZa.ServicioWeb.ModeloJson.AtributosLibres
{
    /// <summary>
    /// Modelo que representa la respuesta JSON de un Atributo Libre.
    /// </summary>
    public class AtributoLibreJson
    {

        #region Atributos
        [JsonProperty(PropertyName = "idAtributo")]
        public long? Id { get; set; }

        [JsonProperty(PropertyName = "ordenAtributo")]
        public long? OrdenAtributo { get; set; }

        [JsonProperty(PropertyName = "etiqueta")]
        public string Etiqueta { get; set; }

        [JsonProperty(PropertyName = "nombreSolapa")]
        public string NombreSolapa { get; set; }

        [JsonProperty(PropertyName = "ordenSolapa")]
        public long? OrdenSolapa { get; set; }

        [JsonProperty(PropertyName = "referenciaSolapa")]
        public string ReferenciaSolapa { get; set; }

        [JsonProperty(PropertyName = "nombreAgrupacion")]
        public string NombreAgrupacion { get; set; }

        [JsonProperty(PropertyName = "ordenAgrupacion")]
        public long? OrdenAgrupacion { get; set; }

        [JsonProperty(PropertyName = "idTipoDatoSencillo")]
        public long? IdTipoDatoSencillo { get; set; }

        [JsonProperty(PropertyName = "idTipoDato")]
        public long? IdTipoDato { get; set; }

        [JsonProperty(PropertyName = "longitudMaxima")]
        public int? LongitudMaxima { get; set; }

        [JsonProperty(PropertyName = "obligatorio")]
        public bool Obligatorio { get; set; }

        [JsonProperty(PropertyName = "valorDefecto")]
        public string ValorDefecto { get; set; }

        /// <summary>
        /// In ToObject each entry becomes a ValorEnumeradoAtributoLibre, and the list is re-sorted,
        /// so the order received in the JSON is not kept.
        /// </summary>
        [JsonProperty(PropertyName = "valores")]
        public List<ValorEnumeradoAtributoLibreJson> ListaValoresEnumerado { get; set; }

        [JsonProperty(PropertyName = "valor")]
        public string Valor { get; set; }

        [JsonProperty(PropertyName = "idRegistro")]
        public long? IdRegistro { get; set; }

		[JsonProperty(PropertyName = "nombreEntidad")]
		public string NombreEntidad { get; set; }

		[JsonProperty(PropertyName = "orden")]
        public long? Orden { get; set; }

        [JsonProperty(PropertyName = "pendienteSinc")]
        public bool PendienteSinc { get; set; }
        #endregion

        #region Constructores

        public AtributoLibreJson() { }

        #endregion

        #region Métodos Públicos

        /// <summary>
        /// Builds the outgoing form with just Id, Valor and PendienteSinc. Every other property
        /// stays at its default, so labels, tabs, groupings, data types and enumerated values are
        /// not sent.
        /// </summary>
        public static AtributoLibreJson Parse(AtributoLibre atributoLibre)
        {
            return new AtributoLibreJson
            {
                Id = atributoLibre?.Id,
                Valor = atributoLibre?.Valor,
                PendienteSinc = atributoLibre.PendienteSinc
            };
        }
        /// <summary>
        /// Maps every property onto a new AtributoLibre. IdApp is looked up through
        /// BaseDatosAtributoLibre only when Id has a value and Ajustes.BDActivada is true, and is
        /// null otherwise. A null ListaValoresEnumerado stays null. A present one is converted and
        /// then sorted by Orden and then by Id, with null keys first. Example: values with (Orden,
        /// Id) of (2, 9), (1, 5), (1, 3) come out as (1, 3), (1, 5), (2, 9).
        /// </summary>
        public AtributoLibre ToObject()
        {
            return new AtributoLibre
            {
                IdApp = Id != null && Ajustes.BDActivada
                    ? new BaseDatosAtributoLibre().ObtenerIdApp(Id)
                    : null,
                Id = Id,
                OrdenAtributo = OrdenAtributo,
                Etiqueta = Etiqueta,
                NombreSolapa = NombreSolapa,
                OrdenSolapa = OrdenSolapa,
                ReferenciaSolapa = ReferenciaSolapa,
                NombreAgrupacion = NombreAgrupacion,
                OrdenAgrupacion = OrdenAgrupacion,
                IdTipoDatoSencillo = IdTipoDatoSencillo,
                IdTipoDato = IdTipoDato,
                LongitudMaxima = LongitudMaxima,
                Obligatorio = Obligatorio,
                ValorDefecto = ValorDefecto,
                ListaValoresEnumerado = ListaValoresEnumerado
                    ?.Select(v => v.ToObject())
                    .OrderBy(x => x.Orden)
                    .ThenBy(x => x.Id)
                    .ToList(),
                Valor = Valor,
				IdRegistro= IdRegistro,
				NombreEntidad = NombreEntidad,
				Orden = Orden,
                PendienteSinc = PendienteSinc
            };
		}
        #endregion
    }

    /// <summary>
    /// Modelo del Valor de un Atributo Libre.
    /// </summary>
    public class ValorEnumeradoAtributoLibreJson
    {
        #region Atributos

        /// <summary>
        /// Second sort key, after Orden, when AtributoLibreJson.ToObject orders the values of an
        /// attribute.
        /// </summary>
        [JsonProperty(PropertyName = "idValorEnumerado")]
        public long? Id { get; set; }

        [JsonProperty(PropertyName = "valor")]
        public string Valor { get; set; }

        /// <summary>
        /// First sort key in AtributoLibreJson.ToObject; a null Orden sorts before any number.
        /// </summary>
        [JsonProperty(PropertyName = "orden")]
        public long? Orden { get; set; }

        [JsonProperty(PropertyName = "idTipoDato")]
        public long? IdTipoDato { get; set; }
		#endregion

		#region Metodos Públicos

		/// <summary>
		/// Uses the same IdApp rule as the attribute. The lookup goes through
		/// BaseDatosValorEnumeradoAtributoLibre only when Id has a value and Ajustes.BDActivada is
		/// true; otherwise IdApp is null. A new database helper is created for each value
		/// converted.
		/// </summary>
		public ValorEnumeradoAtributoLibre ToObject()
        {
            
            return new ValorEnumeradoAtributoLibre
            {
                IdApp = Id != null && Ajustes.BDActivada
                    ? new BaseDatosValorEnumeradoAtributoLibre().ObtenerIdApp(Id)
                    : null,
                Id = Id,
                Valor = Valor, 
                Orden = Orden,
                IdTipoDato = IdTipoDato
            };
        }

        #endregion
    }
}
