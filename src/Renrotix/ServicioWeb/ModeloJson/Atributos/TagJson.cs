/*
 * Receives a JSON object whose keys and values are all strings as a dictionary, and ToObject hands
 * this whole dictionary to the Tag constructor.
 */
using System.Collections.Generic;

using Renrotix.Nucleo.Modelo.Atributos;

using Newtonsoft.Json;

namespace Renrotix.ServicioWeb.ModeloJson.Atributos {
  public class TagJson: Dictionary<string, string> {
    #region Constructores
    public TagJson() {}
    #endregion

    #region Metodos
    public Tag ToObject() {
      return new Tag(this);
    } // ToObject
    #endregion

  } //class TagJson
} //namespace
