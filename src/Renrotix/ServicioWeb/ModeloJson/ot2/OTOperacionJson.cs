/*
 * Receives one operation of an OT from the web service JSON and maps it to the OTOperacion model.
 * Besides its own ids, each operation brings the id together with the names of its Espacio, Zona,
 * Objeto, Familia, FamiliaObjeto and DependenciaFuncional. Because of this, ToObject only copies
 * values and never looks anything up. Unlike the ToObject methods of the other JSON classes here,
 * it sets no IdApp and opens no database.
 */
using RenleZa.Nucleo.Modelo.ot2;
using RenleZa.Persistencia.BaseDatos.ot2;

using Newtonsoft.Json;

namespace RenleZa.ServicioWeb.ModeloJson.ot2 {
  public class OTOperacionJson {
    #region Atributos

    /// <summary>
    /// Ids are nullable, so a key missing from the JSON, or sent as null, leaves the property null
    /// rather than zero, and ToObject passes that null on.
    /// </summary>
    [JsonProperty(PropertyName = "idOperacion")]
    public long? IdOperacion { get; set; }

    [JsonProperty(PropertyName = "idOt")]
    public long? IdOt { get; set; }

    /// <summary>
    /// The JSON key is nombreOperacion even though the property is Nombre; the PropertyName, not
    /// the C# name, must match what the service sends.
    /// </summary>
    [JsonProperty (PropertyName = "nombreOperacion")]
    public string Nombre { get; set; }

    [JsonProperty(PropertyName = "idEspacio")]
    public long? IdEspacio { get; set; }

    [JsonProperty(PropertyName = "nombreEspacio")]
    public string NombreEspacio { get; set; }

    /// <summary>
    /// Espacio, Zona and Objeto each arrive as an id, a name and a NombreIdentificador string. The
    /// three are copied independently, and nothing checks that they agree.
    /// </summary>
    [JsonProperty(PropertyName = "nombreIdentificadorEspacio")]
    public string NombreIdentificadorEspacio { get; set; }

    [JsonProperty(PropertyName = "idZona")]
    public long? IdZona { get; set; }

    [JsonProperty(PropertyName = "nombreZona")]
    public string NombreZona { get; set; }

    [JsonProperty(PropertyName = "nombreIdentificadorZona")]
    public string NombreIdentificadorZona { get; set; }

    [JsonProperty(PropertyName = "idObjeto")]
    public long? IdObjeto { get; set; }

    [JsonProperty(PropertyName = "nombreObjeto")]
    public string NombreObjeto { get; set; }

    [JsonProperty(PropertyName = "referenciaObjeto")]
    public string ReferenciaObjeto { get; set; }

    [JsonProperty(PropertyName = "nombreIdentificadorObjeto")]
    public string NombreIdentificadorObjeto { get; set; }

    [JsonProperty(PropertyName = "nombreCatalogo")]
    public string NombreCatalogo { get; set; }

    /// <summary>
    /// A whole number here, copied to the model without any range check.
    /// </summary>
    [JsonProperty(PropertyName = "unidades")]
    public long? Unidades { get; set; }

    [JsonProperty(PropertyName = "idFamilia")]
    public long? IdFamilia { get; set; }

    [JsonProperty(PropertyName = "nombreFamilia")]
    public string NombreFamilia { get; set; }

    [JsonProperty(PropertyName = "idFamiliaObjeto")]
    public long? IdFamiliaObjeto { get; set; }

    [JsonProperty(PropertyName = "nombreFamiliaObjeto")]
    public string NombreFamiliaObjeto { get; set; }

    [JsonProperty(PropertyName = "nombreRecursivoFamiliaObjeto")]
    public string NombreRecursivoFamiliaObjeto { get; set; }

    [JsonProperty(PropertyName = "idDependenciaFuncional")]
    public long? IdDependenciaFuncional { get; set; }

    [JsonProperty(PropertyName = "nombreDependenciaFuncional")]
    public string NombreDependenciaFuncional { get; set; }

    [JsonProperty(PropertyName = "nombreRecursivoDependenciaFuncional")]
    public string NombreRecursivoDependenciaFuncional { get; set; }


    #endregion

    #region Constructores

    public OTOperacionJson() { }

    #endregion

    #region Metodos
    /// <summary>
    /// Reads every property into a local and then builds OTOperacion in one initializer, so the
    /// model receives exactly the values present after deserialization, nulls included.
    /// </summary>
    public OTOperacion ToObject() {
      var idOperacion = IdOperacion;
      var nombre = Nombre;
      var idOt = IdOt;
      var idEspacio = IdEspacio;
      var nombreEspacio = NombreEspacio;
      var nombreIdentificadorEspacio = NombreIdentificadorEspacio;
      var idZona = IdZona;
      var nombreZona = NombreZona;
      var nombreIdentificadorZona = NombreIdentificadorZona;
      var idObjeto = IdObjeto;
      var nombreObjeto = NombreObjeto; 
      var referenciaObjeto = ReferenciaObjeto;
      var nombreIdentificadorObjeto = NombreIdentificadorObjeto; 
      var nombreCatalogo = NombreCatalogo; 
      var unidades = Unidades;
      var idFamilia = IdFamilia; 
      var nombreFamilia = NombreFamilia; 
      var idFamiliaObjeto = IdFamiliaObjeto; 
      var nombreFamiliaObjeto = NombreFamiliaObjeto; 
      var nombreRecursivoFamiliaObjeto = NombreRecursivoFamiliaObjeto; 
      var idDependenciaFuncional = IdDependenciaFuncional; 
      var nombreDependenciaFuncional = NombreDependenciaFuncional; 
      var nombreRecursivoDependenciaFuncional = NombreRecursivoDependenciaFuncional; 
      // Every value goes into the property with the same name on OTOperacion. A property added to
      // this class must also be added to this initializer, or it is dropped.
      return new OTOperacion { IdOt = idOt, IdOperacion = idOperacion, Nombre = nombre, IdEspacio = idEspacio, NombreEspacio = nombreEspacio, NombreIdentificadorEspacio = nombreIdentificadorEspacio, IdZona = idZona, NombreZona = nombreZona, NombreIdentificadorZona = nombreIdentificadorZona, IdObjeto = idObjeto, NombreObjeto = nombreObjeto, ReferenciaObjeto = referenciaObjeto, NombreIdentificadorObjeto = nombreIdentificadorObjeto, NombreCatalogo = nombreCatalogo, Unidades = unidades, IdFamilia = idFamilia, NombreFamilia = nombreFamilia, IdFamiliaObjeto = idFamiliaObjeto, NombreFamiliaObjeto = nombreFamiliaObjeto, NombreRecursivoFamiliaObjeto = nombreRecursivoFamiliaObjeto, IdDependenciaFuncional = idDependenciaFuncional, NombreDependenciaFuncional = nombreDependenciaFuncional, NombreRecursivoDependenciaFuncional = nombreRecursivoDependenciaFuncional };
    } //ToObject
    #endregion
  }
}
