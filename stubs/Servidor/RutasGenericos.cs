// Stand-in for the company's backend: server data, sign-in, two-factor codes, passwords, user, constants,
// notifications, error records and documents.
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using static Servidor.AplicacionServidor;
using static Servidor.Rutas;

namespace Servidor;

public static class RutasGenericos
{
    const string EMAIL = "OTP_BY_EMAIL", TOTP = "TOTP_BY_AUTHENTICATOR";

    public static void Mapear(Rutas r)
    {
        r.Map("GET,POST", "/psp/licenciar", _ => Results.Content(
            "<html><body><p>Servicio de licencias: no hay ningún fichero de licencia que conceder a esta instalación.</p></body></html>",
            "text/html; charset=utf-8"), sesion: false);

        r.Map("GET,POST", G + "/datosServidor", DatosServidor, sesion: false);
        r.Map("GET,POST", G + "/consultaHoraServidor", _ => W(J.Fecha(DateTime.Now)), sesion: false);

        r.Map("POST,GET", G2 + "/login", LoginV2, sesion: false);
        r.Map("GET,POST", G + "/login2", LoginAntiguo, sesion: false);
        r.Map("GET,POST", G + "/login", LoginAntiguo, sesion: false);
        r.Map("GET,POST", G2 + "/login/enviarMailOTP", EnviarMailOtp, sesion: false);
        r.Map("GET,POST", G2 + "/login/validarTFA", ValidarTfa);

        r.Map("POST", G2 + "/usuario/cambiarPassword", CambiarPassword, sesion: false);
        r.Map("POST,GET", G2 + "/usuario/validarParametrosConexion", _ => W(true));
        r.Map("GET,POST", G + "/usuario", p => W(p.U.ToJson()));

        r.Map("GET,POST", G + "/constante/{nombre}", p => W(p.Estado.Constante(p.R("nombre")!)));
        r.Map("GET,POST", G + "/constante/{nombre}/traduccion", Traduccion);
        r.Map("GET,POST", G + "/obtenerDatosTablas", p => W((p.Q("TABLAS") ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
            .Distinct().ToDictionary(t => t, _ => new { timestamp = J.Fecha(p.Estado.Arranque) })));

        r.Map("POST,PUT", G + "/registrarIdentificadorNotificacionAppSesion", p =>
        {
            string? id = p.Q("IDENTIFICADOR_NOTIFICACION_APP_SESION");
            if (string.IsNullOrWhiteSpace(id)) return W(null, -2, "Identificador de notificaciones no informado");
            p.Sesion!.IdentificadorPush = id;
            Console.WriteLine($"[push] sesión {p.Sesion.Id} ({p.U.NombreUsuario}): {id}");
            return W(0);
        });
        r.Map("GET,POST", G + "/obtenerNotificaciones", Notificaciones);
        r.Map("PUT,POST", G + "/notificacionApp/{id}/recibida", NotificacionRecibida);

        r.Map("POST,PUT", G2 + "/enviarLog", EnviarLog, sesion: false);
        r.Map("GET", G2 + "/enviarLog", p => Json(p.Estado.Registros), sesion: false);

        r.Map("GET,POST", T + "/nucleo/documento/descarga/{id}", p =>
        {
            var d = p.RL("id") is long id && p.Estado.Documentos.TryGetValue(id, out var x) ? x : null;
            if (d == null || (d.Num("idUsuario") is long dueno && dueno != p.U.IdUsuario))
                return W(null, -1, "El documento no existe");
            return W(d.Txt("contenido"));
        });
    }

    static IResult DatosServidor(Peticion p)
    {
        var d = p.Estado.Datos["datosServidor"]!.AsObject().Copia();
        d["gestorLogin"] = p.Estado.GestorLogin;
        if (p.Estado.SinLoginV2 && d["listaTokenFuncionalidad"] is JsonArray tokens)
            foreach (var t in tokens.Where(t => t?.ToString() == "LOGINV2").ToList()) tokens.Remove(t);
        if (p.Estado.GestorLogin == 8)
        {
            var req = p.Ctx.Request;
            d["urlKeyCloak"] ??= $"{req.Scheme}://{req.Host}{req.PathBase}/sso";
            d["identificadorKeyCloack"] ??= "app-movil";
        }
        return W(d);
    }

    static IResult Traduccion(Peticion p)
    {
        string nombre = p.R("nombre")!;
        var textos = p.Estado.Datos["traducciones"]?[nombre] as JsonObject;
        string idioma = p.Cultura.TwoLetterISOLanguageName;
        return W(textos?.Txt(idioma) ?? textos?.Txt("es") ?? p.Estado.Constante(nombre));
    }

    #region Inicio de sesión

    static (string Usuario, string Password)? Basic(HttpContext ctx)
    {
        string a = ctx.Request.Headers.Authorization.ToString();
        if (!a.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase)) return null;
        try
        {
            string t = Encoding.UTF8.GetString(Convert.FromBase64String(a[6..].Trim()));
            int i = t.IndexOf(':');
            return i < 0 ? null : (t[..i], t[(i + 1)..]);
        }
        catch (FormatException) { return null; }
    }

