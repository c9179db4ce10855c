using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Xunit;

namespace RenleZa.Tests;

/// <summary>Notifications: the bell and its count, the unread list, pushes, and push actions on work orders.</summary>
public class NotificacionesTests
{
    [Fact]
    public void Campana_con_no_leidas_lista_que_las_marca_recibidas_y_push_que_actualiza_la_cuenta()
    {
        using var entorno = new Entorno();
        Assert.Equal(2, Insignia(entorno.Entrar("ana", "ana123")));
        Assert.False(string.IsNullOrEmpty(entorno.Estado.Sesiones.Single().IdentificadorPush));

        string lista = entorno.Orden("pulsar icono_notificaciones");
        Assert.Contains("Solicitud en curso", lista);
        Assert.Contains("Bienvenida", lista);
        Assert.Equal(0, NoLeidas(entorno));
        entorno.Orden("pulsar Bienvenida");

        // A push with no known action reloads the open screens: the list takes the new one.
        Notificar(entorno, "Revisión programada");
        Assert.Contains("Revisión programada", entorno.Orden("push {\"title\":\"Aviso\",\"body\":\"Revisión programada\"}"));
        Assert.Null(Insignia(entorno.Orden("atras")));

        Notificar(entorno, "Solicitud registrada");
        Assert.Equal(1, Insignia(entorno.Orden("push {\"title\":\"Aviso\",\"body\":\"Solicitud registrada\"}")));

        entorno.Ordenes("menu", "pulsar Cerrar Sesión");
        Assert.Contains("no llegó", entorno.Orden("push {\"title\":\"Aviso\",\"body\":\"Tras cerrar sesión\"}"));
        Assert.Empty(entorno.Movil.Excepciones);
    }

    [Fact]
    public void Sin_idAppOneSignal_no_hay_campana_ni_llegan_los_push()
    {
        using var entorno = new Entorno();
        entorno.Estado.Datos["datosServidor"]!.AsObject().Remove("idAppOneSignal");

        string principal = entorno.Entrar("ana", "ana123");
        Assert.Contains("Mantenimiento", principal);
        Assert.DoesNotContain("icono_notificaciones", principal);
        Assert.Null(entorno.Estado.Sesiones.Single().IdentificadorPush);
        Assert.Contains("no llegó", entorno.Orden("push {\"title\":\"Aviso\",\"body\":\"Sin push\"}"));
    }

    [Fact]
    public void Un_push_con_id_no_numerico_se_descarta_y_uno_con_id_acusa_recibo_de_esa_notificacion()
    {
        using var entorno = new Entorno();
        Assert.Equal(2, Insignia(entorno.Entrar("ana", "ana123")));

        // The id is read before the action: a non-numeric one drops the push, so nothing is reloaded.
        Notificar(entorno, "Nueva");
        Assert.Equal(2, Insignia(entorno.Orden("push {\"title\":\"Aviso\",\"body\":\"x\",\"additionalData\":{\"id\":\"abc\"}}")));

        entorno.Orden("push {\"title\":\"Bienvenida\",\"body\":\"x\",\"additionalData\":{\"id\":801}}");
        Assert.NotNull(Esperar(() => Notificacion(entorno, 801)["fechaRecibidaNotificacion"]));
        Assert.Null(Notificacion(entorno, 802)["fechaRecibidaNotificacion"]);
        Assert.Empty(entorno.Movil.Excepciones);
    }

    /// <summary>
    /// Which handler a push's "accion" reaches: assigning locks the order on the server, and assigning or updating
    /// fetch it and then save it on the device, which the disabled local database refuses (logged); unassigning,
    /// unknown actions and a missing or unreadable idOt end by reloading the open screens. Nothing closes the app.
    /// </summary>
    public class AccionesOT : IClassFixture<AccionesOT.SesionAna>
    {
        public sealed class SesionAna : IDisposable
        {
            public Entorno Entorno { get; } = new();
            public SesionAna() => Entorno.Entrar("ana", "ana123");
            public void Dispose() => Entorno.Dispose();
        }

        private readonly Entorno entorno;
        public AccionesOT(SesionAna sesion) => entorno = sesion.Entorno;

        [Theory]
        [InlineData("{\"accion\":\"APPRESTOT2ASIGNAROT\",\"idOt\":7002}", true, false)]
        [InlineData("{\"accion\":\"APPRESTOT2GUARDAROT\",\"idOt\":7002}", false, false)]
        [InlineData("{\"accion\":\"APPRESTOT2DESASIGNAROT\",\"idOt\":7002}", false, true)]
        [InlineData("{\"accion\":\"APPRESTOT2ASIGNAROT\"}", false, true)]
        [InlineData("{\"accion\":\"APPRESTOT2ASIGNAROT\",\"idOt\":\"siete\"}", false, true)]
        [InlineData("{\"accion\":\"APPRESTOT2FINALIZAROT\",\"idOt\":7002}", false, true)]
        [InlineData("{\"idOt\":7002}", false, true)]
        public void Cada_accion_push_de_OT_llega_a_su_tratamiento(string datos, bool bloqueada, bool recargada)
        {
            JsonObject ot;
            lock (entorno.Estado)
            {
                ot = entorno.Estado.Ots.Single(o => (long)o["idOt"]! == 7002);
                ot.Remove("idAppSesionBloq");
            }
            Notificar(entorno, "OT 7002");
            int excepciones = entorno.Movil.Excepciones.Count;

            string pantalla = entorno.Orden($"push {{\"title\":\"OT\",\"body\":\"OT 7002\",\"additionalData\":{datos}}}");

            long idSesion = entorno.Estado.Sesiones.Single().Id;
            lock (entorno.Estado)
                Assert.Equal(bloqueada, ot["idAppSesionBloq"]?.GetValue<long>() == idSesion);
            Assert.Equal(recargada, Insignia(pantalla) == NoLeidas(entorno));
            Assert.Equal(excepciones, entorno.Movil.Excepciones.Count);
        }
    }

    /// <summary>The unread count the main screen's bell shows (as the toolbar item's text), or null when none.</summary>
    private static int? Insignia(string pantalla)
    {
        var m = Regex.Match(pantalla, @"^barra: .*?\[(\d+)\]", RegexOptions.Multiline);
        return m.Success ? int.Parse(m.Groups[1].Value) : null;
    }

    private static void Notificar(Entorno entorno, string mensaje)
    {
        lock (entorno.Estado)
            entorno.Estado.Notificar(1, "Aviso", mensaje);
    }

    private static int NoLeidas(Entorno entorno)
    {
        lock (entorno.Estado)
            return entorno.Estado.Notificaciones.Count(n => (long)n["idUsuario"]! == 1 && n["fechaRecibidaNotificacion"] == null);
    }

    private static JsonObject Notificacion(Entorno entorno, long id)
    {
        lock (entorno.Estado)
            return entorno.Estado.Notificaciones.Single(n => (long)n["idNotificacion"]! == id);
    }

    /// <summary>The value once it is there (work the app leaves running, such as a receipt), or null after a few seconds.</summary>
    private static T Esperar<T>(Func<T> valor) where T : class
    {
        for (int i = 0; i < 50 && valor() == null; i++)
            Thread.Sleep(100);
        return valor();
    }
}
