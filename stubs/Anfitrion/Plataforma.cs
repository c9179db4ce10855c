// Stands in for the Android host: the platform services of MAUI Essentials that plain net10.0 lacks, set
// through Essentials' own (internal) SetDefault/SetCurrent hooks.
using System.Collections.Concurrent;
using System.Globalization;
using System.Reflection;
using System.Text.Json;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.ApplicationModel.Communication;
using Microsoft.Maui.ApplicationModel.DataTransfer;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Devices.Sensors;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Media;
using Microsoft.Maui.Networking;
using Microsoft.Maui.Storage;

namespace Anfitrion;

public static class Plataforma
{
    /// <summary>The UI thread every service and the app run on.</summary>
    public static BucleUI Bucle { get; private set; }
    public static string CarpetaDatos { get; private set; }
    /// <summary>Position Geolocation answers with (null: location off).</summary>
    public static Location Posicion { get; set; }
    /// <summary>What the platform showed or did outside the app (links opened, text copied, toasts...), newest last.</summary>
    public static ConcurrentQueue<string> Avisos { get; } = new();

    public static void Avisar(string texto) => Avisos.Enqueue(texto);

    /// <summary>Installs the services in the data folder (preferences, app data and cache live there).</summary>
    public static void Instalar(string carpetaDatos, Location posicion = null)
    {
        CarpetaDatos = Path.GetFullPath(carpetaDatos);
        Directory.CreateDirectory(CarpetaDatos);
        Posicion = posicion ?? Posicion;
        Bucle ??= new BucleUI();

        Fijar(typeof(Preferences), "SetDefault", new PreferenciasArchivo(Path.Combine(CarpetaDatos, "preferencias.json")));
        Fijar(typeof(AppInfo), "SetCurrent", new InfoApp());
        Fijar(typeof(DeviceInfo), "SetCurrent", new InfoDispositivo());
        Fijar(typeof(DeviceDisplay), "SetCurrent", new Pantalla());
        var sistemaArchivos = new SistemaArchivos(CarpetaDatos);
        Fijar(typeof(FileSystem), "SetCurrent", sistemaArchivos);
        // As .NET on Android: HOME and the documents folder are the app's files folder, TMPDIR its cache.
        Environment.SetEnvironmentVariable("HOME", sistemaArchivos.AppDataDirectory);
        Environment.SetEnvironmentVariable("TMPDIR", sistemaArchivos.CacheDirectory);
        string configuracion = Directory.CreateDirectory(Path.Combine(CarpetaDatos, "config")).FullName;
        File.WriteAllText(Path.Combine(configuracion, "user-dirs.dirs"), $"XDG_DOCUMENTS_DIR=\"{sistemaArchivos.AppDataDirectory}\"\n");
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", configuracion);
        Fijar(typeof(Connectivity), "SetCurrent", new Conectividad());
        var externos = new Externos();
        Fijar(typeof(Launcher), "SetDefault", externos);
        Fijar(typeof(Email), "SetDefault", externos);
        Fijar(typeof(PhoneDialer), "SetDefault", externos);
        Fijar(typeof(Clipboard), "SetDefault", externos);
        Fijar(typeof(MediaPicker), "SetDefault", new SelectorArchivos());
        Fijar(typeof(FilePicker), "SetDefault", new SelectorArchivos());
        Fijar(typeof(Geolocation), "SetDefault", new Geolocalizacion());

        typeof(MainThread).GetMethod("SetCustomImplementation", BindingFlags.Static | BindingFlags.NonPublic)
            .Invoke(null, [(Func<bool>)(() => Bucle.EsHiloUI), (Action<Action>)(accion => Bucle.Dispatch(accion))]);
        DispatcherProvider.SetCurrent(Bucle);
        DependencyService.Register<IFontNamedSizeService, TamanosFuente>();
        Permisos.Instalar();
    }

    static void Fijar(Type tipo, string metodo, object implementacion) =>
        tipo.GetMethod(metodo, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public)
            .Invoke(null, [implementacion]);