    static IResult LoginV2(Peticion p)
    {
        var c = p.Cuerpo as JsonObject ?? new JsonObject();
        string dispositivo = $"{c.Txt("marca")} {c.Txt("modelo")}".Trim();
        if (c.Txt("accessToken") is string acceso)
        {
            var (u, _) = RutasSso.Accedido(p, Seguridad.LeerJwt(acceso, p.Estado.ClaveSso)?.Txt("preferred_username"));
            if (u == null) return Fallo(401, null, "El token de acceso no es válido o ha caducado");
            return Entrar(p, u, c.Txt("idCpu"), c.Si("bajaSesiones"), c.Si("actualizarSesiones"), dispositivo, false);
        }
        var basic = Basic(p.Ctx);
        var (usuario, fallo) = Comprobar(p, c.Txt("username") ?? basic?.Usuario, c.Txt("password") ?? basic?.Password, c["validacion_tfa"] as JsonObject);
        return fallo ?? Entrar(p, usuario!, c.Txt("idCpu"), c.Si("bajaSesiones"), c.Si("actualizarSesiones"), dispositivo, false);
    }

    static IResult LoginAntiguo(Peticion p)
    {
        var basic = Basic(p.Ctx);
        // With single sign-on the app sends the user name of its token and no password.
        var (usuario, fallo) = p.Estado.GestorLogin == 8 && basic?.Password == ""
            ? RutasSso.Accedido(p, basic?.Usuario)
            : Comprobar(p, basic?.Usuario, basic?.Password, p.Cuerpo?["validacion_tfa"] as JsonObject);
        return fallo ?? Entrar(p, usuario!, p.Q("CPU"), bool.TryParse(p.Q("BAJA_SESION"), out bool b) && b,
            bool.TryParse(p.Q("ACTUALIZAR_SESION"), out bool a) && a, $"{p.Q("MARCA")} {p.Q("MODELO")}".Trim(), true);
    }

    /// <summary>Password, expiry and second factor, in that order.</summary>
    static (Usuario?, IResult?) Comprobar(Peticion p, string? nombre, string? password, JsonObject? tfa)
    {
        var u = p.Estado.BuscarUsuario(nombre);
        if (u == null || u.Password != password)
            return (null, Fallo(401, null, "Usuario o contraseña incorrectos"));
        if (u.PasswordCaducada)
            return (null, Fallo(403, "WS_ERROR_PASSWORD_CADUCADA", "La contraseña ha caducado y debe cambiarse"));
        if (u.Tfa.Count == 0) return (u, null);
        if (tfa == null)
        {
            if (u.Tfa.Contains(EMAIL)) EmitirCodigo(p.Estado, u);
            return (null, Fallo(403, "WS_ERROR_TFA_NECESARIO", "Se necesita un segundo factor de autenticación", u.Tfa));
        }
        string? metodo = tfa.Txt("metodo_tfa");
        if (metodo == null || !u.Tfa.Contains(metodo) || !CodigoValido(p.Estado, u, metodo, tfa.Txt("codigo")))
            return (null, Fallo(401, "WS_ERROR_TFA_INCORRECTO", "El código de verificación no es correcto"));
        return (u, null);
    }

