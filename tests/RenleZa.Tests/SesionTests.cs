/*
 * Drives the whole app through an Entorno that accepts text commands (pulsar, escribir,
 * interruptor, responder, atras, menu) and returns the resulting screen text. The tests also read
 * and change the server's users, sessions and mails through entorno.Estado. Each test builds its
 * own Entorno, configured by command-line style arguments, and disposes it at the end. Assertions
 * match on visible texts, alert lines such as "[alerta] …" and "[abrir] …", and on the open flag
 * of server sessions.
 */
using System.Text.RegularExpressions;
using RenleZa.Nucleo;
using Xunit;

namespace RenleZa.Tests;

/// <summary>Start, server, sign-in, two-factor, change password, About, forced update.</summary>
public class SesionTests
{
    /// <summary>
    /// Reiniciar shows the main page again, so a session opened once survives a restart of the app.
    /// </summary>
    [Fact]
    public void Inicio_sin_sesion_muestra_el_login_y_con_sesion_la_pagina_principal()
    {
        using var entorno = new Entorno();
        Assert.Contains("== LoginVista ==", entorno.Orden("pantalla"));

        string principal = entorno.Entrar("ana", "ana123");
        Assert.Contains("Mantenimiento", principal);

        Assert.Contains("Mantenimiento", entorno.Reiniciar());
    }

    [Fact]
    public void Al_volver_con_la_sesion_cerrada_pide_entrar_de_nuevo_y_vuelve_donde_estaba()
    {
        using var entorno = new Entorno();
        entorno.Entrar("ana", "ana123");
        var sesion = entorno.Estado.Sesiones.Single(s => s.Abierta);
        // Closes the session on the server side only; the app still holds its token until it
        // resumes.
        sesion.Abierta = false;

        entorno.Orden("dormir");
        string login = entorno.Orden("reanudar");
        Assert.Contains("[alerta] La sesión ya no existe", login);
        Assert.Contains("== LoginVista ==", login);

        // In test mode the login waits for the server data to be loaded again (the reload icon).
        string principal = entorno.Ordenes("pulsar icono_flecha_circulo", "escribir Contraseña = ana123", "pulsar Entrar");
        Assert.Contains("Mantenimiento", principal);
        // The same session object is open again, so signing in again reuses it instead of creating
        // another. The later check also requires that no modal page is left on the stack.
        Assert.True(sesion.Abierta);
        Assert.Empty(entorno.Movil.EnUI(() => entorno.Movil.Ventana.Navigation.ModalStack.ToList()));
    }

    [Fact]
    public void Un_servidor_incorrecto_se_rechaza_y_el_correcto_deja_sus_datos_en_los_ajustes()
    {
        using var entorno = new Entorno();
        // Enables test mode from the About page, then types an address whose path has "/nada"
        // inserted, which the server does not answer as a valid server.
        entorno.Ordenes("pulsar icono_informacion_circulo", "interruptor acercaDe.modoPruebas", "atras",
            $"escribir Servidor = {entorno.Url.Replace("/taldelio", "/nada/taldelio")}");
        Assert.Contains("[alerta] El servidor introducido no es un servidor válido.", entorno.Orden("pulsar icono_flecha_circulo"));

        // Reaching the user entry page means the server data was loaded, and its address, login
        // manager, version and feature list are now in Ajustes.
        Assert.Contains("(EntradaUsuario)", entorno.Ordenes($"escribir Servidor = {entorno.Url}", "pulsar icono_flecha_circulo"));
        Assert.Equal(entorno.Url, Ajustes.UrlServidor);
        Assert.Equal(1, Ajustes.GestorLogin);
        Assert.Equal("12.6.06.00.00", Ajustes.VersionRenrotix);
        Assert.Contains("LOGINV2", Ajustes.ListaTokenFuncionalidad);
    }

