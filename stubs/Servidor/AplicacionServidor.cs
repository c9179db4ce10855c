// Stand-in for the company's backend: builds the web application, its pipeline and what every route shares.
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace Servidor;

public static class AplicacionServidor
{
    public const string G = "/appRest/genericos", G2 = "/appRest/genericos/v2", T = "/appRest/transversales",
        S2 = "/appRest/appSol2", OT = "/appRest/appOt2";

    /// <summary>
    /// Builds the server on the address given with --urls (127.0.0.1:5000 without it), with its state loaded from
    /// rutaDatos (datos.json beside the assembly by default). Optional settings: --GestorLogin n, --VersionMinimaApp x.y,
    /// --SinLoginV2 (the server data leave out LOGINV2, so the app signs in with the old login).
    /// </summary>
    public static WebApplication Crear(string[] args, string? rutaDatos = null)
    {
        bool sinLoginV2 = args.Contains("--SinLoginV2");
        var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args.Where(a => a != "--SinLoginV2").ToArray(), ContentRootPath = AppContext.BaseDirectory });
        if (string.IsNullOrWhiteSpace(builder.Configuration["urls"]))
            builder.WebHost.UseUrls("http://127.0.0.1:5000");
        builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);

        var estado = new Estado(rutaDatos ?? Path.Combine(AppContext.BaseDirectory, "datos.json"));
        if (int.TryParse(builder.Configuration["GestorLogin"], out int gestor)) estado.GestorLogin = gestor;
        if (!string.IsNullOrWhiteSpace(builder.Configuration["VersionMinimaApp"])) estado.VersionMinimaApp = builder.Configuration["VersionMinimaApp"]!;
        estado.SinLoginV2 = sinLoginV2;
        builder.Services.AddSingleton(estado);

        var app = builder.Build();

        // Any first path segment names the installation: /taldelio/appRest/... is served as /appRest/...
        app.Use((ctx, next) =>
        {
            var m = Regex.Match(ctx.Request.Path.Value ?? "", "^(/[^/]+)(/(appRest|psp|sso)(/.*)?)$");
            if (m.Success)
            {
                ctx.Request.PathBase = ctx.Request.PathBase.Add(m.Groups[1].Value);
                ctx.Request.Path = m.Groups[2].Value;
            }
            return next(ctx);
        });

        // An app older than the minimum version is told to update, whatever it asks for.
        app.Use(async (ctx, next) =>
        {
            string? version = ctx.Request.Headers["VersionApp"];
            if (ctx.Request.Path.StartsWithSegments("/appRest") && !string.IsNullOrWhiteSpace(version)
                && CompararVersion(version, estado.VersionMinimaApp) < 0)
            {
                await Rutas.Fallo(400, "WS_ERROR_VERSION_DESACTUALIZADA",
                    $"La versión {version} de la aplicación está desactualizada; la mínima es {estado.VersionMinimaApp}.").ExecuteAsync(ctx);
                return;
            }
            await next(ctx);
        });

        app.UseRouting();
        var rutas = new Rutas(app, estado);
        RutasGenericos.Mapear(rutas);
        RutasSolicitudes.Mapear(rutas);
        RutasOt.Mapear(rutas);
        RutasSso.Mapear(rutas);
        app.MapFallback(() => Rutas.Fallo(404, null, "Recurso no encontrado"));
        return app;
    }

    public static int CompararVersion(string a, string b)
    {
        static int[] Partes(string v) => v.Split('.').Select(p => int.TryParse(new string(p.TakeWhile(char.IsDigit).ToArray()), out int n) ? n : 0).ToArray();
        int[] x = Partes(a), y = Partes(b);
        for (int i = 0; i < Math.Max(x.Length, y.Length); i++)
        {
            int c = (i < x.Length ? x[i] : 0).CompareTo(i < y.Length ? y[i] : 0);
            if (c != 0) return c;
        }
        return 0;
    }
}

/// <summary>One call as a handler sees it: the session (when the token resolved), the body and the parameters.</summary>
public record Peticion(HttpContext Ctx, Estado Estado, Sesion? Sesion, JsonNode? Cuerpo, IResult? FalloSesion, string Texto)
{
    public Usuario U => Sesion!.Usuario;
    public string? Q(string clave) => Ctx.Request.Query.TryGetValue(clave, out var v) && v.Count > 0 ? v[0] : null;
    public string? R(string clave) => Ctx.Request.RouteValues[clave]?.ToString();
    public long? RL(string clave) => long.TryParse(R(clave), out var l) ? l : null;

