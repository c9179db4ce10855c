/*
 * Holds the server information response and copies each field, nulls included, into the core
 * DatosServidor with no defaults or checks.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Renrotix.ServicioWeb.ModeloJson
{
    public class DatosServidorJson
    {
        /// <summary>
        /// An absent key gives null here, not zero.
        /// </summary>
        [JsonProperty(PropertyName = "gestorLogin")]
        public int? GestorLogin { get; set; }

        [JsonProperty(PropertyName = "versionRenrotix")]
        public string VersionRenrotix { get; set; }

        [JsonProperty(PropertyName = "zonaHorariaServidor")]
        public string ZonaHorariaServidor { get; set; }

        /// <summary>
        /// The JSON keys codigoError and mensajeError land in CodigoRespuesta and MensajeRespuesta,
        /// so a search by key name leads here rather than to a property with the same name.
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

        [JsonProperty(PropertyName = "listaTokenFuncionalidad")]
        public List<string> ListaTokenFuncionalidad { get; set; }


        public Nucleo.Modelo.DatosServidor ToObject()
        {
            // The token list reference is assigned, not copied, so the core object and this one
            // share the same list instance.
            return new Nucleo.Modelo.DatosServidor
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