    /// <summary>Asks for a file on the console (answered by the `archivo` command) and waits for it.</summary>
    static async Task<FileResult> PedirArchivo(string tipo)
    {
        string ruta = await Dialogos.PedirArchivo(tipo);
        if (string.IsNullOrWhiteSpace(ruta))
            return null;
        if (!File.Exists(ruta))
        {
            Avisar($"[archivo] no existe: {ruta}");
            return null;
        }
        return new FileResult(Path.GetFullPath(ruta));
    }

    /// <summary>Android's SharedPreferences: a JSON file of named groups of key/value pairs.</summary>
    sealed class PreferenciasArchivo(string ruta) : IPreferences
    {
        readonly Dictionary<string, Dictionary<string, string>> grupos = Leer(ruta);

        static Dictionary<string, Dictionary<string, string>> Leer(string ruta) => File.Exists(ruta)
            ? JsonSerializer.Deserialize<Dictionary<string, Dictionary<string, string>>>(File.ReadAllText(ruta))
            : new();

        Dictionary<string, string> Grupo(string nombre)
        {
            nombre ??= "";
            if (!grupos.TryGetValue(nombre, out var grupo))
                grupos[nombre] = grupo = new();
            return grupo;
        }

        void Guardar()
        {
            File.WriteAllText(ruta + ".tmp", JsonSerializer.Serialize(grupos, new JsonSerializerOptions { WriteIndented = true }));
            File.Move(ruta + ".tmp", ruta, true);
        }

        T Con<T>(Func<Dictionary<string, string>, T> accion, string sharedName, bool guardar = true)
        {
            lock (grupos)
            {
                T resultado = accion(Grupo(sharedName));
                if (guardar)
                    Guardar();
                return resultado;
            }
        }

        public bool ContainsKey(string key, string sharedName = null) => Con(g => g.ContainsKey(key), sharedName, false);
        public void Remove(string key, string sharedName = null) => Con(g => g.Remove(key), sharedName);
        public void Clear(string sharedName = null) => Con(g => { g.Clear(); return 0; }, sharedName);

        public void Set<T>(string key, T value, string sharedName = null) =>
            Con(g => value == null ? g.Remove(key) : (g[key] = Texto(value)) != null, sharedName);

        static string Texto(object valor) => valor switch
        {
            DateTime fecha => fecha.ToBinary().ToString(CultureInfo.InvariantCulture),
            DateTimeOffset fecha => fecha.ToString("O", CultureInfo.InvariantCulture),
            IFormattable formato => formato.ToString(null, CultureInfo.InvariantCulture),
            _ => valor.ToString()
        };

        public T Get<T>(string key, T defaultValue, string sharedName = null)
        {
            string texto = Con(g => g.GetValueOrDefault(key), sharedName, false);
            if (texto == null)
                return defaultValue;
            object valor = typeof(T) == typeof(DateTime) ? DateTime.FromBinary(long.Parse(texto, CultureInfo.InvariantCulture))
                : typeof(T) == typeof(DateTimeOffset) ? DateTimeOffset.Parse(texto, CultureInfo.InvariantCulture)
                : typeof(T) == typeof(string) ? texto
                : Convert.ChangeType(texto, typeof(T), CultureInfo.InvariantCulture);
            return (T)valor;
        }
    }