    /// <summary>Opens the session, unless another device holds one and the app has not asked to close it (code -1).</summary>
    static IResult Entrar(Peticion p, Usuario u, string? idCpu, bool baja, bool actualizar, string dispositivo, bool antiguo)
    {
        var e = p.Estado;
        var otras = e.Sesiones.Where(s => s.Abierta && s.Usuario == u && s.IdCpu != idCpu).ToList();
        if (otras.Count > 0 && !baja)
        {
            var pregunta = new
            {
                codigoError = -1,
                mensajeError = "Sesión abierta en otro dispositivo\n\n" +
                    $"El usuario {u.NombreUsuario} tiene una sesión abierta en {(string.IsNullOrWhiteSpace(otras[0].Dispositivo) ? "otro dispositivo" : otras[0].Dispositivo)}. ¿Quiere cerrarla y continuar?"
            };
            return antiguo ? W(pregunta) : Json(pregunta);
        }
        foreach (var s in otras)
            Cerrar(s, "cerrada desde otro dispositivo");

        // Refreshing keeps the token the device already holds (the app does not store a new one): the last session of
        // this device opens again with the current password.
        var sesion = actualizar ? e.Sesiones.LastOrDefault(s => s.Usuario == u && s.IdCpu == idCpu) : null;
        if (sesion != null)
        {
            sesion.Abierta = true;
            sesion.Fin = null;
            sesion.VersionPassword = u.VersionPassword;
            Console.WriteLine($"[sesión] {sesion.Id} de {u.NombreUsuario} renovada");
        }
        else
        {
            foreach (var s in e.Sesiones.Where(s => s.Abierta && s.Usuario == u && s.IdCpu == idCpu).ToList())
                Cerrar(s, "sustituida por un nuevo inicio de sesión");
            sesion = new Sesion { Id = e.NuevoId(), Usuario = u, IdCpu = idCpu, Dispositivo = dispositivo, VersionPassword = u.VersionPassword };
            sesion.Texto = $"{sesion.Id} {u.IdUsuario} {Convert.ToHexString(RandomNumberGenerator.GetBytes(6))}";
            sesion.Token = Seguridad.Encriptar(sesion.Texto);
            e.Sesiones.Add(sesion);
            Console.WriteLine($"[sesión] {sesion.Id} abierta para {u.NombreUsuario} ({dispositivo})");
        }
        var json = new
        {
            idSesion = sesion.Id, token = sesion.Token, idUsuario = u.IdUsuario, nombreUsuario = u.NombreUsuario, nombre = u.Nombre,
            apellido1 = u.Apellido1, apellido2 = u.Apellido2, acciones = u.Acciones, reglas = u.Reglas, enviarLog = u.EnviarLog, codigoError = 0
        };
        return antiguo ? W(json) : Json(json);
    }

    static void Cerrar(Sesion s, string motivo)
    {
        s.Abierta = false;
        s.Fin = DateTime.Now;
        Console.WriteLine($"[sesión] {s.Id} de {s.Usuario.NombreUsuario} {motivo}");
    }

    static void EmitirCodigo(Estado e, Usuario u)
    {
        e.CodigosCorreo.RemoveAll(c => c.Usuario == u);
        var codigo = new CodigoCorreo(u, RandomNumberGenerator.GetInt32(0, 1_000_000).ToString("D6"), DateTime.Now.AddMinutes(10));
        e.CodigosCorreo.Add(codigo);
        e.EnviarCorreo(u.Email, "Código de verificación", $"Su código de verificación es {codigo.Codigo} (válido 10 minutos).");
    }

    static bool CodigoValido(Estado e, Usuario u, string metodo, string? codigo)
    {
        if (metodo == TOTP) return Seguridad.ValidarTotp(u.SecretoTotp, codigo);
        var emitido = e.CodigosCorreo.FirstOrDefault(c => c.Usuario == u && c.Caduca > DateTime.Now && c.Codigo == codigo?.Trim());
        if (emitido != null) e.CodigosCorreo.Remove(emitido);
        return emitido != null;
    }

    /// <summary>
    /// Comes without credentials: with a session it sends a new code to its user, otherwise it sends again the code
    /// of the sign-in that is waiting for one.
    /// </summary>
    static IResult EnviarMailOtp(Peticion p)
    {
        if (p.Sesion != null)
        {
            EmitirCodigo(p.Estado, p.U);
            return W(true);
        }
        var pendiente = p.Estado.CodigosCorreo.Where(c => c.Caduca > DateTime.Now).LastOrDefault();
        if (pendiente == null)
            return Fallo(400, "WS_ERROR_TFA_NO_PENDIENTE", "No hay ningún inicio de sesión esperando un código");
        p.Estado.EnviarCorreo(pendiente.Usuario.Email, "Código de verificación", $"Su código de verificación es {pendiente.Codigo} (válido 10 minutos).");
        return W(true);
    }

