// Stand-in for the company's backend: the state it keeps in memory, loaded from the starting data file.
using System.Globalization;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Servidor;

public class Usuario
{
    public long IdUsuario { get; set; }
    public string NombreUsuario { get; set; } = "";
    public string Password { get; set; } = "";
    public string? Nombre { get; set; }
    public string? Apellido1 { get; set; }
    public string? Apellido2 { get; set; }
    public string? Email { get; set; }
    public List<string> Acciones { get; set; } = new();
    public List<string> Reglas { get; set; } = new();
    public bool EnviarLog { get; set; }
    /// <summary>Second-factor methods the user must pass (OTP_BY_EMAIL, TOTP_BY_AUTHENTICATOR); empty for none.</summary>
    public List<string> Tfa { get; set; } = new();
    /// <summary>Base32 secret of the authenticator app.</summary>
    public string? SecretoTotp { get; set; }
    public bool PasswordCaducada { get; set; }
    public int VersionPassword { get; set; }

    public object ToJson() => new
    {
        idUsuario = IdUsuario, nombreUsuario = NombreUsuario, nombre = Nombre, apellido1 = Apellido1, apellido2 = Apellido2,
        acciones = Acciones, reglas = Reglas, enviarLog = EnviarLog
    };
}

public class Sesion
{
    public long Id { get; set; }
    public Usuario Usuario { get; set; } = null!;
    public string? IdCpu { get; set; }
    public string? Dispositivo { get; set; }
    /// <summary>Clear text "idSesion idUsuario marca" and its encrypted form handed to the app.</summary>
    public string Texto { get; set; } = "";
    public string Token { get; set; } = "";
    public bool Abierta { get; set; } = true;
    public int VersionPassword { get; set; }
    public string? IdentificadorPush { get; set; }
    public DateTime Inicio { get; set; } = DateTime.Now;
    public DateTime? Fin { get; set; }
}

public record Correo(string Para, string Asunto, string Texto, DateTime Fecha);

public record CodigoCorreo(Usuario Usuario, string Codigo, DateTime Caduca);

public class Estado
{
    public static readonly JsonSerializerOptions OpcionesJson = new()
    {
        PropertyNameCaseInsensitive = true,
        PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
        DefaultIgnoreCondition = System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingNull,
        Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
    };

    public JsonObject Datos { get; }
    public List<Usuario> Usuarios { get; }
    public List<Sesion> Sesiones { get; } = new();
    public Dictionary<long, JsonObject> Documentos { get; } = new();
    public List<JsonObject> Solicitudes { get; }
    public List<JsonObject> Notificaciones { get; }
    public List<JsonObject> Ots { get; }
    /// <summary>Mails the server would have sent (two-factor codes), newest last.</summary>
    public List<Correo> Correos { get; } = new();
    /// <summary>Error records the app sent through enviarLog.</summary>
    public List<JsonObject> Registros { get; } = new();
    /// <summary>Sign-outs recorded by the single sign-on page.</summary>
    public List<string> CierresSso { get; } = new();
    /// <summary>Users signed in on the single sign-on page, until when (sign-out ends it).</summary>
    public Dictionary<string, DateTime> AccesosSso { get; } = new(StringComparer.OrdinalIgnoreCase);
    public List<CodigoCorreo> CodigosCorreo { get; } = new();
    public DateTime Arranque { get; } = DateTime.Now;
    public int GestorLogin { get; set; }
    public string VersionMinimaApp { get; set; }
    /// <summary>Server data without the LOGINV2 functionality: the app uses the old login.</summary>
    public bool SinLoginV2 { get; set; }
    /// <summary>Key that signs the single sign-on tokens of this instance.</summary>
    public byte[] ClaveSso { get; } = System.Security.Cryptography.RandomNumberGenerator.GetBytes(32);
    private long contador = 100000;

    public Estado(string rutaDatos)
    {
        Datos = JsonNode.Parse(File.ReadAllText(rutaDatos))!.AsObject();
        Usuarios = Datos["usuarios"].Deserialize<List<Usuario>>(OpcionesJson) ?? new();
        Solicitudes = Lista("solicitudes");
        Notificaciones = Lista("notificaciones");
        Ots = Lista("ots");
        foreach (var d in Lista("documentos"))
            Documentos[d.Num("idDocumento")!.Value] = d;
        GestorLogin = (int)(Datos["datosServidor"].Num("gestorLogin") ?? 1);
        VersionMinimaApp = Datos.Txt("versionMinimaApp") ?? "0";
    }

    /// <summary>A list of objects from the data file, copied so the data stays as loaded.</summary>
    public List<JsonObject> Lista(string clave) =>
        (Datos[clave] as JsonArray)?.Select(n => n!.DeepClone().AsObject()).ToList() ?? new();

    public long NuevoId() => Interlocked.Increment(ref contador);

    public Usuario? BuscarUsuario(string? nombre) =>
        Usuarios.FirstOrDefault(u => string.Equals(u.NombreUsuario, nombre?.Trim(), StringComparison.OrdinalIgnoreCase));