    public CultureInfo Cultura
    {
        get
        {
            try { return CultureInfo.GetCultureInfo(Ctx.Request.Headers["IdiomaApp"].ToString()); }
            catch (CultureNotFoundException) { return CultureInfo.InvariantCulture; }
        }
    }

    /// <summary>BUSQUEDA (text in any of the fields, or of its values without fields) and 0-based PAGINA/ELEMENTOS_PAGINA, as the selector lists send them.</summary>
    public List<JsonObject> Pagina(IEnumerable<JsonObject> lista, params string[] campos)
    {
        string? busqueda = Q("BUSQUEDA");
        if (!string.IsNullOrWhiteSpace(busqueda))
            lista = lista.Where(o => (campos.Length > 0 ? campos : o.Select(kv => kv.Key))
                .Any(c => o[c] is JsonValue && o.Txt(c)?.Contains(busqueda.Trim(), StringComparison.OrdinalIgnoreCase) == true));
        if (int.TryParse(Q("PAGINA"), out int pagina) && int.TryParse(Q("ELEMENTOS_PAGINA"), out int tamano) && tamano > 0)
            lista = lista.Skip(pagina * tamano).Take(tamano);
        return lista.Select(o => o.Copia()).ToList();
    }
}

public class Rutas
{
    public WebApplication App { get; }
    public Estado Estado { get; }

    public Rutas(WebApplication app, Estado estado)
    {
        App = app;
        Estado = estado;
    }

    /// <summary>
    /// Maps a handler on a comma-separated list of methods. The body (JSON sent as text/plain, or a form) is read first; with
    /// sesion the token must name an open session, without it the session is resolved when it can be. Handlers run
    /// one at a time over the shared state.
    /// </summary>
    public void Map(string metodos, string patron, Func<Peticion, IResult> f, bool sesion = true)
    {
        App.MapMethods(patron, metodos.Split(','), async (HttpContext ctx) =>
        {
            string texto = await new StreamReader(ctx.Request.Body).ReadToEndAsync();
            JsonNode? cuerpo = null;
            if (!string.IsNullOrWhiteSpace(texto) && !ctx.Request.HasFormContentType)
            {
                try { cuerpo = JsonNode.Parse(texto); }
                catch (JsonException) { return Fallo(400, null, "El cuerpo de la petición no es JSON válido"); }
            }
            lock (Estado)
            {
                var (s, fallo) = Resolver(ctx);
                if (sesion && fallo != null) return fallo;
                return f(new Peticion(ctx, Estado, s, cuerpo, fallo, texto));
            }
        });
    }

    /// <summary>
    /// The session named by the Authorization header: the app sends the token raw or after a word and a space; it
    /// decrypts to "idSesion idUsuario marca".
    /// </summary>
    public (Sesion?, IResult?) Resolver(HttpContext ctx)
    {
        string auth = ctx.Request.Headers.Authorization.ToString().Trim();
        if (auth.Length == 0 || auth.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
            return (null, Fallo(401, null, "No hay sesión iniciada"));
        string? texto = Seguridad.Desencriptar(auth.Split(' ')[^1]);
        var partes = texto?.Split(' ');
        if (partes is not { Length: >= 3 } || !long.TryParse(partes[0], out long id))
            return (null, Fallo(401, null, "El token de sesión no es válido"));
        var s = Estado.Sesiones.FirstOrDefault(x => x.Id == id && x.Texto == texto);
        if (s == null || !s.Abierta)
            return (null, Fallo(401, "WS_ERROR_SESION_NO_EXISTE", "La sesión ya no existe; inicie sesión de nuevo"));
        if (s.VersionPassword != s.Usuario.VersionPassword)
            return (null, Fallo(401, "WS_ERROR_PASSWORD_CAMBIADA", "La contraseña ha cambiado; inicie sesión de nuevo"));
        return (s, null);
    }

    public static IResult Json(object? cuerpo, int estado = 200) =>
        Results.Text(JsonSerializer.Serialize(cuerpo, Estado.OpcionesJson), "application/json; charset=utf-8", null, estado);

    /// <summary>The usual wrapper; objeto and mensajeError are left out when null.</summary>
    public static IResult W(object? objeto, int codigo = 0, string? mensaje = null) =>
        Json(new { objeto, codigoError = codigo, mensajeError = mensaje });

    /// <summary>A non-2xx answer the app turns into an error with this message and code.</summary>
    public static IResult Fallo(int estado, string? codigo, string mensaje, List<string>? opciones = null) =>
        Json(new { codigo, mensaje, opciones }, estado);
}
