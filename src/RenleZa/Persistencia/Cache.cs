using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RenleZa.Nucleo;
using Akavache;
using RenleZa.Nucleo.Utilidades;

namespace RenleZa.Persistencia
{
    /// <summary>
    /// Clase que contiene utilidades relacionadas con la caché.
    /// </summary>
    public class Cache
    {
        #region CACHE_IA

        /// <summary>
        /// Guarda un objeto en la caché.
        /// </summary>
        /// <param name="objeto">Objeto a guardar.</param>
        /// <param name="id">Identificador del objeto.</param>
        /// <returns>Devuelve <code>true</code> si la operación se ha realizado correctamente, <code>false</code> en caso contrario.</returns>
        public static async Task<bool> Guardar<T>(T objeto, string id)
        {
            // Failures are logged and reported as false; they are never thrown to the caller.
            try
            {
                // Entries expire seven days after saving, e.g. saved Monday 10:00, gone the
                // following Monday 10:00.
                await BlobCache.UserAccount.InsertObject(id, objeto, DateTimeOffset.Now.AddDays(7));
                Log.i($"Objeto con id = '{id}' guardado.");
                return true;
            }
            catch (Exception ex)
            {
                Log.e($"No se ha podido guardar el objeto con id = {id}", ex);
                return false;
            }
        }

        /// <summary>
        /// Carga un objeto de la caché.
        /// </summary>
        /// <typeparam name="T">Tipo del objeto a cargar.</typeparam>
        /// <param name="id">Identificador del objeto.</param>
        /// <returns>Devuelve el objeto cargado.</returns>
        public static async Task<T> Cargar<T>(string id)
        {
            // Never throws. A missing id and any other failure both return default(T), so a null
            // result cannot tell absent from failed.
            try
            {
                var result = await BlobCache.UserAccount.GetObject<T>(id);
                Log.i($"Objeto con id = '{id}' cargado.");
                return result;
            }
            catch (KeyNotFoundException)
            {
                Log.w($"No se ha podido cargar el objeto con id = {id}");
                return default(T);
            }
            catch (Exception ex)
            {
                Log.e($"No se ha podido cargar el objeto con id = {id}", ex);
                return default(T);
            }
        }

        /// <summary>
        /// Elimina un objeto de la caché.
        /// </summary>
        /// <typeparam name="T">Tipo del objeto a eliminar.</typeparam>
        /// <param name="id">Identificador del objeto a eliminar.</param>
        /// <returns>Devuelve <code>true</code> si la operación se ha realizado correctamente, <code>null</code> en caso contrario.</returns>
        public static async Task<bool?> Eliminar<T>(string id)
        {
            // Returns true or null, never false, so callers detect failure by testing for null.
            try
            {
                await BlobCache.UserAccount.InvalidateObject<T>(id);
                Log.i($"Objeto con id = '{id}' eliminado.");
                return true;
            }
            catch (Exception ex)
            {
                Log.e($"No se ha podido eliminar el objeto con id = {id}", ex);
                return null;
            }
        }

        /// <summary>
        /// Elimina varios objetos de la caché.
        /// </summary>
        /// <typeparam name="T">Tipo de los objetos a eliminar.</typeparam>
        /// <param name="ids">Identificadores de los objetos a eliminar.</param>
        /// <returns>Devuelve <code>true</code> si la operación se ha realizado correctamente, <code>null</code> en caso contrario.</returns>
        public static async Task<bool?> Eliminar<T>(List<string> ids)
        {
            try
            {
                await BlobCache.UserAccount.InvalidateObjects<T>(ids);
                // The log messages print [] for a null list, so building them cannot throw,
                // including inside the catch.
                Log.i($"Objetos con ids = {(ids != null ? string.Join(", ", ids) : "[]")} eliminados.");
                return true;
            }
            catch (Exception ex)
            {
                Log.e($"No se ha podido eliminar los objetos con ids = {(ids != null ? string.Join(", ", ids) : "[]")}", ex);
                return null;
            }
        }

        /// <summary>
        /// Guarda la caché.
        /// </summary>
        public static void GuardarCache()
        {
            try
            {
                BlobCache.UserAccount.Flush();
                Log.i("Caché guardada.");
            }
            catch (Exception ex)
            {
                Log.e("Ha ocurrido un error al guardar la caché", ex);
            }
        }

        /// <summary>
        /// Inicializa la caché.
        /// </summary>
        public static void Inicializar()
        {
            // Must run before any other method here, since they all use BlobCache.UserAccount. The
            // application name decides where Akavache keeps its data.
            Akavache.Registrations.Start(Ajustes.NombreAplicacion);
            Log.i($"Caché inicializada.");
        }

        /// <summary>
        /// Cierra la caché.
        /// </summary>
        public static void CerrarCache()
        {
            // Closing only flushes. Nothing is disposed, so the cache stays usable afterwards.
            GuardarCache();
            Log.i("Caché cerrada.");
        }

        /// <summary>
        /// Elimina todo el contenido de la caché.
        /// </summary>
        public static void EliminarTodo()
        {
            try
            {
                // Invalidate first and then vacuum, so that the space of the removed entries is
                // reclaimed.
                BlobCache.UserAccount.InvalidateAll();
                BlobCache.UserAccount.Vacuum();
                Log.i("Caché vaciada.");
            }
            catch (Exception ex)
            {
                Log.e("Ha ocurrido un error al vaciar la caché", ex);
            }
        }
        #endregion
    }
}
