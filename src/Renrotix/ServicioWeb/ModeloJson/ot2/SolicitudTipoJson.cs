/*
 * Maps one request type from the JSON to SolicitudTipo, carrying its id, name, description and the
 * id and name of its category. It also adds the local IdApp looked up in the database.
 */
using RenleZa.Nucleo.Modelo.ot2;
using RenleZa.Persistencia.BaseDatos.ot2;

using Newtonsoft.Json;

namespace RenleZa.ServicioWeb.ModeloJson.ot2 {
  public class SolicitudTipoJson {
  	#region Atributos

    [JsonProperty(PropertyName = "id")]
    public  long? 	    Id 						  		   { get; set; }

    [JsonProperty(PropertyName="nombre")]
    public  string 	    Nombre 							 { get; set; }

    [JsonProperty(PropertyName="descripcion")]
    public  string 	    Descripcion 			     { get; set; }

    /// <summary>
    /// The JSON keys end in Ot while the properties end in OT; only the PropertyName strings have
    /// to match the service.
    /// </summary>
    [JsonProperty(PropertyName = "idCategoriaSolicitudOt")]
    public long?      IdCategoriaSolicitudOT   { get; set; }


    [JsonProperty(PropertyName = "nombreCategoriaSolicitudOt")]
    public string     NombreCategoriaSolicitudOT { get; set; }

  	#endregion

    #region Constructores

    public SolicitudTipoJson() { }

    #endregion

    #region Metodos

    public SolicitudTipo ToObject() {
      var baseDatos = new BaseDatosSolicitudTipo();
      // The cast to long is reached only when Id is not null. No Ajustes.BDActivada check guards
      // this call, so the local database must be usable whenever a JSON object with an id is
      // converted.
      var idApp = Id is null? null : baseDatos.ObtenerIdApp((long)Id);
      var id    = this.Id;
      var nombre = this.Nombre;
      var descripcino = this.Descripcion;
      var idTipo    = this.IdCategoriaSolicitudOT;
      var nombreTipo  = this.NombreCategoriaSolicitudOT;

      return new SolicitudTipo { IdApp              = idApp,
                                         Id              = id,
                                         Nombre          = nombre,
                                         Descripcion     = descripcino,
                                         IdCategoriaSolicitudOT = idTipo,
                                         NombreCategoriaSolicitudOT = nombreTipo
      };
    } //ToObject
    #endregion
  }
}
