/*
 * Maps one TareaRealizacion entry from the JSON to its model and, when an id is present, adds the
 * local IdApp from BaseDatosTareaRealizacion.
 */
using RenleZa.Nucleo.Modelo.ot2;
using RenleZa.Persistencia.BaseDatos.ot2;

using Newtonsoft.Json;

namespace RenleZa.ServicioWeb.ModeloJson.ot2 {
  public class TareaRealizacionJson {
  	#region Atributos

    [JsonProperty(PropertyName = "idTareaRealizacion")]
    public  long? 	    Id 						    { get; set; }

    [JsonProperty(PropertyName="nombreTareaRealizacion")]
    public  string 	    Nombre 							{ get; set; }

    [JsonProperty(PropertyName="referencia")]
    public  string 	    Referencia 					{ get; set; }

    [JsonProperty(PropertyName = "descripcion")]
    public string       Descripcion            { get; set; }

    /// <summary>
    /// A bool, so an entry without the correcto key is read as false.
    /// </summary>
    [JsonProperty(PropertyName = "correcto")]
    public bool         Correcto               { get; set; }

  	#endregion

    #region Constructores

    public TareaRealizacionJson() { }

    #endregion

    #region Metodos

    /// <summary>
    /// Apart from IdApp, every field is copied to the model as received.
    /// </summary>
    public TareaRealizacion ToObject() {
      var baseDatos = new BaseDatosTareaRealizacion();
      // Queried whenever Id is set, with no Ajustes.BDActivada check. Id is passed on as the
      // nullable value itself.
      var idApp = Id is null? null : baseDatos.ObtenerIdApp(Id);
      var id    = this.Id;
      var nombre = this.Nombre;
      var referencia = this.Referencia;
      var descripcion = this.Descripcion;
      var correcto    = this.Correcto;

      return new TareaRealizacion { IdApp              = idApp,
                                    Id              = id,
                                    Nombre          = nombre,
                                    Referencia      = referencia,
                                    Descripcion     = descripcion,
                                    Correcto        = correcto
      };
    } //ToObject
    #endregion
  }
}
