using Microsoft.Maui.Devices.Sensors;
using RenleZa.Nucleo.Elementos;
using RenleZa.Nucleo.Utilidades;
using RenleZa.Recursos.Diccionario;
using Microsoft.Maui.ApplicationModel;

namespace RenleZa.Nucleo.Componentes;

/// <summary>
/// Gestiona las peticiones de geolocalización para el sistema
/// </summary>
public class Geolocalizador
{
    /// <summary>
    /// Obtiene la posición del dispositivo/aparato/usuario y retorna un objeto de tipo <see cref="Location"/> con los datos obtenidos.
    /// <br/><br/>
    /// Realiza las siguientes acciones y lanza las siguientes excepciones:
    /// <br/><br/>
    /// Obtiene la localización mediante el framework si la petición de permisos es correcta.<br/>
    /// En caso de no tener permisos, lanza <see cref="GeolocalizadorPermissionException"/>. <br/>
    /// En caso de tener el servicio deshabilitado, lanza <see cref="GeolocalizadorNotEnabledException"/>. <br/>
    /// En caso de no estar soportado, lanza <see cref="GeolocalizadorNotSupportedException"/>. <br/>
    /// En caso de fallo, lanza <see cref="GeolocalizadorException"/>. <br/>
    /// </summary>
    /// <param name="obtenerPosicionCache">Indica si realizar la búsqueda con GetLastKnownLocationAsync</param>
    /// <returns></returns>
    public static async Task<Location> ObtenerLocalizacion(bool obtenerPosicionCache = false)
    {
        try
        {
            // A refused permission is thrown inside the try, and the GeolocalizadorException
            // handler below rethrows it unchanged.
            if (!await UtilidadesPermisos.ComprobarYSolicitarPermisoLocalizacion())
            {
                throw new GeolocalizadorPermissionException(Traductor.Traducir("permisos.appNoTienePermisoLocalizacion"));
            }
                
            Location localizacion;
            
            if(obtenerPosicionCache)
            {
                // The cached position may be missing. A null result falls through to a fresh
                // request instead of being returned.
                localizacion = await Microsoft.Maui.Devices.Sensors.Geolocation.GetLastKnownLocationAsync();
                if (localizacion != null)
                    return localizacion;
            }
            
            // The request uses medium accuracy with a 20-second timeout. Whatever it yields,
            // including null, is returned as is.
            localizacion = await Microsoft.Maui.Devices.Sensors.Geolocation.GetLocationAsync(new GeolocationRequest(GeolocationAccuracy.Medium,TimeSpan.FromSeconds(20)));
            return localizacion;
        }
        catch(FeatureNotEnabledException e) 
        {
            // FeatureNotEnabledException is caught before the generic Exception handler, so a
            // disabled service gets its own type.
            Log.w("Localización no habilitada", e);
            throw new GeolocalizadorNotEnabledException(Traductor.Traducir("general.errorInterno"), e);
        }
        catch (GeolocalizadorException e)
        {
            throw e;
        }
        catch(FeatureNotSupportedException fEx)
        {
            // A platform PermissionException has no handler of its own here; it falls to the
            // generic catch and becomes a plain GeolocalizadorException.
            Log.e("Localización no soportada", fEx);
            throw new GeolocalizadorNotSupportedException(Traductor.Traducir("general.errorInterno"), fEx);
        }
        catch (Exception e)
        {
            Log.e("Error al obtener la localizacióna", e);
            // Every case carries the same generic message, so callers can only tell them apart by
            // exception type.
            throw new GeolocalizadorException(Traductor.Traducir("general.errorInterno"), e);
        }
    }
}

/// <summary>
/// Excepción base para el geolocalizador.
/// </summary>
public class GeolocalizadorException : ElneTia
{
    public GeolocalizadorException() : base() { }
    public GeolocalizadorException(string message) : base(message) { }
    public GeolocalizadorException(string message, Exception inner) : base(message, inner) { }
}

/// <summary>
/// Excepción para cuando se lanza un error controlado de permisos.
/// </summary>
public class GeolocalizadorPermissionException : GeolocalizadorException
{
    public GeolocalizadorPermissionException() : base() { }
    public GeolocalizadorPermissionException(string message) : base(message) { }
    public GeolocalizadorPermissionException(string message, Exception inner) : base(message, inner) { }
}

/// <summary>
/// Excepción para cuando se lanza un error controlado de que el servicio no está habilitado.
/// </summary>
public class GeolocalizadorNotEnabledException : GeolocalizadorException
{
    public GeolocalizadorNotEnabledException() : base() { }
    public GeolocalizadorNotEnabledException(string message) : base(message) { }
    public GeolocalizadorNotEnabledException(string message, Exception inner) : base(message, inner) { }
}

/// <summary>
/// Excepción para cuando se lanza un error controlado de que el servicio no está soportado.
/// </summary>
public class GeolocalizadorNotSupportedException : GeolocalizadorException
{
    public GeolocalizadorNotSupportedException() : base() { }
    public GeolocalizadorNotSupportedException(string message) : base(message) { }
    public GeolocalizadorNotSupportedException(string message, Exception inner) : base(message, inner) { }
}
