/*
 * Carries one enumerated value of a free attribute; AtributoLibreJson.ToObject converts each entry
 * of its list through ToObject here before sorting them.
 */
using Renrotix.Nucleo;
using Renrotix.Nucleo.Modelo.AtributosLibres;
using Renrotix.Persistencia.BaseDatos.AtributosLibres;

using Newtonsoft.Json;

namespace Renrotix.ServicioWeb.ModeloJson.AtributosLibres {
  public class ValorEnumeradoAtributoLibreJson {
    
    [JsonProperty (PropertyName = "idValorEnumerado")]
    public long? Id { get; set; }

    [JsonProperty (PropertyName = "valor")]
    public string Valor { get; set; }

    [JsonProperty (PropertyName = "orden")]
    public long? Orden { get; set; }

    [JsonProperty (PropertyName = "idTipoDato")]
    public long? IdTipoDato { get; set; }

    public ValorEnumeradoAtributoLibre ToObject() {
      var baseDatos = new BaseDatosValorEnumeradoAtributoLibre();
      // IdApp is looked up in the local database only when Id is set and Ajustes.BDActivada is
      // true, the same rule as for the parent attribute; otherwise it stays null.
      var idApp = Id is null || !Ajustes.BDActivada ? null : baseDatos.ObtenerIdApp(Id);
      var id = Id;
      var valor = Valor;
      var orden = Orden;
      var idTipoDato = IdTipoDato;
      return new ValorEnumeradoAtributoLibre {
        IdApp = idApp,
        Id = id,
        Valor = valor,
        Orden = orden,
        IdTipoDato = idTipoDato
      };
    } //ToObject
  }
}
