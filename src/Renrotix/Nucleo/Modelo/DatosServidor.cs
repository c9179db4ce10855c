using System.Collections.Generic;


namespace Renrotix.Nucleo.Modelo
{
    /// <summary>
    /// Server settings and login configuration received before or during sign-in.
    /// </summary>
    public class DatosServidor
    {
        /// <summary>
        /// Nullable because the server may leave it out.
        /// </summary>
        public int? GestorLogin { get; set; }

        public string VersionRenrotix { get; set; }

        /// <summary>
        /// Zona horaria del servidor de PLATAFORMA
        /// </summary>
        public string ZonaHorariaServidor { get; set; }

        // CAMPOS DE RESPUESTA

        /// <summary>
        /// -1 error control, 1 caducada invalid_grant.
        /// </summary>
        public int? CodigoRespuesta { get; set; }

        /// <summary>
        /// Mensaje de error para mostrar en pantalla.
        /// </summary>
        public string MensajeRespuesta { get; set; }

        public string UrlKeyCloak { get; set; }
        public string IdentificadorKeyCloack { get; set; }
        public string UrlRedireccion { get; set; }

        public string IdAppOneSignal { get; set; }

        /// <summary>
        /// Feature tokens. Each one switches on the matching TOKEN_FUNCIONALIDAD_* feature from
        /// Constantes.
        /// </summary>
        public List<string> ListaTokenFuncionalidad { get; set; }
    }
}
