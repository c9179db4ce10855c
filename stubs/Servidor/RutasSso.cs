// Stand-in for the company's backend: the single sign-on page (sign-in form, access token, sign-out).
using System.Net;
using static Servidor.Rutas;

namespace Servidor;

public static class RutasSso
{
    public static void Mapear(Rutas r)
    {
        r.Map("GET", "/sso/protocol/openid-connect/auth", p => Formulario(p, null), sesion: false);
        r.Map("POST", "/sso/protocol/openid-connect/auth", Autorizar, sesion: false);
        r.Map("GET,POST", "/sso/protocol/openid-connect/userinfo", p =>
            Seguridad.LeerJwt(p.Ctx.Request.Headers.Authorization.ToString().Split(' ')[^1], p.Estado.ClaveSso) is { } claims
                ? Json(claims) : Fallo(401, null, "Token de acceso no válido"), sesion: false);
        r.Map("GET,POST", "/sso/protocol/openid-connect/logout", Salir, sesion: false);
    }

    static string? Campo(Peticion p, string clave) =>
        Microsoft.AspNetCore.WebUtilities.QueryHelpers.ParseQuery(p.Texto).TryGetValue(clave, out var v) ? v.ToString() : p.Q(clave);

    static IResult Formulario(Peticion p, string? error)
    {
        string Oculto(string k) => $"<input type=\"hidden\" name=\"{k}\" value=\"{WebUtility.HtmlEncode(Campo(p, k))}\">";
        string html = "<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>Inicio de sesión</title></head><body>"
            + "<h1>Inicio de sesión</h1>" + (error != null ? $"<p class=\"error\">{WebUtility.HtmlEncode(error)}</p>" : "")
            + "<form method=\"post\"><label>Usuario <input name=\"username\" autofocus></label>"
            + "<label>Contraseña <input name=\"password\" type=\"password\"></label>"
            + Oculto("client_id") + Oculto("redirect_uri") + Oculto("state") + Oculto("response_mode")
            + "<button type=\"submit\">Entrar</button></form></body></html>";
        return Results.Content(html, "text/html; charset=utf-8", null, error == null ? 200 : 401);
    }

    /// <summary>Checks the password and sends the browser back to redirect_uri with the access token (fragment unless response_mode=query).</summary>
    static IResult Autorizar(Peticion p)
    {
        var u = p.Estado.BuscarUsuario(Campo(p, "username"));
        if (u == null || u.Password != Campo(p, "password")) return Formulario(p, "Usuario o contraseña incorrectos");
        string? destino = Campo(p, "redirect_uri");
        if (string.IsNullOrWhiteSpace(destino)) return Fallo(400, null, "Falta redirect_uri");
        var req = p.Ctx.Request;
        string token = Seguridad.CrearJwt(u, p.Estado.ClaveSso, $"{req.Scheme}://{req.Host}{req.PathBase}/sso");
        string parametros = $"access_token={Uri.EscapeDataString(token)}&token_type=Bearer&expires_in=3600"
            + (Campo(p, "state") is { Length: > 0 } estado ? $"&state={Uri.EscapeDataString(estado)}" : "");
        p.Estado.AccesosSso[u.NombreUsuario] = DateTime.Now.AddSeconds(3600);
        Console.WriteLine($"[sso] acceso concedido a {u.NombreUsuario}");
        return Results.Redirect(Campo(p, "response_mode") == "query"
            ? destino + (destino.Contains('?') ? "&" : "?") + parametros
            : destino + "#" + parametros);
    }

    /// <summary>The user of a sign-in made on this page that is still on: the app's sign-in by user name with no password.</summary>
    public static (Usuario?, IResult?) Accedido(Peticion p, string? nombre)
    {
        var u = p.Estado.BuscarUsuario(nombre);
        return u != null && p.Estado.AccesosSso.TryGetValue(u.NombreUsuario, out var hasta) && hasta > DateTime.Now
            ? (u, null) : (null, Fallo(401, null, "El usuario no ha iniciado sesión en el servidor de identidad"));
    }

    static IResult Salir(Peticion p)
    {
        string? token = Campo(p, "id_token_hint") ?? Campo(p, "access_token") ?? Campo(p, "refresh_token");
        string quien = Seguridad.LeerJwt(token, p.Estado.ClaveSso)?.Txt("preferred_username") ?? "desconocido";
        p.Estado.CierresSso.Add($"{J.Fecha(DateTime.Now)} {quien}");
        p.Estado.AccesosSso.Remove(quien);
        Console.WriteLine($"[sso] cierre de sesión de {quien}");
        return Campo(p, "post_logout_redirect_uri") is string vuelta ? Results.Redirect(vuelta) : Results.Content("Sesión cerrada", "text/plain; charset=utf-8");
    }
}
