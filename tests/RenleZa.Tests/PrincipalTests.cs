using System.Reflection;
using System.Text.Json.Nodes;
using Microsoft.Maui.ApplicationModel.Communication;
using Microsoft.Maui.Controls;
using RenleZa.Nucleo;
using RenleZa.Nucleo.Modelo;
using RenleZa.Presentacion.ModeloVista;
using RenleZa.Presentacion.ModeloVista.Elemento;
using Servidor;
using Xunit;

namespace RenleZa.Tests;

/// <summary>Main screen, catalogue, direct request, contact, log out and errors sent to the server.</summary>
public class PrincipalTests
{
    [Fact]
    public void La_pagina_principal_carga_catalogo_usuario_constantes_menu_e_insignia_y_refresca()
    {
        using var entorno = new Entorno();
        string principal = entorno.Entrar("ana", "ana123");

        Assert.Contains("[» Mantenimiento] | [» Limpieza] | [» Informática]", principal);
        Assert.Contains("barra: [icono_refrescar_lila] [2]", principal);
        var (servicios, cabecera, atras, tamano, acciones, enviarLog) = entorno.Movil.EnUI(() => (
            Principal(entorno).ListaServicios, Ajustes.IdImagenCabecera, Ajustes.IdIconoAtrasMenu, Ajustes.TamanoMaximoFichero,
            Ajustes.AccionesUsuario, Ajustes.EnviarLog));
        Assert.All(servicios, s => Assert.IsNotType<FileImageSource>(s.Imagen));
        Assert.Equal((1L, 3L, 5242880L), (cabecera, atras, tamano));
        Assert.Contains("APPRESTOT2ASIGNAROT", acciones);
        Assert.True(enviarLog);
        lock (entorno.Estado)
            Assert.NotNull(entorno.Estado.Sesiones.Single(x => x.Abierta).IdentificadorPush);

        string menu = entorno.Orden("menu");
        Assert.Contains("- Mis solicitudes\n  - Contacto\n  - Acerca de\n  - Cambiar Contraseña\n  - Cerrar Sesión", menu.ReplaceLineEndings("\n"));
        var menuLateral = entorno.Movil.EnUI(() => (MenuLateralModeloVista)((FlyoutPage)((NavigationPage)entorno.Movil.App.MainPage).CurrentPage).Flyout.BindingContext);
        Assert.IsNotType<FileImageSource>(menuLateral.ImagenMenuLateral);
        Assert.True(menuLateral.MostrarPoweredBy);

        lock (entorno.Estado)
            entorno.Estado.Notificar(1, "Aviso", "Nuevo aviso");
        entorno.Orden("menu");
        Assert.Contains("barra: [icono_refrescar_lila] [3]", entorno.Orden("pulsar Refrescar"));
    }

    [Fact]
    public void El_catalogo_abre_y_deja_niveles_y_un_servicio_solicitable_abre_su_formulario()
    {
        using var entorno = new Entorno();
        entorno.Entrar("ana", "ana123");

        Assert.Contains("[» Averías eléctricas] | [» Fontanería] | [» Atrás]", entorno.Orden("pulsar Mantenimiento"));
        Assert.Contains("[» Mantenimiento] | [» Limpieza] | [» Informática]", entorno.Orden("pulsar Atrás"));
        entorno.Orden("pulsar Mantenimiento");
        Assert.Contains("[» Mantenimiento] | [» Limpieza] | [» Informática]", entorno.Orden("atras"));

        Assert.Contains("[» Limpieza] | [» Limpieza de oficinas] | [» Atrás]", entorno.Orden("pulsar Limpieza"));
        Assert.Contains("== Limpieza ==", entorno.Orden("pulsar Limpieza"));
        Assert.Contains("FormularioSolicitudVista", entorno.Movil.Pagina.GetType().Name);
    }

