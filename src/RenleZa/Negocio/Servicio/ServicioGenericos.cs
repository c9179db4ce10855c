/*
 * Retrieves server configuration and a few server-side values through ServicioWebGenericos and
 * copies the configuration into the global Ajustes settings. Before login,
 * ObtenerDatosServidorPreLogin checks three things in order: the typed address, network access and
 * whether the server can be reached. It then stores the server URL and identifier and delegates to
 * ObtenerDatosServidor. Later calls to ObtenerDatosServidor can omit the URL because it falls back
 * to the stored one. The remaining methods are thin pass-throughs to the web service, and the push
 * method also records in Ajustes that the server was informed.
 */
using RenleZa.Nucleo;
using RenleZa.Nucleo.Modelo;
using RenleZa.Nucleo.Utilidades;
using RenleZa.Recursos.Diccionario;
using RenleZa.ServicioWeb;
using RenleZa.ServicioWeb.Servicio;

namespace RenleZa.Negocio.Servicio;

public class ServicioGenericos
{
    /// <summary>
    /// Each failed check throws before Ajustes is written, so a bad address or missing connection
    /// leaves the previously stored server settings unchanged.
    /// </summary>
    public async Task<DatosServidor> ObtenerDatosServidorPreLogin(string servidor)
    {
        string urlServidor = UtilidadesLogin.FormatearUrlAplicacion(servidor);
        string identificadorServidor = UtilidadesGenerales.ObtenerIdentificadorServidorDeUrl(servidor);
        
        //Obtenemos los datos de configuración del servidor
        if (!Uri.TryCreate(urlServidor, UriKind.Absolute, out Uri uriResult))
        {
            Log.e("No se ha podido crear la uri del texto por pantalla.");
            throw new NegocioException(Traductor.Traducir("login.servidorIncorrecto"));
        }

        if (!UtilidadesServicioWeb.HayConexion())
        {
            Log.e("No hay acceso a internet.");
            throw new WebServiceException(Traductor.Traducir("serviciosWeb.error.noConexion"));
        }

        if (!await UtilidadesServicioWeb.ServidorRenrotixAccesible(urlServidor))
        {
            Log.e("No hay acceso al servidor.");
            throw new WebServiceException(Traductor.Traducir("serviciosWeb.error.servidorIncorrecto"));
        }

        // These are stored before the configuration request, so they stay set even if
        // ObtenerDatosServidor then throws.
        Ajustes.IdentificadorServidor = identificadorServidor;
        Ajustes.UrlServidor = urlServidor;
        return await ObtenerDatosServidor(urlServidor);
    }
        
    public async Task<DatosServidor> ObtenerDatosServidor(string url = null)
    {
        ServicioWebGenericos servicioWebGenericos = new ServicioWebGenericos();
        // A null argument falls back to the URL saved by an earlier pre-login call.
        string urlServidor = url ?? Ajustes.UrlServidor;
        DatosServidor datosServidor = await servicioWebGenericos.ObtenerDatosServidor(urlServidor);
        //Establecemos la zona horaria del servidor
        string zonaHoraria = string.IsNullOrWhiteSpace(datosServidor.ZonaHorariaServidor)
            ? "Europe/Madrid"
            : datosServidor.ZonaHorariaServidor;

        // Every field is copied as received except the time zone, which becomes Europe/Madrid when
        // the server sends it empty or blank, so Ajustes never holds a blank zone.
        Ajustes.VersionRenrotix = datosServidor.VersionRenrotix;
        Ajustes.GestorLogin = datosServidor.GestorLogin;
        Ajustes.ZonaHorariaServidor = zonaHoraria;
        Ajustes.UrlKeycloack = datosServidor.UrlKeyCloak;
        Ajustes.IdentificadorKeyCloack =  datosServidor.IdentificadorKeyCloack;
        Ajustes.UrlRedireccion =  datosServidor.UrlRedireccion;
        Ajustes.IdAppOneSignal = datosServidor.IdAppOneSignal;
        Ajustes.ListaTokenFuncionalidad = datosServidor.ListaTokenFuncionalidad;
       
        return datosServidor;
    }
        
    public async Task<string> ObtenerValorConstante(string nombreConstante)
    {
        ServicioWebGenericos servicioWebGenericos = new ServicioWebGenericos();
        return await servicioWebGenericos.ObtenerValorConstante(nombreConstante);
    }

    public async Task<DateTime> ObtenerFechaActualServidor()
    {
        ServicioWebGenericos servicioWebGenericos = new ServicioWebGenericos();
        return await servicioWebGenericos.ConsultaHoraServidor();
    }

    public async Task<string> ObtenerTraduccionConstante(string nombreConstanteServidor)
    {
        ServicioWebGenericos servicioWebGenericos = new ServicioWebGenericos();
        return await servicioWebGenericos.ObtenerTraduccion(nombreConstanteServidor);
    }

    public async Task EnviarIdentificadorPush()
    {
        ServicioWebGenericos servicioWebGenericos = new ServicioWebGenericos();
        await servicioWebGenericos.EnviarIdentificadorPush();
        // The flag is set only after the send completes; if the call throws, the flag keeps its
        // earlier value.
        Ajustes.IdentificadorNotificacionAppInformadoServidor = true;
    }
}