    [Fact]
    public async Task Entrar_pide_la_politica_muestra_el_error_del_servidor_y_cierra_la_sesion_de_otro_dispositivo()
    {
        using var entorno = new Entorno();
        using var http = new HttpClient();
        // Another device signs in directly over HTTP with a different idCpu, which leaves exactly
        // one open session for ana, captured as otra.
        await http.PostAsync($"{entorno.Url}/appRest/genericos/v2/login",
            new StringContent("""{"username":"ana","password":"ana123","idCpu":"otro","marca":"Otro","modelo":"Móvil"}"""));
        var otra = entorno.Estado.Sesiones.Single();

        entorno.ApuntarAlServidor();
        Assert.Contains($"[abrir] {Ajustes.EnlacePoliticaPrivacidadApp}", entorno.Orden("pulsar Política de privacidad"));
        // Sign-in is refused locally until the privacy switch is on. After that, a wrong password
        // returns the server's own error text.
        Assert.Contains("[alerta] Necesario aceptar la política de privacidad",
            entorno.Ordenes("escribir Usuario = ana", "escribir Contraseña = mala", "pulsar Entrar"));
        Assert.Contains("[alerta] Error de login - Usuario o contraseña incorrectos",
            entorno.Ordenes("interruptor Política de privacidad", "pulsar Entrar"));

        Assert.Contains("Sesión abierta en otro dispositivo", entorno.Ordenes("escribir Contraseña = ana123", "pulsar Entrar"));
        // Answering no returns to the login and leaves the other device's session open. Answering
        // yes signs in and closes it.
        Assert.Contains("== LoginVista ==", entorno.Orden("responder no"));
        Assert.True(otra.Abierta);

        entorno.Orden("pulsar Entrar");
        Assert.Contains("Mantenimiento", entorno.Orden("responder si"));
        Assert.False(otra.Abierta);
    }

    [Fact]
    public void Sin_LOGINV2_entra_con_el_login_antiguo_y_recuerda_la_contrasena()
    {
        // "--SinLoginV2" makes the server omit LOGINV2, so the old login path is taken. With the
        // remember switch on, the password is kept in Ajustes.PwdUsuario.
        using var entorno = new Entorno("--SinLoginV2");
        entorno.ApuntarAlServidor();
        entorno.Orden("interruptor Recordar contraseña");
        Assert.Contains("Mantenimiento", entorno.Entrar("ana", "ana123"));
        Assert.Equal("ana123", Ajustes.PwdUsuario);
        Assert.Contains(entorno.Estado.Sesiones, s => s.Abierta && s.Usuario.NombreUsuario == "ana");
    }

    [Fact]
    public void Con_dos_metodos_se_elige_uno_y_un_codigo_erroneo_se_rechaza()
    {
        using var entorno = new Entorno();
        Assert.Contains("[» Mandame un código al authenticator]", entorno.Entrar("carla", "carla123"));
        entorno.Orden("pulsar Mandame un código al authenticator");
        Assert.Contains("[alerta] Error de login - El código de verificación no es correcto",
            entorno.Ordenes("escribir CampoCodigoTFA = 12345", "pulsar Confirmar"));
        Assert.DoesNotContain(entorno.Estado.Sesiones, s => s.Abierta);

        Assert.Contains("== PaginaTFAMailVista ==", entorno.Ordenes("pulsar Entrar", "pulsar Mandame un código por mail"));
        // Takes the first run of six digits in the last mail sent to carla.
        string codigo = Regex.Match(entorno.Estado.Correos.Last(c => c.Para == "carla@empresa.example").Texto, @"\d{6}").Value;
        Assert.Contains("Mantenimiento", entorno.Ordenes($"escribir CampoCodigoTFA = {codigo}", "pulsar Confirmar"));
        Assert.Contains(entorno.Estado.Sesiones, s => s.Abierta && s.Usuario.NombreUsuario == "carla");
    }