    sealed class InfoApp : IAppInfo
    {
        static readonly AssemblyName ensamblado = (AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == "RenleZa")
            ?? Assembly.GetEntryAssembly()).GetName();
        public string PackageName => "com." + Name.ToLowerInvariant();
        public string Name => ensamblado.Name;
        public Version Version => ensamblado.Version ?? new Version(1, 0);
        public string VersionString => Version.ToString(3);
        public string BuildString => Math.Max(Version.Revision, 1).ToString(CultureInfo.InvariantCulture);
        public void ShowSettingsUI() => Avisar("[ajustes] se abrirían los ajustes de la aplicación");
        /// <summary>
        /// The theme is always Light here, unlike Android, where Essentials reports the system's
        /// light or dark setting.
        /// </summary>
        public AppTheme RequestedTheme => AppTheme.Light;
        public AppPackagingModel PackagingModel => AppPackagingModel.Packaged;
        public LayoutDirection RequestedLayoutDirection => LayoutDirection.LeftToRight;
    }

    sealed class InfoDispositivo : IDeviceInfo
    {
        public string Model => "Pixel 7";
        public string Manufacturer => "Google";
        public string Name => "Anfitrion";
        public string VersionString => "14";
        public Version Version => new(14, 0);
        public DevicePlatform Platform => DevicePlatform.Android;
        public DeviceIdiom Idiom => DeviceIdiom.Phone;
        public DeviceType DeviceType => DeviceType.Physical;
    }

    sealed class Pantalla : IDeviceDisplay
    {
        public bool KeepScreenOn { get; set; }
        /// <summary>
        /// The display is a fixed 1080×2400 portrait screen at 60 Hz, and the event below drops its
        /// handlers, so MainDisplayInfoChanged never fires; MAUI on Android reads the device's
        /// current metrics and raises the event when they change, for example on rotation.
        /// </summary>
        public DisplayInfo MainDisplayInfo => new(1080, 2400, 2.625, DisplayOrientation.Portrait, DisplayRotation.Rotation0, 60);
        public event EventHandler<DisplayInfoChangedEventArgs> MainDisplayInfoChanged { add { } remove { } }
    }

    sealed class SistemaArchivos(string carpeta) : IFileSystem
    {
        public string AppDataDirectory => Directory.CreateDirectory(Path.Combine(carpeta, "files")).FullName;
        public string CacheDirectory => Directory.CreateDirectory(Path.Combine(carpeta, "cache")).FullName;

        public Task<Stream> OpenAppPackageFileAsync(string filename) =>
            Task.FromResult<Stream>(File.OpenRead(Path.Combine(AppContext.BaseDirectory, filename)));

        public Task<bool> AppPackageFileExistsAsync(string filename) =>
            Task.FromResult(File.Exists(Path.Combine(AppContext.BaseDirectory, filename)));
    }

    sealed class Conectividad : IConnectivity
    {
        public IEnumerable<ConnectionProfile> ConnectionProfiles => [ConnectionProfile.WiFi];
        public NetworkAccess NetworkAccess => NetworkAccess.Internet;
        /// <summary>
        /// Handlers are dropped, so ConnectivityChanged never fires, and the network is always
        /// reported as internet over Wi-Fi; on Android, Essentials reads the real network state and
        /// raises the event when it changes.
        /// </summary>
        public event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged { add { } remove { } }
    }

    /// <summary>What leaves the app for another one: printed instead.</summary>
    sealed class Externos : ILauncher, IEmail, IPhoneDialer, IClipboard
    {
        string portapapeles;

        /// <summary>
        /// Every URI counts as openable, and opening one only queues a line in Avisos, whereas
        /// Android's Launcher checks for an app that can handle it and starts that app.
        /// </summary>
        public Task<bool> CanOpenAsync(Uri uri) => Task.FromResult(true);
        public Task<bool> OpenAsync(Uri uri) { Avisar($"[abrir] {uri}"); return Task.FromResult(true); }
        public Task<bool> OpenAsync(OpenFileRequest request) { Avisar($"[abrir archivo] {request.File?.FullPath}"); return Task.FromResult(true); }
        public Task<bool> TryOpenAsync(Uri uri) => OpenAsync(uri);

        public bool IsComposeSupported => true;
        public Task ComposeAsync(EmailMessage message)
        {
            Avisar($"[correo] para: {string.Join(", ", message?.To ?? [])}; asunto: {message?.Subject}; {message?.Body}");
            return Task.CompletedTask;
        }

        public bool IsSupported => true;
        /// <summary>
        /// Any number, including null or empty, is accepted and queued, whereas MAUI's PhoneDialer
        /// throws on a null or empty number before it opens the dialer.
        /// </summary>
        public void Open(string number) => Avisar($"[llamar] {number}");

        public bool HasText => !string.IsNullOrEmpty(portapapeles);
        public Task SetTextAsync(string text)
        {
            // The copied text stays in this object only, not on a system clipboard shared with
            // other apps.
            portapapeles = text;
            Avisar($"[copiado] {text}");
            ClipboardContentChanged?.Invoke(this, EventArgs.Empty);
            return Task.CompletedTask;
        }
        public Task<string> GetTextAsync() => Task.FromResult(portapapeles);
        public event EventHandler<EventArgs> ClipboardContentChanged;
    }

    sealed class SelectorArchivos : IMediaPicker, IFilePicker
    {
        public bool IsCaptureSupported => true;
        public Task<FileResult> PickPhotoAsync(MediaPickerOptions options = null) => PedirArchivo("foto de la galería");
        public Task<FileResult> CapturePhotoAsync(MediaPickerOptions options = null) => PedirArchivo("foto de la cámara");
        public Task<FileResult> PickVideoAsync(MediaPickerOptions options = null) => PedirArchivo("vídeo de la galería");
        public Task<FileResult> CaptureVideoAsync(MediaPickerOptions options = null) => PedirArchivo("vídeo de la cámara");
        /// <summary>
        /// At most one file comes back, because a single pick is wrapped in a list; the Essentials
        /// multi-pick can return several files.
        /// </summary>
        public async Task<List<FileResult>> PickPhotosAsync(MediaPickerOptions options = null) => Lista(await PickPhotoAsync(options));
        public async Task<List<FileResult>> PickVideosAsync(MediaPickerOptions options = null) => Lista(await PickVideoAsync(options));
        public Task<FileResult> PickAsync(PickOptions options = null) => PedirArchivo("archivo");
        public async Task<IEnumerable<FileResult>> PickMultipleAsync(PickOptions options = null) => Lista(await PickAsync(options));
        static List<FileResult> Lista(FileResult archivo) => archivo == null ? [] : [archivo];
    }

    sealed class Geolocalizacion : IGeolocation
    {
        public Task<Location> GetLastKnownLocationAsync() => Task.FromResult(Posicion);

        /// <summary>
        /// The request's accuracy and timeout, and cancelToken, are ignored, and the answer is the
        /// fixed Posicion stamped with the current time rather than a reading from a location
        /// provider.
        /// </summary>
        public Task<Location> GetLocationAsync(GeolocationRequest request, CancellationToken cancelToken) => Posicion != null
            ? Task.FromResult(new Location(Posicion.Latitude, Posicion.Longitude, DateTimeOffset.Now))
            : throw new FeatureNotEnabledException("La ubicación está desactivada (opción --posicion lat,lon).");

        public bool IsListeningForeground { get; private set; }
        public bool IsEnabled => Posicion != null;
        public event EventHandler<GeolocationLocationChangedEventArgs> LocationChanged { add { } remove { } }
        public event EventHandler<GeolocationListeningFailedEventArgs> ListeningFailed { add { } remove { } }
        /// <summary>
        /// This reports listening as started whenever a position is set, but LocationChanged drops
        /// its handlers and never fires, unlike Essentials, which raises it as new readings arrive.
        /// </summary>
        public Task<bool> StartListeningForegroundAsync(GeolocationListeningRequest request) => Task.FromResult(IsListeningForeground = IsEnabled);
        public void StopListeningForeground() => IsListeningForeground = false;
    }

    /// <summary>Android's named font sizes (sp).</summary>
    public sealed class TamanosFuente : IFontNamedSizeService
    {
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
        {
            NamedSize.Micro => 10,
            NamedSize.Small => 14,
            NamedSize.Medium => 17,
            NamedSize.Large => 22,
            NamedSize.Body => 16,
            NamedSize.Header => 96,
            NamedSize.Title => 24,
            NamedSize.Subtitle => 16,
            NamedSize.Caption => 12,
            _ => 14
        };
    }
}
