// Stands in for the Android host: the device that starts the app, creates its window, fires its lifecycle
// (start, sleep, resume) and turns the user's typed orders into taps, text and choices on the screen.
using System.Text;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices.Sensors;
using Microsoft.Maui.Hosting;

namespace Anfitrion;

public sealed class Dispositivo
{
    public const string Ayuda = """
        Órdenes:
          pulsar <texto>               pulsa un botón, fila, enlace, imagen, pestaña o botón de la barra por su texto
          escribir <campo> = <texto>   escribe en un campo (por su texto de ayuda, nombre o etiqueta)
          intro <campo>                pulsa la tecla de aceptar del teclado en ese campo
          elegir <selector> = <opción> elige una opción de un selector
          interruptor <nombre>         cambia un interruptor o casilla
          atras                        botón atrás del teléfono
          menu                         abre o cierra el menú lateral
          responder si|no|<texto>      contesta el diálogo abierto
          archivo <ruta>               entrega un archivo a quien lo pidió (foto, documento)
          push <json>                  llega una notificación push: {"title":..,"body":..,"additionalData":{..}}
          qr <código>                  la cámara que está leyendo códigos lee este
          navegar <dirección>          la página web en pantalla va a esa dirección (p. ej. la que devuelve su formulario)
          refrescar                    arrastra hacia abajo la lista para actualizarla
          dormir | reanudar            la aplicación pasa a segundo plano | vuelve
          esperar [segundos]           deja pasar el tiempo
          pantalla                     vuelve a mostrar la pantalla
          salir                        cierra la aplicación
        """;

    readonly BucleUI bucle;

    public MauiApp MauiApp { get; private set; }
    public Application App { get; private set; }
    public Window Ventana { get; private set; }
    public bool Dormido { get; private set; }
    public bool Terminado { get; private set; }
    /// <summary>How long an order may keep the app busy before the screen is shown anyway.</summary>
    public TimeSpan EsperaMaxima { get; set; } = TimeSpan.FromSeconds(20);
    /// <summary>Unhandled exceptions of the app's work (they would have closed it on a phone).</summary>
    public List<Exception> Excepciones { get; } = [];

    Dispositivo()
    {
        bucle = Plataforma.Bucle;
        bucle.AlFallar = Registrar;
    }

    /// <summary>Installs the platform, starts the app and waits until its first screen has settled.</summary>
    public static Dispositivo Iniciar(string carpetaDatos = null, Location posicion = null)
    {
        Plataforma.Instalar(carpetaDatos ?? Path.Combine(AppContext.BaseDirectory, "datos"), posicion);
        // Nothing of an app started before in this process stays on screen.
        Plataforma.Avisos.Clear();
        Dialogos.Limpiar();
        while (Complementos.Popups().Count > 0)
            Complementos.Popups()[^1].Close(null);
        var dispositivo = new Dispositivo();
        dispositivo.bucle.Invocar(dispositivo.Arrancar);
        dispositivo.Esperar();
        return dispositivo;
    }

    void Arrancar()
    {
        Complementos.Instalar();
        MauiApp = RenleZa.MauiProgram.CreateMauiApp();
        var contexto = new MauiContext(MauiApp.Services);
        App = (Application)MauiApp.Services.GetRequiredService<IApplication>();
        App.Handler = new Manejador(contexto);
        Ventana = (Window)((IApplication)App).CreateWindow(new ActivationState(contexto));
        Ventana.Handler = new Manejador(contexto);
        Dialogos.InterceptarAlertas(Ventana);
        ((IWindow)Ventana).Created();
        ((IWindow)Ventana).Activated();
    }

    void Registrar(Exception e)
    {
        lock (Excepciones) Excepciones.Add(e);
        Plataforma.Avisar($"[excepción] {e.GetType().Name}: {e.Message}");
        if (Environment.GetEnvironmentVariable("ANFITRION_TRAZAS") == "1")
            Console.Error.WriteLine(e);
    }

    /// <summary>The page shown now (the top modal page or the current page down navigation, flyout and tabs).</summary>
    public Page Pagina => bucle.Invocar(() => LectorPantalla.Visible(LectorPantalla.Raiz(Ventana)));

    public T EnUI<T>(Func<T> funcion) => bucle.Invocar(funcion);
    public void EnUI(Action accion) => bucle.Invocar(accion);

    /// <summary>Waits until the app's pending work has settled (or EsperaMaxima passed).</summary>
    public bool Esperar() => bucle.Esperar(EsperaMaxima, () => Dialogos.Abiertos.Count > 0 || Complementos.Popups().Count > 0);

