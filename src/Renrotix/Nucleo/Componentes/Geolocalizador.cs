/*
 * Gets the device's position after making sure location permission is granted. When the caller
 * allows it, the last known position is returned if the platform has one. Otherwise a fresh fix is
 * requested at medium accuracy with a 20-second timeout. Platform errors are logged and converted
 * into the Geolocalizador exception types, so callers see those instead of the platform ones.
 */
using System;
using System.Threading.Tasks;
using Renrotix.Nucleo.Elementos;
using Renrotix.Nucleo.Utilidades;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices.Sensors;
using Renrotix.Recursos.Diccionario;

namespace Renrotix.Nucleo.Componentes
{
    public class Geolocalizador
    {
        public static async Task<Location> ObtenerLocalizacion(bool obtenerPosicionCache = false)
        {
            try
            {

                if (!await UtilidadesPermisos.ComprobarYSolicitarPermisoLocalizacion())
                {
                    throw new GeolocalizadorPermissionException(Traductor.Traducir("permisos.appNoTienePermisoLocalizacion"));
                }

                // A null cached position falls through to a live request rather than being
                // returned.
                if (obtenerPosicionCache)
                {
                    var cacheLocation = await Geolocation.GetLastKnownLocationAsync();

                    if (cacheLocation != null)
                    {
                        return cacheLocation;
                    }
                }

                var request = new GeolocationRequest(GeolocationAccuracy.Medium, TimeSpan.FromSeconds(20));

                // The result of the live request is returned as it is.
                var location = await Geolocation.GetLocationAsync(request);


                return location;
            }
            catch (FeatureNotEnabledException fneEx)
            {
                // Location being switched off is logged only as a warning; it becomes
                // GeolocalizadorNotEnabledException with the original as inner exception.
                Log.w("Localización no habilitada", fneEx);
                throw new GeolocalizadorNotEnabledException(Traductor.Traducir("general.errorInterno"), fneEx);
            }
            catch(GeolocalizadorException glEx)
            {           
                //Si es una exception de las propias la relanzamos
                throw;
            }
            catch (FeatureNotSupportedException fnsEx)
            {
                Log.e("Localización no soportada", fnsEx);
                throw new GeolocalizadorNotSupportedException(Traductor.Traducir("general.errorInterno"), fnsEx);
            }
            catch (Exception ex)
            {
                Log.e("Error al obtener la localizacióna", ex);
                // Any other failure is wrapped in GeolocalizadorException with the original as
                // inner exception.
                throw new GeolocalizadorException(Traductor.Traducir("general.errorInterno"), ex);
            }
        }
    }

    /// <summary>
    /// Base exception for location failures; ObtenerLocalizacion rethrows it unchanged instead of
    /// wrapping it again.
    /// </summary>
    public class GeolocalizadorException : ElneTia
    {
        public GeolocalizadorException() : base()
        {
        }
        public GeolocalizadorException(string message) : base(message)
        {
        }
        public GeolocalizadorException(string message, Exception inner) : base(message, inner)
        {
        }
    }
}
