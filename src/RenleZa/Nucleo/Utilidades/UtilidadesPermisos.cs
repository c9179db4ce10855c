/*
 * Wraps the MAUI Permissions API for camera, storage, location, photos and media. Each kind has a
 * check that never prompts, a request that may show the system dialog, and a combined step that
 * checks first and requests only when not yet granted. Every method reduces the resulting
 * PermissionStatus to a bool in which only Granted counts as true, except the combined photos
 * step, which also accepts Limited. All methods but the location check and request log failures
 * and rethrow them as PermissionException or NucleoException with a translated internal-error
 * message. Storage and media both read the same Permissions.Media status, and the class holds no
 * state.
 */
using RenleZa.Recursos.Diccionario;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;
using System;
using System.Threading.Tasks;

namespace RenleZa.Nucleo.Utilidades
{
    public class UtilidadesPermisos
    {
        /// <summary>
        /// Reads the current camera status without prompting; any status other than Granted, such
        /// as Denied, Unknown or Limited, yields false.
        /// </summary>
        public static async Task<bool> ComprobarPermisoCamara()
        {
            try
            {
                Log.i("Comprobando permiso de Cámara...");

                var status = await Permissions.CheckStatusAsync<Permissions.Camera>();

                Log.i("...comprobado: " + (status == PermissionStatus.Granted));

                return status == PermissionStatus.Granted;
            }
            catch (PermissionException excepcion)
            {
                // A PermissionException from the platform is passed on with its own message; only
                // other failures are logged and replaced below.
                throw excepcion;
            }
            catch (Exception excepcion)
            {
                Log.e("Error al comprobar el permiso de Cámara", excepcion);
                // Callers therefore only need to catch PermissionException, and the original error
                // survives only in the log.
                throw new PermissionException(Traductor.Traducir("general.errorInterno"));
            }
        }

        /// <summary>
        /// May show the system prompt; a denial comes back as false, not as an exception.
        /// </summary>
        public static async Task<bool> SolicitarPermisoCamara()
        {
            try
            {
                Log.i("Solicitando permiso de Cámara...");

                var status = await Permissions.RequestAsync<Permissions.Camera>();

                Log.i("...solicitado: " + (status == PermissionStatus.Granted));

                return status == PermissionStatus.Granted;
            }
            catch (PermissionException excepcion)
            {
                throw excepcion;
            }
            catch (Exception excepcion)
            {
                Log.e("Error al solicitar el permiso de Cámara", excepcion);
                throw new PermissionException(Traductor.Traducir("general.errorInterno"));
            }
        }

        /// <summary>
        /// Checking first means an already granted camera never triggers a request; otherwise the
        /// request result decides.
        /// </summary>
        public static async Task<bool> ComprobarYSolicitarPermisoCamara(string mensajeExplicacion = null)
        {
            try
            {
                var status = await Permissions.CheckStatusAsync<Permissions.Camera>();

                if (status != PermissionStatus.Granted)
                {
                    status = await Permissions.RequestAsync<Permissions.Camera>();
                }

                // After the optional request, status holds whichever result came last, so an
                // earlier Granted and a newly given Granted both return true.
                if (status == PermissionStatus.Granted)
                {
                    return (true);
                }

                return false;
            }
            catch (Exception excepcion)
            {
                // Unlike the separate check and request, this catch also takes PermissionException
                // and turns every failure into NucleoException, so callers of the combined step
                // must catch that type instead.
                Log.e("Error al solicitar el permiso de Cámara", excepcion);
                throw new NucleoException(Traductor.Traducir("general.errorInterno"));
            }
        }

        /// <summary>
        /// Storage reading is mapped to Permissions.Media, the same permission the Media methods
        /// below use, so both families always report the same status.
        /// </summary>
        public static async Task<bool> ComprobarPermisoAlmacenamiento()
        {
            try
            {
                Log.i("Comprobando permiso de Lectura de memória...");

                var status = await Permissions.CheckStatusAsync<Permissions.Media>();

                Log.i("...comprobado: " + (status == PermissionStatus.Granted));

                return status == PermissionStatus.Granted;
            }
            catch (PermissionException excepcion)
            {
                throw excepcion;
            }
            catch (Exception excepcion)
            {
                Log.e("Error al comprobar el permiso de Lectura de memória", excepcion);
                throw new PermissionException(Traductor.Traducir("general.errorInterno"));
            }
        }