    /// <summary>Runs one order and returns what the screen shows afterwards (or a one-line message).</summary>
    public string Ejecutar(string orden)
    {
        orden = orden?.Trim() ?? "";
        if (orden.Length == 0 || orden.StartsWith('#'))
            return "";
        if (Terminado)
            return "La aplicación está cerrada.";
        var (verbo, resto) = Partir(orden, ' ');
        if (LectorPantalla.Normal(verbo) == "esperar")
            Thread.Sleep(TimeSpan.FromSeconds(double.TryParse(resto, System.Globalization.CultureInfo.InvariantCulture, out double segundos) ? segundos : 1));
        string mensaje;
        try { mensaje = bucle.Invocar(() => Orden(LectorPantalla.Normal(verbo), resto), EsperaMaxima); }
        catch (TimeoutException e) { return e.Message; }
        catch (Exception e)
        {
            Registrar(e);
            mensaje = null;
        }
        if (mensaje != null)
            return mensaje;
        Esperar();
        return Terminado ? "Aplicación cerrada." : Pantalla();
    }

    /// <summary>What the screen shows now: what happened outside the app, the page, popups, dialogs.</summary>
    public string Pantalla() => bucle.Invocar(() =>
    {
        var texto = new StringBuilder();
        while (Plataforma.Avisos.TryDequeue(out string aviso))
            texto.AppendLine(aviso);
        texto.AppendLine(Leer().Contenido);
        foreach (string cargando in Dialogos.Cargando)
            texto.AppendLine($"(cargando: {cargando})");
        foreach (var dialogo in Dialogos.Abiertos)
            texto.AppendLine($"-- {dialogo} --");
        if (Dormido)
            texto.AppendLine("(la aplicación está en segundo plano)");
        return texto.ToString().TrimEnd();
    });

    LectorPantalla Leer()
    {
        var lector = new LectorPantalla();
        lector.Leer(Ventana);
        foreach (var popup in Complementos.Popups())
            lector.LeerPopup(popup.Content);
        return lector;
    }

    static (string, string) Partir(string texto, char separador)
    {
        int i = texto.IndexOf(separador);
        return i < 0 ? (texto.Trim(), "") : (texto[..i].Trim(), texto[(i + 1)..].Trim());
    }

    /// <summary>Runs an order on the UI thread: null when the screen should follow, else the message to print.</summary>
    string Orden(string verbo, string resto)
    {
        if (Dormido && verbo is not ("reanudar" or "salir" or "pantalla" or "ayuda" or "push" or "esperar"))
            return "La aplicación está en segundo plano: escriba reanudar.";
        switch (verbo)
        {
            case "pulsar" or "tocar":
                return Usar(Leer().Buscar(resto, o => o.Pulsar != null), $"No hay nada que pulsar con el texto «{resto}» en pantalla.", o => o.Pulsar());
            case "escribir":
                var (campo, texto) = Partir(resto, '=');
                return Usar(Leer().Buscar(campo, o => o.Escribir != null), $"No hay ningún campo «{campo}» en pantalla.", o => o.Escribir(texto));
            case "intro":
                return Usar(Leer().Buscar(resto, o => o.Elemento is Entry or Editor), $"No hay ningún campo «{resto}» en pantalla.",
                    o => { if (o.Elemento is Entry e) e.SendCompleted(); else ((Editor)o.Elemento).SendCompleted(); });
            case "elegir":
                var (nombre, opcion) = resto.Contains('=') ? Partir(resto, '=') : ("", resto);
                var lector = Leer();
                string falta = null;
                // Of selectors with the same name, the one that offers the option.
                Func<Objetivo, bool> ofrece = o => o.Elemento is not Picker p || LectorPantalla.Coincidencia(p.Items, opcion) >= 0;
                return Usar(nombre.Length > 0 ? lector.Buscar(nombre, o => o.Elegir != null && ofrece(o)) ?? lector.Buscar(nombre, o => o.Elegir != null) : lector.Objetivos.FirstOrDefault(o => o.Elegir != null),
                    $"No hay ningún selector «{nombre}» en pantalla.", o => falta = o.Elegir(opcion) ? null : $"El selector no tiene la opción «{opcion}».") ?? falta;
            case "interruptor" or "marcar":
                return Usar(Leer().Buscar(resto, o => o.Tipo == "interruptor"), $"No hay ningún interruptor «{resto}» en pantalla.", o => o.Pulsar());
            case "qr":
                string leido = null;
                return Usar(Leer().Objetivos.FirstOrDefault(o => o.Tipo == "cámara"), "No hay ninguna cámara leyendo códigos en pantalla.",
                    o => leido = Complementos.EntregarQr(o.Elemento, resto) ? null : "La cámara no está leyendo ahora.") ?? leido;
            case "navegar":
                return Usar(Leer().Objetivos.FirstOrDefault(o => o.Tipo == "web"), "No hay ninguna página web en pantalla.", o => Navegar((WebView)o.Elemento, resto));
            case "refrescar":
                return Usar(Leer().Objetivos.FirstOrDefault(o => o.Tipo == "refrescar"), "No hay ninguna lista que se pueda refrescar.", o => o.Pulsar());
            case "atras":
                return Atras();
            case "menu":
                var menu = Leer().Cadena.OfType<FlyoutPage>().LastOrDefault();
                if (menu == null)
                    return "Esta pantalla no tiene menú lateral.";
                menu.IsPresented = !menu.IsPresented;
                return null;
            case "responder":
                return Dialogos.Responder(resto) ? null : Dialogos.Abiertos.Count == 0 ? "No hay ningún diálogo abierto." : "Esa respuesta no vale para el diálogo abierto.";
            case "archivo":
                if (Dialogos.Abiertos.LastOrDefault()?.Tipo != "archivo")
                    return "Nadie ha pedido un archivo.";
                if (resto.Length > 0 && !File.Exists(resto))
                    return $"No existe el archivo {resto}.";
                Dialogos.Responder(resto.Length > 0 ? resto : "no");
                return null;
            case "push":
                return Complementos.EntregarPush(resto);
            case "dormir":
                if (Dormido)
                    return "La aplicación ya está en segundo plano.";
                Dormir();
                return null;
            case "reanudar":
                if (!Dormido)
                    return "La aplicación ya está en primer plano.";
                ((IWindow)Ventana).Resumed();
                ((IWindow)Ventana).Activated();
                Dormido = false;
                return null;
            case "pantalla" or "esperar":
                return null;
            case "salir":
                if (!Dormido)
                    Dormir();
                ((IWindow)Ventana).Destroying();
                Terminado = true;
                return null;
            case "ayuda":
                return Ayuda;
            default:
                return $"Orden desconocida: {verbo} (escriba ayuda).";
        }
    }

