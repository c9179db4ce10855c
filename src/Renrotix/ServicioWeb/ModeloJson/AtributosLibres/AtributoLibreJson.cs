/*
 * Carries one free attribute between the web service JSON and the model AtributoLibre. Incoming
 * JSON fills the properties through their JsonProperty names. ToObject turns them into the model,
 * adding the local IdApp from the database and converting and sorting the nested enumerated values
 * through ValorEnumeradoAtributoLibreJson.ToObject. Parse goes the other way for sending back and
 * fills only the id, the value and the pending-sync flag.
 */
using System.Collections.Generic;
using System.Linq;

using Renrotix.Nucleo;
using Renrotix.Nucleo.Modelo.AtributosLibres;
using Renrotix.Persistencia.BaseDatos.AtributosLibres;

using Newtonsoft.Json;

namespace Renrotix.ServicioWeb.ModeloJson.AtributosLibres {
  public class AtributoLibreJson {
    #region Atributos
    [JsonProperty (PropertyName = "idAtributo")]
    public long? Id { get; set; }

    [JsonProperty (PropertyName = "ordenAtributo")]
    public long? OrdenAtributo { get; set; }

    [JsonProperty (PropertyName = "etiqueta")]
    public string Etiqueta { get; set; }

    [JsonProperty (PropertyName = "nombreSolapa")]
    public string NombreSolapa { get; set; }

    [JsonProperty (PropertyName = "ordenSolapa")]
    public long? OrdenSolapa { get; set; }

    [JsonProperty (PropertyName = "referenciaSolapa")]
    public string ReferenciaSolapa { get; set; }

    [JsonProperty (PropertyName = "nombreAgrupacion")]
    public string NombreAgrupacion { get; set; }

    [JsonProperty (PropertyName = "ordenAgrupacion")]
    public long? OrdenAgrupacion { get; set; }

    [JsonProperty (PropertyName = "idTipoDatoSencillo")]
    public long? IdTipoDatoSencillo { get; set; }

    [JsonProperty (PropertyName = "idTipoDato")]
    public long? IdTipoDato { get; set; }

    [JsonProperty (PropertyName = "longitudMaxima")]
    public int? LongitudMaxima { get; set; }

    /// <summary>
    /// A bool, so a JSON object without this key leaves it false rather than unknown; PendienteSinc
    /// behaves the same way.
    /// </summary>
    [JsonProperty (PropertyName = "obligatorio")]
    public bool Obligatorio { get; set; }

    [JsonProperty (PropertyName = "valorDefecto")]
    public string ValorDefecto { get; set; }

    [JsonProperty (PropertyName = "valores")]
    public List<ValorEnumeradoAtributoLibreJson> ListaValoresEnumerado { get; set; }

    [JsonProperty (PropertyName = "valor")]
    public string Valor { get; set; }

    [JsonProperty (PropertyName = "idRegistro")]
    public long? IdRegistro { get; set; }

    [JsonProperty (PropertyName = "nombreEntidad")]
    public string NombreEntidad { get; set; }

    [JsonProperty (PropertyName = "orden")]
    public long? Orden { get; set; }

    [JsonProperty(PropertyName = "pendienteSinc")]
    public bool PendienteSinc { get; set; }

    #endregion

    #region Constructores

    public AtributoLibreJson() { }

    #endregion

    #region Metodos

    /// <summary>
    /// A null atributoLibre yields an object with Id and Valor null and PendienteSinc false rather
    /// than throwing. Every other nullable or reference property stays null, and Obligatorio stays
    /// false.
    /// </summary>
    public static AtributoLibreJson Parse(AtributoLibre atributoLibre) {
      return new AtributoLibreJson {
        Id = atributoLibre?.Id,
        Valor = atributoLibre?.Valor,
        PendienteSinc = atributoLibre?.PendienteSinc ?? false
      };
    }

    /// <summary>
    /// Each call creates a BaseDatosAtributoLibre and may query it once for IdApp; every other
    /// field is copied unchanged from this object.
    /// </summary>
    public AtributoLibre ToObject() {
      var baseDatos = new BaseDatosAtributoLibre();
      // The database lookup runs only when the JSON carried an id and Ajustes.BDActivada is true;
      // in every other case IdApp is null.
      var idApp = Id is null || !Ajustes.BDActivada ? null : baseDatos.ObtenerIdApp(Id);
      var id = Id;
      var ordenAtributo = OrdenAtributo;
      
      var etiqueta = Etiqueta;
      var nombreSolapa = NombreSolapa;
      var ordenSolapa = OrdenSolapa;
      var referenciaSolapa = ReferenciaSolapa;

      var nombreAgrupacion = NombreAgrupacion;
      var ordenAgrupacion = OrdenAgrupacion;
      
      var idTipoDatoSencillo = IdTipoDatoSencillo;
      var idTipoDato = IdTipoDato;
      var longitudMaxima = LongitudMaxima;
      var obligatorio = Obligatorio;
      var valorDefecto = ValorDefecto;
      // A missing list stays null instead of becoming empty. Values are sorted by Orden, then by
      // Id for ties, and the default comparer puts null before any number. For example, Orden
      // values 2, null and 1 come out as null, 1, 2.
      var listaValoresEnumerado = ListaValoresEnumerado?.Select(v => v.ToObject())
                                                        .OrderBy(x => x.Orden)
                                                        .ThenBy(x => x.Id)
                                                        .ToList(); 
      var valor = Valor;
      var idRegistro = IdRegistro;
      var nombreEntidad = NombreEntidad;
      var orden = Orden;
      var pendienteSinc = PendienteSinc;
      return new AtributoLibre {
        IdApp = idApp,
        Id = id,
        OrdenAtributo = ordenAtributo,
        Etiqueta = etiqueta,
        NombreSolapa = nombreSolapa,
        OrdenSolapa = ordenSolapa,
        ReferenciaSolapa = referenciaSolapa,
        NombreAgrupacion = nombreAgrupacion,
        OrdenAgrupacion = ordenAgrupacion,
        IdTipoDatoSencillo = idTipoDatoSencillo,
        IdTipoDato = idTipoDato,
        LongitudMaxima = longitudMaxima,
        Obligatorio = obligatorio,
        ValorDefecto = valorDefecto,
        ListaValoresEnumerado = listaValoresEnumerado,
        Valor = valor,
        IdRegistro = idRegistro,
        NombreEntidad = nombreEntidad,
        Orden = orden,
        PendienteSinc = pendienteSinc
      };

    } //ToObject
    #endregion
  } //class
} //namespace