        public static async Task<bool> SolicitarPermisoAlmacenamiento()
        {
            try
            {
                Log.i("Solicitando permiso de Lectura de memória...");

                var status = await Permissions.RequestAsync<Permissions.Media>();

                Log.i("...solicitado: " + (status == PermissionStatus.Granted));

                return status == PermissionStatus.Granted;
            }
            catch (PermissionException excepcion)
            {
                throw excepcion;
            }
            catch (Exception excepcion)
            {
                Log.e("Error al solicitar el permiso de Lectura de memória", excepcion);
                throw new PermissionException(Traductor.Traducir("general.errorInterno"));
            }
        }

        /// <summary>
        /// Same check-then-request flow as the camera version, on Permissions.Media, again
        /// converting every failure, PermissionException included, into NucleoException.
        /// </summary>
        public static async Task<bool> ComprobarYSolicitarPermisoAlmacenamiento(string mensajeExplicacion = null)
        {
            try
            {
                var status = await Permissions.CheckStatusAsync<Permissions.Media>();

                if (status != PermissionStatus.Granted)
                {
                    status = await Permissions.RequestAsync<Permissions.Media>();
                }

                if (status == PermissionStatus.Granted)
                {
                    return (true);
                }

                return false;
            }
            catch (Exception excepcion)
            {
                Log.e("Error al solicitar el permiso de Lectura de memória", excepcion);
                throw new NucleoException(Traductor.Traducir("general.errorInterno"));
            }
        }

        /// <summary>
        /// No try/catch here, so any platform exception reaches the caller as it was thrown instead
        /// of being logged and rewrapped. LocationWhenInUse covers foreground use only.
        /// </summary>
        public static async Task<bool> ComprobarPermisoLocalizacion()
        {
            Log.i("Comprobando permiso de Localización...");

            var status = await Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>();

            Log.i("... comprobado: " + (status == PermissionStatus.Granted));

            return (status == PermissionStatus.Granted);
        }

        /// <summary>
        /// Prompts for foreground location only; exceptions again propagate unchanged.
        /// </summary>
        public static async Task<bool> SolicitarPermisoLocalizacion()
        {
            Log.i("Solicitando permiso de Localización...");

            var status = await Permissions.RequestAsync<Permissions.LocationWhenInUse>();

            Log.i("...solicitado: " + (status == PermissionStatus.Granted));

            return (status == PermissionStatus.Granted);
        }

        /// <summary>
        /// Logs both the check and the request, then follows the check-then-request flow for
        /// foreground location; failures of any kind surface as NucleoException.
        /// </summary>
        public static async Task<bool> ComprobarYSolicitarPermisoLocalizacion(string mensajeExplicacion = null)
        {
            try
            {
                Log.i("Comprobando permiso de Localización...");

                var status = await Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>();

                Log.i("...comprobado: " + (status == PermissionStatus.Granted));

                if (status != PermissionStatus.Granted)
                {
                    Log.i("Solicitando permiso de Localización...");

                    status = await Permissions.RequestAsync<Permissions.LocationWhenInUse>();

                    Log.i("...solicitado: " + (status == PermissionStatus.Granted));
                }

                if (status == PermissionStatus.Granted)
                {
                    return (true);
                }

                return false;
            }
            catch (Exception excepcion)
            {
                Log.e("Error al solicitar el permiso de Localización", excepcion);
                throw new NucleoException(Traductor.Traducir("general.errorInterno"));
            }
        }

        /// <summary>
        /// Checks Permissions.Photos; unlike the combined method below, a Limited status gives
        /// false here.
        /// </summary>
        public static async Task<bool> ComprobarPermisoPhotos()
        {
            try
            {
                Log.i("Comprobando permiso de Fotos...");

                var status = await Permissions.CheckStatusAsync<Permissions.Photos>();

                Log.i("...comprobado: " + (status == PermissionStatus.Granted));

                return status == PermissionStatus.Granted;
            }
            catch (PermissionException excepcion)
            {
                throw excepcion;
            }
            catch (Exception excepcion)
            {
                Log.e("Error al solicitar el permiso de Fotos", excepcion);
                throw new PermissionException(Traductor.Traducir("general.errorInterno"));
            }
        }

