/*
 * Holds the server information response as deserialized from JSON. ToObject copies every field
 * unchanged into the core DatosServidor, with no defaulting or validation, so nulls pass straight
 * through.
 */
using RenleZa.Nucleo.Modelo;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace RenleZa.ServicioWeb.ModeloJson
{
    public class DatosServidorJson
    {
        [JsonProperty(PropertyName = "gestorLogin")]
        public int? GestorLogin { get; set; }

        [JsonProperty(PropertyName = "versionRenrotix")]
        public string VersionRenrotix { get; set; }

        [JsonProperty(PropertyName = "zonaHorariaServidor")]
        public string ZonaHorariaServidor { get; set; }

        /// <summary>
        /// The JSON keys are codigoError and mensajeError although the properties speak of a
        /// response code and message; changing these PropertyName strings stops those fields from
        /// being filled.
        /// </summary>
        [JsonProperty(PropertyName = "codigoError")]
        public int? CodigoRespuesta { get; set; }

        [JsonProperty(PropertyName = "mensajeError")]
        public string MensajeRespuesta { get; set; }

        [JsonProperty(PropertyName = "urlKeyCloak")]
        public string UrlKeyCloak { get; set; }
        
        [JsonProperty(PropertyName = "identificadorKeyCloack")]
        public string IdentificadorKeyCloack { get; set; }

        [JsonProperty(PropertyName = "idAppOneSignal")]
        public string IdAppOneSignal { get; set; }

        /// <summary>
        /// The same list instance is handed to the core object rather than copied, so later changes
        /// made through either reference are shared.
        /// </summary>
        [JsonProperty(PropertyName = "listaTokenFuncionalidad")]
        public List<string> ListaTokenFuncionalidad { get; set; }

        public DatosServidor ToObject()
        {
            return new DatosServidor
            {
                GestorLogin = GestorLogin,
                VersionRenrotix = VersionRenrotix,
                ZonaHorariaServidor = ZonaHorariaServidor,
                CodigoRespuesta = CodigoRespuesta,
                MensajeRespuesta = MensajeRespuesta,
                UrlKeyCloak = UrlKeyCloak,
                IdentificadorKeyCloack = IdentificadorKeyCloack,
                IdAppOneSignal = IdAppOneSignal,
                ListaTokenFuncionalidad = ListaTokenFuncionalidad,
            };
        }
    }
}
