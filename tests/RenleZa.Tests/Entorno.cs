using Anfitrion;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RenleZa.Tests;

/// <summary>
/// The server stand-in started in-process on a loopback port, and the program started through the host
/// stand-in with its own data folder. Orders are the host's typed commands.
/// </summary>
public sealed class Entorno : IDisposable
{
    // The host points TMPDIR into its data folder, so the system's own temporary folder is kept here.
    private static readonly string CarpetaTemporal = Path.GetTempPath();

    public WebApplication Servidor { get; }
    public global::Servidor.Estado Estado { get; }
    public string Url { get; }
    public string CarpetaDatos { get; }
    public Dispositivo Movil { get; private set; }

    public Entorno(params string[] argumentosServidor)
    {
        Servidor = global::Servidor.AplicacionServidor.Crear(["--urls", "http://127.0.0.1:0", .. argumentosServidor]);
        Servidor.StartAsync().GetAwaiter().GetResult();
        Estado = Servidor.Services.GetRequiredService<global::Servidor.Estado>();
        Url = $"http://127.0.0.1:{new Uri(Servidor.Urls.First()).Port}/taldelio";
        CarpetaDatos = NuevaCarpeta();
        Movil = Dispositivo.Iniciar(CarpetaDatos);
    }

    /// <summary>A new empty folder under the system's temporary folder.</summary>
    public static string NuevaCarpeta() =>
        Directory.CreateDirectory(Path.Combine(CarpetaTemporal, "renleza-" + Guid.NewGuid().ToString("N"))).FullName;

    /// <summary>Runs one order and returns the screen (or the host's one-line answer).</summary>
    public string Orden(string orden) => Movil.Ejecutar(orden);

    /// <summary>Runs the orders one after another and returns the last screen.</summary>
    public string Ordenes(params string[] ordenes)
    {
        string pantalla = null;
        foreach (string orden in ordenes)
            pantalla = Orden(orden);
        return pantalla;
    }

    /// <summary>About -> test mode -> back -> the server field -> load the server's data.</summary>
    public string ApuntarAlServidor() => Ordenes(
        "pulsar icono_informacion_circulo", "interruptor acercaDe.modoPruebas", "atras",
        $"escribir Servidor = {Url}", "pulsar icono_flecha_circulo");

    /// <summary>Types user and password, accepts the privacy policy and taps Entrar.</summary>
    public string Entrar(string usuario, string password)
    {
        if (!Orden("pantalla").Contains("(EntradaUsuario)"))
            ApuntarAlServidor();
        return Ordenes($"escribir Usuario = {usuario}", $"escribir Contraseña = {password}",
            "interruptor Política de privacidad", "pulsar Entrar");
    }

    /// <summary>Quits the program and starts it again on the same data folder.</summary>
    public string Reiniciar()
    {
        Orden("salir");
        Movil = Dispositivo.Iniciar(CarpetaDatos);
        return Orden("pantalla");
    }

    public void Dispose()
    {
        if (!Movil.Terminado)
            Orden("salir");
        Servidor.StopAsync().GetAwaiter().GetResult();
        Servidor.DisposeAsync().AsTask().GetAwaiter().GetResult();
        try { Directory.Delete(CarpetaDatos, true); } catch (IOException) { }
    }
}