    void Dormir()
    {
        ((IWindow)Ventana).Deactivated();
        ((IWindow)Ventana).Stopped();
        Dormido = true;
    }

    /// <summary>The web view goes to the address as its platform view reports it: Navigating (the page may cancel), then Navigated.</summary>
    static void Navegar(WebView web, string direccion)
    {
        // Only the two navigation events are raised. Unlike a real WebView, nothing is fetched or
        // loaded at the address.
        if (!((IWebView)web).Navigating(WebNavigationEvent.NewPage, direccion))
            ((IWebView)web).Navigated(WebNavigationEvent.NewPage, direccion, WebNavigationResult.Success);
    }

    /// <summary>Acts on what was found: the message when nothing was, or it is disabled; else null.</summary>
    static string Usar(Objetivo objetivo, string falta, Action<Objetivo> accion)
    {
        if (objetivo == null)
            return falta;
        if (!objetivo.Activo)
            return $"«{objetivo.Nombres.FirstOrDefault()}» está desactivado.";
        accion(objetivo);
        return null;
    }

    /// <summary>The phone's back button: a dialog or popup first, then the app's own handling, then the modal page.</summary>
    string Atras()
    {
        if (Dialogos.Abiertos.Count > 0)
        {
            Dialogos.Responder("no");
            return null;
        }
        if (Complementos.CerrarPopup())
            return null;
        var menu = Leer().Cadena.OfType<FlyoutPage>().LastOrDefault(f => f.IsPresented);
        if (menu != null)
        {
            menu.IsPresented = false;
            return null;
        }
        if (((IWindow)Ventana).BackButtonClicked())
            return null;
        if (Ventana.Navigation.ModalStack.Count > 0)
        {
            _ = Ventana.Navigation.PopModalAsync();
            return null;
        }
        Dormir();
        return null;
    }

    /// <summary>The platform side of the application and its window: gives them the MauiContext (services) and draws nothing.</summary>
    sealed class Manejador(IMauiContext contexto) : IElementHandler
    {
        /// <summary>
        /// The platform view is the handler object itself. No native Android control stands behind
        /// the application or the window.
        /// </summary>
        public object PlatformView => this;
        public IElement VirtualView { get; private set; }
        public IMauiContext MauiContext { get; private set; } = contexto;
        public void SetMauiContext(IMauiContext mauiContext) => MauiContext = mauiContext;
        public void SetVirtualView(IElement view) => VirtualView = view;
        /// <summary>
        /// Property changes are dropped here. A MAUI handler on Android maps each one onto its
        /// native view, but here nothing is drawn or measured.
        /// </summary>
        public void UpdateValue(string property) { }
        /// <summary>
        /// Commands sent to the handler are ignored, where a platform handler would run its command
        /// mapper.
        /// </summary>
        public void Invoke(string command, object args = null) { }
        public void DisconnectHandler() => VirtualView = null;
    }
}