    [Fact]
    public void La_solicitud_directa_pide_confirmacion_y_queda_en_el_servidor()
    {
        using var entorno = new Entorno();
        entorno.Entrar("ana", "ana123");
        Assert.Equal(4L, entorno.Movil.EnUI(() => Ajustes.IdIconoSolicitudDirecta));

        entorno.Orden("escribir Solicitud rápida = Falta papel en el baño");
        Assert.Contains("-- confirmación: Guardar Solicitud", entorno.Orden("pulsar imagen"));
        string pantalla = entorno.Orden("responder si");

        Assert.Contains("[alerta] Se ha creado correctamente la solicitud", pantalla);
        Assert.Contains("campo «Solicitud rápida» = \"\"", pantalla);
        lock (entorno.Estado)
        {
            var solicitud = entorno.Estado.Solicitudes.Last();
            Assert.Equal((90L, 1L, "Falta papel en el baño"), (solicitud.Num("idServicioTipo"), solicitud.Num("idUsuario"), solicitud.Txt("descripcion")));
        }

        // With the server gone the send fails: the user is told and the text is kept.
        entorno.Servidor.StopAsync().Wait();
        entorno.Ordenes("escribir Solicitud rápida = Grifo roto", "pulsar imagen");
        pantalla = entorno.Orden("responder si");
        Assert.Contains("[alerta]", pantalla);
        Assert.Contains("campo «Solicitud rápida» = \"Grifo roto\"", pantalla);
    }

    [Fact]
    public void Sin_servicio_de_solicitud_directa_no_se_muestra_la_barra()
    {
        using var entorno = new Entorno();
        lock (entorno.Estado)
            entorno.Estado.Datos.Remove("servicioSolicitudDirecta");

        string principal = entorno.Entrar("ana", "ana123");

        Assert.Contains("[» Mantenimiento] | [» Limpieza] | [» Informática]", principal);
        Assert.DoesNotContain("Solicitud rápida", principal);
    }

    [Fact]
    public void Contacto_muestra_los_datos_del_servidor_y_abre_correo_y_telefono()
    {
        using var entorno = new Entorno();
        entorno.Entrar("ana", "ana123");
        entorno.Orden("menu");

        string contacto = entorno.Orden("pulsar Contacto");
        Assert.Contains("Para cualquier consulta, contacte con el servicio de atención al usuario.", contacto);
        Assert.Contains("[+34 900 000 000]", contacto);
        Assert.Contains("[soporte@empresa.example]", contacto);
        Assert.Contains("[correo] para: soporte@empresa.example", entorno.Orden("pulsar soporte@empresa.example"));
        Assert.Contains("[llamar] +34900000000", entorno.Orden("pulsar +34 900 000 000"));
    }

    [Theory]
    [InlineData("soporte@empresa.example", "[copiado] soporte@empresa.example")]
    [InlineData("+34 900 000 000", "[copiado] +34900000000")]
    public void Si_no_se_puede_abrir_el_valor_va_al_portapapeles(string valor, string copiado)
    {
        using var entorno = new Entorno();
        entorno.Entrar("ana", "ana123");
        entorno.Ordenes("menu", "pulsar Contacto");
        Fijar(typeof(Email), new SinAplicacion());
        Fijar(typeof(PhoneDialer), new SinAplicacion());

        string pantalla = entorno.Orden($"pulsar {valor}");

        Assert.Contains(copiado, pantalla);
        Assert.Contains("[aviso]", pantalla);
    }

    [Fact]
    public void Cerrar_sesion_borra_la_sesion_y_vuelve_al_login_tambien_al_reiniciar()
    {
        using var entorno = new Entorno();
        entorno.Entrar("ana", "ana123");
        Assert.True(OneSignalSDK.DotNet.OneSignal.ConsentGiven);

        Assert.Contains("== LoginVista ==", entorno.Ordenes("menu", "pulsar Cerrar Sesión"));
        Assert.False(OneSignalSDK.DotNet.OneSignal.ConsentGiven);
        Assert.Equal((null, null, 0), entorno.Movil.EnUI(() => (Ajustes.TokenSesion, Ajustes.IdUsuario, Ajustes.AccionesUsuario.Count)));
        Assert.Contains("== LoginVista ==", entorno.Reiniciar());
    }

