/*
 * Maps the JSON reply of an assignment to ResultadoAsignar. It gives the responsible technician
 * and that technician's user account by id, name and Siglas, plus the date of the last movement.
 */
using System;

using RenleZa.Nucleo.Modelo.ot2;

using Newtonsoft.Json;

namespace RenleZa.ServicioWeb.ModeloJson.ot2 {
  public class ResultadoAsignarJson {
    #region Atributos

    /// <summary>
    /// The JSON key fechaUltimoMovimiento lands in Timestamp; Newtonsoft parses it as a date, and a
    /// missing or null key leaves it null.
    /// </summary>
    [JsonProperty(PropertyName = "fechaUltimoMovimiento")]
    public DateTime? Timestamp { get; set; }

    [JsonProperty(PropertyName = "idTecnicoResponsable")]
    public long? IdTecnicoResponsable { get; set; }

    [JsonProperty(PropertyName = "nombreTecnicoResponsable")]
    public String NombreTecnicoResponsable { get; set; }

    [JsonProperty(PropertyName = "idUsuarioTecnicoResponsable")]
    public long? IdUsuarioTecnicoResponsable { get; set; }

    [JsonProperty(PropertyName = "nombreUsuarioTecnicoResponsable")]
    public String NombreUsuarioTecnicoResponsable { get; set; }

    [JsonProperty(PropertyName = "siglasUsuarioTecnicoResponsable")]
    public String SiglasUsuarioTecnicoResponsable { get; set; }

    #endregion

    #region Constructores

    public ResultadoAsignarJson() { }

    #endregion

    /// <summary>
    /// Copies the six values straight into ResultadoAsignar without any database access.
    /// </summary>
    public ResultadoAsignar ToObject() {
      DateTime? timestamp = Timestamp;
      long?     idTecnico = IdTecnicoResponsable;
      String    nombre    = NombreTecnicoResponsable;
      long?     idUsuario = IdUsuarioTecnicoResponsable;
      String    nombreUsuario = NombreUsuarioTecnicoResponsable;
      String    siglas    = SiglasUsuarioTecnicoResponsable;
      return new ResultadoAsignar { Timestamp = timestamp,
                                    IdTecnicoResponsable = idTecnico, NombreTecnicoResponsable = nombre,
                                    IdUsuarioTecnicoResponsable = idUsuario, NombreUsuarioTecnicoResponsable = nombreUsuario,
                                    SiglasUsuarioTecnicoResponsable=siglas
      };
    }
  }
}
