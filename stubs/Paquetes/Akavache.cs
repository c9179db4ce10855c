// Stands in for the package Akavache: BlobCache.UserAccount as a small key/value cache of objects
// kept in a JSON file under FileSystem.AppDataDirectory. Only the members the program calls.
using Microsoft.Maui.Storage;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Akavache
{
    /// <summary>
    /// Each method returns a Task that is already complete, whereas Akavache's IBlobCache returns
    /// observables, for example IObservable&lt;Unit&gt; from InsertObject and IObservable&lt;T&gt;
    /// from GetObject.
    /// </summary>
    public interface IBlobCache
    {
        Task InsertObject<T>(string key, T value, DateTimeOffset? absoluteExpiration = null);
        /// <summary>
        /// Throws KeyNotFoundException when the key is missing or has expired.
        /// </summary>
        Task<T> GetObject<T>(string key);
        Task InvalidateObject<T>(string key);
        Task InvalidateObjects<T>(IEnumerable<string> keys);
        Task InvalidateAll();
        Task Vacuum();
        Task Flush();
    }

    public static class Registrations
    {
        public static void Start(string applicationName)
        {
            BlobCache.ApplicationName = applicationName;
        }
    }

    public static class BlobCache
    {
        private static string _ApplicationName = "Akavache";
        private static CacheArchivo _UserAccount;

        /// <summary>
        /// Names the folder under FileSystem.AppDataDirectory where the caches keep their file.
        /// </summary>
        public static string ApplicationName
        {
            get => _ApplicationName;
            set
            {
                lock (typeof(BlobCache))
                {
                    if (_ApplicationName != value)
                    {
                        _ApplicationName = value;
                        _UserAccount = null;
                    }
                }
            }
        }

        public static IBlobCache UserAccount
        {
            get
            {
                lock (typeof(BlobCache))
                {
                    return _UserAccount ??= new CacheArchivo(() =>
                        Path.Combine(FileSystem.AppDataDirectory, ApplicationName ?? "Akavache", "userAccount.json"));
                }
            }
        }
    }

    /// <summary>
    /// Entries keyed by object type and key, read from the file on first use and written back
    /// after every change and on Flush. The operations finish before their task is returned.
    /// </summary>
    internal class CacheArchivo : IBlobCache
    {
        private readonly Func<string> _ObtenerRuta;
        private readonly object _Bloqueo = new();
        /// <summary>
        /// All entries live in one JSON file that is rewritten whole after each change, while
        /// Akavache's UserAccount cache keeps its entries in a SQLite database.
        /// </summary>
        private Dictionary<string, Entrada> _Entradas;
        private string _Ruta;

        public CacheArchivo(Func<string> obtenerRuta)
        {
            _ObtenerRuta = obtenerRuta;
        }

        private class Entrada
        {
            public JToken Valor { get; set; }
            public DateTimeOffset? Caducidad { get; set; }

            [JsonIgnore]
            public bool Caducada => Caducidad.HasValue && Caducidad.Value <= DateTimeOffset.Now;
        }

        private static string Clave<T>(string key) => $"{typeof(T)}:{key}";

        public Task InsertObject<T>(string key, T value, DateTimeOffset? absoluteExpiration = null)
        {
            ArgumentNullException.ThrowIfNull(key);
            lock (_Bloqueo)
            {
                Entradas()[Clave<T>(key)] = new Entrada
                {
                    Valor = value == null ? JValue.CreateNull() : JToken.FromObject(value),
                    Caducidad = absoluteExpiration
                };
                Escribir();
            }
            return Task.CompletedTask;
        }

        public Task<T> GetObject<T>(string key)
        {
            ArgumentNullException.ThrowIfNull(key);
            lock (_Bloqueo)
            {
                if (!Entradas().TryGetValue(Clave<T>(key), out var entrada) || entrada.Caducada)
                {
                    return Task.FromException<T>(new KeyNotFoundException($"The given key '{key}' was not present in the cache."));
                }
                return Task.FromResult(entrada.Valor.Type == JTokenType.Null ? default : entrada.Valor.ToObject<T>());
            }
        }

        public Task InvalidateObject<T>(string key)
        {
            return InvalidateObjects<T>(new[] { key });
        }

        public Task InvalidateObjects<T>(IEnumerable<string> keys)
        {
            ArgumentNullException.ThrowIfNull(keys);
            lock (_Bloqueo)
            {
                foreach (var key in keys)
                {
                    Entradas().Remove(Clave<T>(key));
                }
                Escribir();
            }
            return Task.CompletedTask;
        }

        public Task InvalidateAll()
        {
            lock (_Bloqueo)
            {
                Entradas().Clear();
                Escribir();
            }
            return Task.CompletedTask;
        }

        public Task Vacuum()
        {
            lock (_Bloqueo)
            {
                foreach (var clave in Entradas().Where(e => e.Value.Caducada).Select(e => e.Key).ToList())
                {
                    _Entradas.Remove(clave);
                }
                Escribir();
            }
            return Task.CompletedTask;
        }

        public Task Flush()
        {
            lock (_Bloqueo)
            {
                Entradas();
                Escribir();
            }
            return Task.CompletedTask;
        }

        private Dictionary<string, Entrada> Entradas()
        {
            if (_Entradas == null)
            {
                _Ruta = _ObtenerRuta();
                _Entradas = File.Exists(_Ruta)
                    ? JsonConvert.DeserializeObject<Dictionary<string, Entrada>>(File.ReadAllText(_Ruta)) ?? new()
                    : new();
            }
            return _Entradas;
        }

        private void Escribir()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(_Ruta));
            var temporal = _Ruta + ".tmp";
            File.WriteAllText(temporal, JsonConvert.SerializeObject(_Entradas, Formatting.Indented));
            File.Move(temporal, _Ruta, true);
        }
    }
}