        /// <summary>
        /// Requests Permissions.Photos; as in the check, only Granted is reported as true.
        /// </summary>
        public static async Task<bool> SolicitarPermisoPhotos()
        {
            try
            {
                Log.i("Solicitando permiso de Fotos...");

                var status = await Permissions.RequestAsync<Permissions.Photos>();

                Log.i("...solicitado: " + (status == PermissionStatus.Granted));

                return status == PermissionStatus.Granted;
            }
            catch (PermissionException excepcion)
            {
                throw excepcion;
            }
            catch (Exception excepcion)
            {
                Log.e("Error al solicitar el permiso de Fotos", excepcion);
                throw new PermissionException(Traductor.Traducir("general.errorInterno"));
            }
        }

        /// <summary>
        /// Only Android goes through check and request; every other platform returns true at once
        /// without calling the permission API.
        /// </summary>
        public static async Task<bool> ComprobarYSolicitarPermisoPhotos(string mensajeExplicacion = null)
        {
            try
            {
                if(DeviceInfo.Platform == DevicePlatform.Android)
                {
                    var status = await Permissions.CheckStatusAsync<Permissions.Photos>();

                    // Limited counts as enough access, so a user who shared only some photos is
                    // not prompted again and the method returns true.
                    if (status != PermissionStatus.Granted && status != PermissionStatus.Limited)
                    {
                        status = await Permissions.RequestAsync<Permissions.Photos>();
                    }

                    if (status == PermissionStatus.Granted || status == PermissionStatus.Limited)
                    {
                        return true;
                    }

                    return false;
                }
                else
                {
                    return true;
                }
            }
            catch (PermissionException excepcion)
            {
                throw excepcion;
            }
            catch (Exception excepcion)
            {
                Log.e("Error al solicitar el permiso de Fotos", excepcion);
                throw new PermissionException(Traductor.Traducir("general.errorInterno"));
            }
        }

        /// <summary>
        /// Reads the same Permissions.Media status as ComprobarPermisoAlmacenamiento; only the log
        /// text differs.
        /// </summary>
        public static async Task<bool> ComprobarPermisoMedia()
        {
            try
            {
                Log.i("Comprobando permiso de Media...");

                var status = await Permissions.CheckStatusAsync<Permissions.Media>();

                Log.i("...comprobado: " + (status == PermissionStatus.Granted));

                return status == PermissionStatus.Granted;
            }
            catch (PermissionException excepcion)
            {
                throw excepcion;
            }
            catch (Exception excepcion)
            {
                Log.e("Error al solicitar el permiso de Media", excepcion);
                throw new PermissionException(Traductor.Traducir("general.errorInterno"));
            }
        }

        /// <summary>
        /// Requests Permissions.Media, the same prompt SolicitarPermisoAlmacenamiento shows.
        /// </summary>
        public static async Task<bool> SolicitarPermisoMedia()
        {
            try
            {
                Log.i("Solicitando permiso de Media...");

                var status = await Permissions.RequestAsync<Permissions.Media>();

                Log.i("...solicitado: " + (status == PermissionStatus.Granted));

                return status == PermissionStatus.Granted;
            }
            catch (PermissionException excepcion)
            {
                throw excepcion;
            }
            catch (Exception excepcion)
            {
                Log.e("Error al solicitar el permiso de Media", excepcion);
                throw new PermissionException(Traductor.Traducir("general.errorInterno"));
            }
        }

        /// <summary>
        /// Check-then-request on Permissions.Media like the storage version, but a
        /// PermissionException escapes unchanged and other failures become PermissionException, not
        /// NucleoException.
        /// </summary>
        public static async Task<bool> ComprobarYSolicitarPermisoMedia(string mensajeExplicacion = null)
        {
            try
            {
                var status = await Permissions.CheckStatusAsync<Permissions.Media>();

                if (status != PermissionStatus.Granted)
                {
                    status = await Permissions.RequestAsync<Permissions.Media>();
                }

                if (status == PermissionStatus.Granted)
                {
                    return true;
                }

                return false;
            }
            catch (PermissionException excepcion)
            {
                throw excepcion;
            }
            catch (Exception excepcion)
            {
                Log.e("Error al solicitar el permiso de Fotos", excepcion);
                throw new PermissionException(Traductor.Traducir("general.errorInterno"));
            }
        }
    }
}
