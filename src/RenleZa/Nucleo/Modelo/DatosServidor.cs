using RenleZa.Nucleo.Modelo.Atributos.Enumerado;
using RenleZa.Nucleo.Modelo.AtributosLibres;
using System.Collections.Generic;

namespace RenleZa.Nucleo.Modelo
{
    /// <summary>
    /// Objeto que encapsula toda la información que devuelve el api/datosServidor
    /// </summary>
    public class DatosServidor
    {
        /// <summary>
        /// Opción de la gestión de login en el servidor
        /// </summary>
        public int? GestorLogin { get; set; } = null;

        /// <summary>
        /// Versión de RENROTIX
        /// </summary>
        public string VersionRenrotix { get; set; } = null;

        /// <summary>
        /// Zona horaria que utiliza el servidor para guardar las fechas
        /// </summary>
        public string ZonaHorariaServidor { get; set; } = null;

        /// <summary>
        /// Codigo respuesta a la petición de datosServidor
        /// </summary>
        public int? CodigoRespuesta { get; set; } = null;

        /// <summary>
        /// Mensaje respuesta a la petición de datosServidor
        /// </summary>
        public string MensajeRespuesta { get; set; } = null;

        /// <summary>
        /// Url para ir al servidor de autentificación en el caso de estar configurado el login mediante KeyCloak
        /// </summary>
        public string UrlKeyCloak { get; set; } = null;

        /// <summary>
        /// Identificador del servidor en KeyCloak
        /// </summary>
        public string IdentificadorKeyCloack { get; set; } = null;

        /// <summary>
        /// Url para que le servidor redireccione la app, es decir la url que tiene guardada el servidor para que el KeyCloak llame
        /// </summary>
        public string UrlRedireccion { get; set; } = null;

        /// <summary>
        /// Identificador de la app de oneSignal
        /// </summary>
        public string IdAppOneSignal { get; set; } = null;

        /// <summary>
        /// Lista de tokens de las acciones que el servidor tiene definida la aplicación.
        /// </summary>
        public List<string> ListaTokenFuncionalidad { get; set; } = null;
    }
}