    public string? Constante(string nombre) => (Datos["constantes"] as JsonObject)?.Txt(nombre);

    public void Notificar(long idUsuario, string titulo, string mensaje, string? data = null)
    {
        var n = new JsonObject
        {
            ["idNotificacion"] = NuevoId(), ["idUsuario"] = idUsuario, ["tituloNotificacion"] = titulo,
            ["mensajeNotificacion"] = mensaje, ["fechaNotificacion"] = J.Fecha(DateTime.Now)
        };
        if (data != null) n["data"] = data;
        Notificaciones.Add(n);
        Console.WriteLine($"[notificación] {n.Txt("idNotificacion")} para el usuario {idUsuario}: {titulo}");
    }

    public void EnviarCorreo(string? para, string asunto, string texto)
    {
        var correo = new Correo(para ?? "", asunto, texto, DateTime.Now);
        Correos.Add(correo);
        Console.WriteLine($"[correo] Para: {correo.Para} | {asunto} | {texto}");
    }
}

/// <summary>Reading and shaping JSON nodes and dates in the form the app reads.</summary>
public static class J
{
    public const string FormatoFecha = "dd/MM/yyyy HH:mm:ss";

    public static string Fecha(DateTime d) => d.ToString(FormatoFecha, CultureInfo.InvariantCulture);

    /// <summary>Reads a date the app sent: its own format first, then the format of its culture.</summary>
    public static DateTime? LeerFecha(string? s, CultureInfo? cultura = null)
    {
        if (string.IsNullOrWhiteSpace(s)) return null;
        s = s.Trim().Trim('"');
        string[] formatos = { FormatoFecha, "dd/MM/yyyy", "d/M/yyyy H:mm:ss", "yyyy-MM-dd'T'HH:mm:ss" };
        string normal = s.Replace('.', '/').Replace('-', '/');
        if (DateTime.TryParseExact(s, formatos, CultureInfo.InvariantCulture, DateTimeStyles.None, out var d)) return d;
        if (DateTime.TryParseExact(normal, formatos, CultureInfo.InvariantCulture, DateTimeStyles.None, out d)) return d;
        if (cultura != null && DateTime.TryParse(s, cultura, DateTimeStyles.None, out d)) return d;
        return DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.None, out d) ? d : null;
    }

    public static string? Txt(this JsonNode? n, string clave)
    {
        var v = n is JsonObject o && o.TryGetPropertyValue(clave, out var x) ? x : null;
        return v is JsonValue jv ? (jv.TryGetValue<string>(out var s) ? s : jv.ToJsonString()) : v?.ToJsonString();
    }

    public static long? Num(this JsonNode? n, string clave) =>
        long.TryParse(n.Txt(clave), NumberStyles.Integer, CultureInfo.InvariantCulture, out var l) ? l : null;

    public static bool Si(this JsonNode? n, string clave) =>
        n.Txt(clave)?.Trim().ToLowerInvariant() is "true" or "s" or "1";

    /// <summary>Same node without null members, so no null reaches a field the app parses as bool or date.</summary>
    public static JsonNode? SinNulos(JsonNode? n)
    {
        switch (n)
        {
            case JsonObject o:
                foreach (var k in o.Where(p => p.Value == null).Select(p => p.Key).ToList()) o.Remove(k);
                foreach (var p in o.ToList()) SinNulos(p.Value);
                break;
            case JsonArray a:
                foreach (var e in a) SinNulos(e);
                break;
        }
        return n;
    }

    public static JsonObject Copia(this JsonObject o, params string[] quitar)
    {
        var c = o.DeepClone().AsObject();
        foreach (var k in quitar) c.Remove(k);
        return c;
    }

    /// <summary>"id_espacio_zona" → "idEspacioZona": filter keys the app sends against the member names it reads.</summary>
    public static string Camel(string clave)
    {
        var partes = clave.Split('_', StringSplitOptions.RemoveEmptyEntries);
        return string.Concat(partes.Select((p, i) => i == 0 ? p.ToLowerInvariant() : char.ToUpperInvariant(p[0]) + p[1..].ToLowerInvariant()));
    }

    /// <summary>True when every filter key that names a member of the item matches its value (a list matches any of its items).</summary>
    public static bool CumpleFiltros(JsonObject item, JsonObject? filtros, params string[] ignorar)
    {
        if (filtros == null) return true;
        foreach (var (clave, valor) in filtros)
        {
            if (valor == null || ignorar.Contains(clave)) continue;
            string campo = item.ContainsKey(clave) ? clave : Camel(clave);
            if (!item.ContainsKey(campo)) continue;
            var aceptados = valor is JsonArray a ? a.Select(x => x?.ToString()) : (valor.ToString() ?? "").Split(',').Select(x => x.Trim());
            if (!aceptados.Any(x => string.Equals(x, item.Txt(campo), StringComparison.OrdinalIgnoreCase))) return false;
        }
        return true;
    }

    public static JsonObject? Objeto(string? texto)
    {
        if (string.IsNullOrWhiteSpace(texto)) return null;
        try { return JsonNode.Parse(texto) as JsonObject; } catch (JsonException) { return null; }
    }
}
