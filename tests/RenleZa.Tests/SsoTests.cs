using System.Net;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Xunit;

namespace RenleZa.Tests;

/// <summary>Single sign-on with the server's gestorLogin 8.</summary>
public class SsoTests
{
    /// <summary>With LOGINV2 the token goes to G2/login; without it the user name of the token goes to the old login.</summary>
    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public async Task La_web_de_acceso_lleva_a_la_pagina_principal_y_cerrar_sesion_sale_tambien_de_ella(bool loginV2)
    {
        using var entorno = new Entorno("--GestorLogin", "8");
        if (!loginV2)
        {
            var lista = (JsonArray)entorno.Estado.Datos["datosServidor"]!["listaTokenFuncionalidad"]!;
            lista.Remove(lista.First(n => (string)n == "LOGINV2"));
        }
        entorno.ApuntarAlServidor();
        entorno.Orden("interruptor Política de privacidad");
        string web = Regex.Match(entorno.Orden("pulsar Entrar"), @"\(web: (\S+);").Groups[1].Value;
        Assert.StartsWith($"{entorno.Url}/sso/protocol/openid-connect/auth?client_id=app-movil", web);

        Assert.Null(await EnviarFormulario(web, "ana", "mal"));
        Assert.Contains("(web: ", entorno.Orden($"navegar {web}"));

        string vuelta = await EnviarFormulario(web, "ana", "ana123");
        Assert.Contains("Mantenimiento", entorno.Orden($"navegar {vuelta}"));
        Assert.Contains(entorno.Estado.Sesiones, s => s.Abierta && s.Usuario.NombreUsuario == "ana");

        entorno.Orden("menu");
        Assert.Contains("== LoginVista ==", entorno.Orden("pulsar Cerrar Sesión"));
        Assert.Contains(entorno.Estado.CierresSso, c => c.EndsWith(" ana"));
    }

    /// <summary>Posts the sign-in form as the web view would and returns where the page sends it back (null if it does not).</summary>
    private static async Task<string> EnviarFormulario(string direccion, string usuario, string password)
    {
        using var cliente = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false });
        var respuesta = await cliente.PostAsync(direccion, new FormUrlEncodedContent(new Dictionary<string, string>
        {
            ["username"] = usuario, ["password"] = password
        }));
        return respuesta.StatusCode == HttpStatusCode.Redirect ? respuesta.Headers.Location?.OriginalString : null;
    }
}
