using Newtonsoft.Json;

namespace RenleZa.ServicioWeb.ModeloJson
{
    /// <summary>
    /// Respuesta genérica para respuestas de los WS.
    /// </summary>
    public class RespuestaWS<T>
    {
        #region Atributos

        /// <summary>
        /// Propiedad de la respuesta que contiene el objeto devuelto.
        /// </summary>
        [JsonProperty(PropertyName = "objeto")]
        public T Objeto { get; set; }

        /// <summary>
        /// Propiedad de la respuesta que contiene el código de respuesta.
        /// </summary>
        [JsonProperty(PropertyName = "codigoError")]
        public int? CodigoRespuesta { get; set; }

        /// <summary>
        /// Propiedad de la respuesta que contiene el mensaje de respuesta.
        /// </summary>
        [JsonProperty(PropertyName = "mensajeError")]
        public string MensajeRespuesta { get; set; }

        #endregion
    }
}