    [Fact]
    public void Un_metodo_de_verificacion_desconocido_muestra_la_pagina_bloqueante()
    {
        using var entorno = new Entorno();
        // SMS_OTP is not a method the app offers, so it stops on a blocking page that the back
        // command does not leave.
        entorno.Estado.Usuarios.Single(u => u.NombreUsuario == "bruno").Tfa = ["SMS_OTP"];
        string bloqueo = entorno.Entrar("bruno", "bruno123");
        Assert.Contains("Segunda verificación necesaria", bloqueo);
        Assert.Contains("Segunda verificación necesaria", entorno.Orden("atras"));
    }

    [Fact]
    public void La_contrasena_caducada_se_cambia_al_entrar_y_despues_desde_el_menu()
    {
        using var entorno = new Entorno();
        var diego = entorno.Estado.Usuarios.Single(u => u.NombreUsuario == "diego");
        Assert.Contains("Tu contraseña ha caducado", entorno.Entrar("diego", "diego123"));
        Assert.Contains("Tu contraseña ha caducado", entorno.Orden("atras"));

        Assert.Contains("La contraseña actual no es correcta", entorno.Ordenes("escribir PasswordActual = mala",
            "escribir PasswordNuevo = nueva1", "escribir PasswordNuevoConfirmado = nueva1", "pulsar Aceptar"));
        // Only the current password is retyped; both new-password fields still hold nueva1 from
        // the rejected attempt.
        Assert.Contains("Mantenimiento", entorno.Ordenes("escribir PasswordActual = diego123", "pulsar Aceptar"));
        Assert.Equal("nueva1", diego.Password);
        Assert.Contains(entorno.Estado.Sesiones, s => s.Abierta && s.Usuario == diego);

        entorno.Ordenes("menu", "pulsar Cambiar Contraseña", "escribir PasswordActual = nueva1",
            "escribir PasswordNuevo = nueva2", "escribir PasswordNuevoConfirmado = nueva2");
        string principal = entorno.Orden("pulsar Aceptar");
        Assert.Contains("Contraseña actualizada con éxito", principal);
        Assert.Contains("Mantenimiento", principal);
        Assert.Equal("nueva2", diego.Password);
    }

    [Fact]
    public void Acerca_de_muestra_los_datos_de_la_app_y_abre_la_tienda_y_la_politica()
    {
        using var entorno = new Entorno();
        string acercaDe = entorno.Orden("pulsar icono_informacion_circulo");
        Assert.Contains($"ver. {Ajustes.VersionApp}", acercaDe);
        Assert.Contains("acercaDe.modoPruebas", acercaDe);
        Assert.Contains("[abrir] market://details", entorno.Orden("pulsar Link in Google Play Store"));
        Assert.Contains($"[abrir] {Ajustes.EnlacePoliticaPrivacidadApp}", entorno.Orden("pulsar Política de privacidad de esta aplicación"));

        entorno.Orden("atras");
        entorno.Entrar("ana", "ana123");
        acercaDe = entorno.Ordenes("menu", "pulsar Acerca de");
        // After sign-in, About shows the user name and the session id, and the test-mode switch is
        // gone.
        Assert.Contains($"ana ({Ajustes.IdSesion})", acercaDe);
        Assert.DoesNotContain("acercaDe.modoPruebas", acercaDe);
    }

    [Fact]
    public void Una_app_desactualizada_queda_en_la_pagina_de_actualizar_que_abre_la_tienda()
    {
        // "--VersionMinimaApp 2.0" makes the server require a newer app. The update page stays
        // after back and its button opens the store.
        using var entorno = new Entorno("--VersionMinimaApp", "2.0");
        Assert.Contains("Actualización necesaria", entorno.ApuntarAlServidor());
        Assert.Contains("Actualización necesaria", entorno.Orden("atras"));
        Assert.Contains("[abrir] market://details", entorno.Orden("pulsar Actualizar"));
    }
}