    static IResult ValidarTfa(Peticion p)
    {
        string? metodo = p.Cuerpo.Txt("metodo_tfa") ?? p.Q("metodo_tfa");
        string? codigo = p.Cuerpo.Txt("codigo") ?? p.Q("codigo");
        if (metodo is not (EMAIL or TOTP) || !CodigoValido(p.Estado, p.U, metodo, codigo))
            return Fallo(400, "WS_ERROR_TFA_INCORRECTO", "El código de verificación no es correcto");
        return W(true);
    }

    /// <summary>With a session it changes its user's password; before signing in it takes the user from the body.</summary>
    static IResult CambiarPassword(Peticion p)
    {
        var c = p.Cuerpo as JsonObject ?? new JsonObject();
        Usuario? u = p.Sesion?.Usuario;
        if (u == null)
        {
            string? texto = Seguridad.Desencriptar(p.Ctx.Request.Headers.Authorization.ToString().Split(' ')[^1]);
            if (texto == null) return Fallo(401, null, "Petición no autorizada");
            if (texto.Split(' ').Length >= 3) return p.FalloSesion!;
            u = p.Estado.BuscarUsuario(c.Txt("usuario"));
        }
        if (u == null || u.Password != c.Txt("password"))
            return Fallo(400, "WS_ERROR_PASSWORD_INCORRECTO", "La contraseña actual no es correcta");
        string? nueva = c.Txt("nuevaPassword");
        if (string.IsNullOrWhiteSpace(nueva)) return Fallo(400, null, "La nueva contraseña no puede estar vacía");
        if (nueva != c.Txt("nuevaPasswordConfirmado")) return Fallo(400, null, "La nueva contraseña y su confirmación no coinciden");
        if (nueva == u.Password) return Fallo(400, null, "La nueva contraseña debe ser distinta de la actual");
        u.Password = nueva;
        u.PasswordCaducada = false;
        u.VersionPassword++;
        if (p.Sesion != null) p.Sesion.VersionPassword = u.VersionPassword;
        Console.WriteLine($"[usuario] {u.NombreUsuario} ha cambiado su contraseña");
        return W(true);
    }

    #endregion

    static IResult Notificaciones(Peticion p)
    {
        var desde = J.LeerFecha(p.Q("FECHA_ULTIMA_NOTIFICACION_RECIBIDA"), p.Cultura);
        var lista = p.Estado.Notificaciones
            .Where(n => n.Num("idUsuario") == p.U.IdUsuario)
            .Where(n => desde == null || n.Txt("fechaRecibidaNotificacion") == null || J.LeerFecha(n.Txt("fechaNotificacion")) > desde)
            .OrderByDescending(n => J.LeerFecha(n.Txt("fechaNotificacion")))
            .Select(n => n.Copia("idUsuario"));
        return W(lista);
    }

    static IResult NotificacionRecibida(Peticion p)
    {
        var n = p.Estado.Notificaciones.FirstOrDefault(x => x.Num("idNotificacion") == p.RL("id") && x.Num("idUsuario") == p.U.IdUsuario);
        if (n == null) return W(null, -1, "La notificación no existe");
        if (n.Txt("fechaRecibidaNotificacion") == null)
        {
            n["fechaRecibidaNotificacion"] = J.Fecha(J.LeerFecha(p.Cuerpo?.ToString(), p.Cultura) ?? DateTime.Now);
            Console.WriteLine($"[notificación] {n.Txt("idNotificacion")} recibida por {p.U.NombreUsuario} el {n.Txt("fechaRecibidaNotificacion")}");
        }
        return W(1);
    }

    static IResult EnviarLog(Peticion p)
    {
        var lista = p.Cuerpo as JsonArray ?? (p.Cuerpo is JsonObject o ? new JsonArray(o.DeepClone()) : null);
        if (lista == null) return W(null, -2, "No se ha recibido ningún registro");
        foreach (var item in lista.OfType<JsonObject>())
        {
            var registro = item.Copia();
            registro["usuario"] = p.Sesion?.Usuario.NombreUsuario;
            registro["recibido"] = J.Fecha(DateTime.Now);
            p.Estado.Registros.Add(J.SinNulos(registro)!.AsObject());
            Console.WriteLine($"[registro] {registro.Txt("usuario") ?? "-"} {registro.Txt("fecha")} {registro.Txt("motivo")}: {registro.Txt("observaciones")} {registro.Txt("error")}");
        }
        return W(lista.Count);
    }
}