    [Theory]
    [InlineData(true, 1)]
    [InlineData(false, 0)]
    public void Un_error_tratado_se_envia_al_servidor_solo_con_enviarLog(bool enviarLog, int registros)
    {
        using var entorno = new Entorno();
        lock (entorno.Estado)
            entorno.Estado.Usuarios.First(u => u.NombreUsuario == "ana").EnviarLog = enviarLog;
        entorno.Entrar("ana", "ana123");

        lock (entorno.Estado)
            entorno.Estado.Datos["constantes"]!["APP_SOL2.ICONO_ATRAS"] = "999";
        Assert.Contains("[alerta]", entorno.Orden("pulsar Refrescar"));

        lock (entorno.Estado)
        {
            var enviados = entorno.Estado.Registros.Where(r => r.Txt("motivo") == "Error al descargar datos de Tablas.").ToList();
            Assert.Equal(registros, enviados.Count);
            Assert.All(enviados, r => Assert.Equal("ana", r.Txt("usuario")));
        }
    }

    [Fact]
    public void Un_nivel_con_mas_de_nueve_servicios_se_reparte_en_paginas_por_orden()
    {
        using var entorno = new Entorno();
        lock (entorno.Estado)
        {
            var servicios = new JsonArray();
            for (int i = 10; i >= 1; i--)
                servicios.Add(new JsonObject { ["idServicio"] = 200 + i, ["nombre"] = $"Servicio {i:00}", ["solicitable"] = true, ["orden"] = i });
            entorno.Estado.Datos["servicios"] = servicios;
        }

        string principal = entorno.Entrar("ana", "ana123").ReplaceLineEndings("\n");

        Assert.Contains("  - [» Servicio 01] | [» Servicio 02] | [» Servicio 03] | [» Servicio 04] | [» Servicio 05] | [» Servicio 06] | [» Servicio 07] | [» Servicio 08] | [» Servicio 09]\n  - [» Servicio 10]\n", principal);
    }

    [Theory]
    [InlineData("12.6.06.00.00", 1, true)]
    [InlineData("12.6.01.00.00", 1, false)]
    [InlineData("12.6.06.00.00", 6, false)]
    public void El_menu_lateral_ofrece_cambiar_la_contrasena_segun_version_y_gestor_de_login(string version, int gestorLogin, bool cambiarPassword)
    {
        Anfitrion.Plataforma.Instalar(Entorno.NuevaCarpeta());
        Ajustes.VersionRenrotix = version;
        Ajustes.GestorLogin = gestorLogin;

        var elementos = new MenuLateralModeloVista(null).ObtenerListaElementosMenuLateral().Select(e => e.Id).ToList();

        Assert.Equal(cambiarPassword, elementos.Contains(MenuLateralModeloVista.CambiarPassword.Id));
        Assert.Equal(MenuLateralModeloVista.Logout.Id, elementos.Last());
    }

    [Fact]
    public void Sin_imagen_de_cabecera_en_el_servidor_se_olvida_la_guardada_y_se_muestra_la_de_defecto()
    {
        using var entorno = new Entorno();
        entorno.Entrar("ana", "ana123");
        Assert.Equal(1L, entorno.Movil.EnUI(() => Ajustes.IdImagenCabecera));

        lock (entorno.Estado)
            entorno.Estado.Datos["constantes"]!.AsObject().Remove("APP_SOL2.IMAGEN_CABECERA");
        entorno.Orden("pulsar Refrescar");

        var (id, imagen) = entorno.Movil.EnUI(() => (Ajustes.IdImagenCabecera, Principal(entorno).ImagenCabecera));
        Assert.Null(id);
        Assert.Equal("obnevo_logo", Assert.IsType<FileImageSource>(imagen).File);
    }

    static PaginaPrincipalModeloVista Principal(Entorno entorno)
    {
        var basePage = (FlyoutPage)((NavigationPage)entorno.Movil.App.MainPage).RootPage;
        return (PaginaPrincipalModeloVista)((NavigationPage)basePage.Detail).RootPage.BindingContext;
    }

    static void Fijar(Type tipo, object implementacion) =>
        tipo.GetMethod("SetDefault", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public)!.Invoke(null, [implementacion]);

    /// <summary>A phone with no mail or dialer app.</summary>
    sealed class SinAplicacion : IEmail, IPhoneDialer
    {
        public bool IsComposeSupported => false;
        public Task ComposeAsync(EmailMessage message) => throw new FeatureNotSupportedException();
        public bool IsSupported => false;
        public void Open(string number) => throw new FeatureNotSupportedException();
    }
}
