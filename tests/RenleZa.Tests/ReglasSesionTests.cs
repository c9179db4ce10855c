/*
 * Checks the sign-in rules without any UI: how typed text becomes a server address, how dotted
 * server versions compare, how the encrypted session token is stored and read back depending on
 * the server version, and which culture the app picks for each device culture. The constructor
 * installs the platform into its own temporary folder and then puts back HOME, TMPDIR and
 * XDG_CONFIG_HOME. Dispose puts back the app language and removes that folder.
 */
using System.Globalization;
using System.Text;
using Anfitrion;
using RenleZa.Nucleo;
using RenleZa.Nucleo.Componentes;
using RenleZa.Nucleo.Utilidades;
using RenleZa.Recursos.Diccionario;
using Xunit;

namespace RenleZa.Tests;

/// <summary>Rules the sign-in rests on: server address, server version, session token, UI language.</summary>
public class ReglasSesionTests : IDisposable
{
    /// <summary>
    /// xUnit builds a new instance for each test case, so each case gets its own folder.
    /// </summary>
    private readonly string carpeta;
    /// <summary>
    /// Captured when the instance is built, before a test replaces CurrentCulture, so Dispose can
    /// restore the original language.
    /// </summary>
    private readonly CultureInfo cultura = CultureInfo.CurrentCulture;

    /// <summary>The settings live in the host's preferences; the process's folders stay as they were.</summary>
    public ReglasSesionTests()
    {
        // These values are read before Plataforma.Instalar and written back after it; a variable
        // that was unset comes back as null, and setting null removes it again.
        string[] variables = ["HOME", "TMPDIR", "XDG_CONFIG_HOME"];
        var valores = variables.Select(Environment.GetEnvironmentVariable).ToArray();
        // The "N" format gives 32 hex digits with no hyphens, so the folder name is unique and
        // path-friendly.
        carpeta = Path.Combine(Path.GetTempPath(), "renleza-reglas-" + Guid.NewGuid().ToString("N"));
        Plataforma.Instalar(carpeta);
        for (int i = 0; i < variables.Length; i++)
            Environment.SetEnvironmentVariable(variables[i], valores[i]);
    }

    public void Dispose()
    {
        // Runs even when a test fails, so a culture set by one case does not leak into the next.
        GestorIdioma.GuardarIdiomaApp(cultura);
        // Only IOException is swallowed, so a locked file does not fail the test; other exceptions
        // still propagate.
        try { Directory.Delete(carpeta, true); } catch (IOException) { }
    }

    /// <summary>
    /// Bare names are appended to the default server path, with inner spaces removed as well ("tal
    /// delio" becomes taldelio). Dotted hosts get an https prefix. A given scheme is kept as
    /// written, even in upper case. Blank input gives null.
    /// </summary>
    [Theory]
    [InlineData("taldelio", "https://servidor.example/taldelio")]
    [InlineData(" tal delio ", "https://servidor.example/taldelio")]
    [InlineData("cliente.servidor.example.com", "https://cliente.servidor.example.com")]
    [InlineData("http://127.0.0.1:5101/taldelio", "http://127.0.0.1:5101/taldelio")]
    [InlineData("HTTPS://beta.servidor.example", "HTTPS://beta.servidor.example")]
    [InlineData("  ", null)]
    public void La_direccion_del_servidor_se_forma_desde_lo_escrito(string escrito, string url)
    {
        Assert.Equal(url, UtilidadesLogin.FormatearUrlAplicacion(escrito));
    }

    /// <summary>
    /// With dots removed, "12.6.01.09.09" becomes 126010909, which is below 126020000, so the
    /// result is false. Equal versions count as greater-or-equal. A null current version is false.
    /// </summary>
    [Theory]
    [InlineData("12.6.06.00.00", "12.6.00.00.00", true)]
    [InlineData("12.6.02.00.00", "12.6.02.00.00", true)]
    [InlineData("12.6.01.09.09", "12.6.02.00.00", false)]
    [InlineData("12.5.09.00.00", "12.6.00.00.00", false)]
    [InlineData(null, "12.6.00.00.00", false)]
    public void La_version_del_servidor_se_compara_sin_puntos(string actual, string minima, bool mayorIgual)
    {
        Assert.Equal(mayorIgual, UtilidadesSeguridad.ComprobarVersionRenrotixMayorIgual(actual, minima));
    }

    [Theory]
    [InlineData("12.6.06.00.00", true)]
    [InlineData("12.5.09.00.00", false)]
    public void El_token_cifrado_vuelve_con_prefijo_desde_la_12_6_y_en_base64_antes(string versionServidor, bool conPrefijo)
    {
        // Round trip first: decrypting the encrypted text must give back the plain "100001 1
        // A1B2C3".
        Encriptador.Encriptar("100001 1 A1B2C3", out string token);
        Encriptador.Desencriptar(token, out string texto);
        Assert.Equal("100001 1 A1B2C3", texto);

        Ajustes.VersionRenrotix = versionServidor;
        Ajustes.TokenSesion = token;
        // 12.6.06 reaches 12.6, so the read value is "Renrotix " plus the token. With 12.5.09 it
        // is the Base64 of the token's UTF-8 bytes.
        string esperado = conPrefijo ? "Renrotix " + token : Convert.ToBase64String(Encoding.UTF8.GetBytes(token));
        Assert.Equal(esperado, Ajustes.TokenSesion);
        // A second read returns the same value, so reading does not rewrap what is stored.
        Assert.Equal(esperado, Ajustes.TokenSesion);
        // The ids come from the encrypted token: the session id is the first space-separated field
        // of the plain text, and the user id is the second.
        Assert.Equal("100001", UtilidadesSeguridad.ObtenerIdSesionToken(token));
        Assert.Equal("1", UtilidadesSeguridad.ObtenerIdUsuarioToken(token));
    }

    /// <summary>The English and Catalan dictionaries carry no texts, so every culture gets the Spanish one.</summary>
    [Theory]
    [InlineData("es-ES", "es-ES")]
    [InlineData("es-MX", "es-ES")]
    [InlineData("en-US", "en-GB")]
    [InlineData("ca-ES", "ca-ES")]
    [InlineData("de-DE", "es-ES")]
    public void Los_textos_siguen_la_cultura_del_dispositivo_soportada(string dispositivo, string app)
    {
        // es-MX falls back to es-ES, en-US maps to en-GB, ca-ES is kept, and de-DE falls back to
        // es-ES.
        CultureInfo.CurrentCulture = new CultureInfo(dispositivo);
        GestorIdioma.CargarIdiomaApp();
        Assert.Equal(app, Ajustes.Cultura.Name);
        Assert.Equal("Entrar", Traductor.Traducir("login.entrar"));
        Assert.Equal("Introduzca un servidor.", Traductor.Traducir("login.campoServidorVacio"));
    }
}
