// Stands in for the Android host: the system dialogs (alerts, action sheets, prompts, file choosers) a page
// or a dialog library opens, kept until the user answers them on the console.
using System.Globalization;
using System.Reflection;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;

namespace Anfitrion;

/// <summary>A dialog waiting for the user's answer.</summary>
public sealed class Dialogo
{
    public string Tipo { get; init; }
    public string Titulo { get; init; }
    public string Mensaje { get; init; }
    public IReadOnlyList<string> Botones { get; init; } = [];
    /// <summary>Takes the user's answer; false when it does not fit the dialog (the dialog stays open).</summary>
    public Func<string, bool> Responder { get; init; }

    public override string ToString() =>
        $"{Tipo}: {string.Join(" - ", new[] { Titulo, Mensaje }.Where(t => !string.IsNullOrWhiteSpace(t)))}{string.Concat(Botones.Select(b => $"  [{b}]"))}";
}

public static class Dialogos
{
    static readonly List<Dialogo> abiertos = [];
    static readonly List<string> cargando = [];

    /// <summary>Open dialogs, newest last.</summary>
    public static IReadOnlyList<Dialogo> Abiertos { get { lock (abiertos) return abiertos.ToList(); } }
    /// <summary>Texts of the loading indicators open now.</summary>
    public static IReadOnlyList<string> Cargando { get { lock (cargando) return cargando.ToList(); } }

    public static void Abrir(Dialogo dialogo)
    {
        lock (abiertos) abiertos.Add(dialogo);
    }

    /// <summary>Answers the newest dialog; false when there is none or the answer does not fit.</summary>
    public static bool Responder(string respuesta)
    {
        Dialogo dialogo;
        lock (abiertos) dialogo = abiertos.LastOrDefault();
        if (dialogo == null || !dialogo.Responder(respuesta?.Trim() ?? ""))
            return false;
        lock (abiertos) abiertos.Remove(dialogo);
        return true;
    }

    public static void Limpiar()
    {
        lock (abiertos) abiertos.Clear();
        OcultarCargando();
    }

    public static IDisposable MostrarCargando(string texto)
    {
        texto = string.IsNullOrWhiteSpace(texto) ? "..." : texto;
        lock (cargando) cargando.Add(texto);
        return new Cierre(() => { lock (cargando) cargando.Remove(texto); });
    }

    public static void OcultarCargando()
    {
        lock (cargando) cargando.Clear();
    }

    sealed class Cierre(Action accion) : IDisposable
    {
        Action pendiente = accion;
        public void Dispose() => Interlocked.Exchange(ref pendiente, null)?.Invoke();
    }

    public static bool Iguales(string a, string b) =>
        string.Compare(a?.Trim(), b?.Trim(), CultureInfo.InvariantCulture, CompareOptions.IgnoreCase | CompareOptions.IgnoreNonSpace) == 0;

    public static bool EsSi(string respuesta) => new[] { "si", "s", "aceptar", "ok", "yes" }.Any(s => Iguales(respuesta, s));
    public static bool EsNo(string respuesta) => new[] { "no", "n", "cancelar" }.Any(s => Iguales(respuesta, s));

    /// <summary>A yes/no dialog: si/aceptar or the accept text answer true, no/cancelar or the cancel text false.</summary>
    public static Task<bool> Confirmar(string tipo, string titulo, string mensaje, string aceptar, string cancelar)
    {
        var resultado = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
        Abrir(new Dialogo
        {
            Tipo = tipo, Titulo = titulo, Mensaje = mensaje, Botones = [aceptar, cancelar],
            Responder = r => (EsSi(r) || Iguales(r, aceptar)) ? resultado.TrySetResult(true)
                : (EsNo(r) || Iguales(r, cancelar)) && resultado.TrySetResult(false)
        });
        return resultado.Task;
    }

    /// <summary>Asks for a file; answered with its path, or with `no` to cancel (null).</summary>
    public static Task<string> PedirArchivo(string que)
    {
        var resultado = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);
        Abrir(new Dialogo
        {
            Tipo = "archivo", Titulo = $"elegir {que}", Mensaje = "escriba: archivo <ruta>  (o: responder no)",
            Responder = r => EsNo(r) ? resultado.TrySetResult(null) : resultado.TrySetResult(r)
        });
        return resultado.Task;
    }

    /// <summary>Puts the window's alert manager in the host's hands, so DisplayAlert/ActionSheet/Prompt open dialogs here.</summary>
    internal static void InterceptarAlertas(Window ventana)
    {
        var propiedad = typeof(Window).GetProperty("AlertManager", BindingFlags.Instance | BindingFlags.NonPublic);
        var gestor = DispatchProxy.Create(propiedad.PropertyType, typeof(GestorAlertas));
        propiedad.SetValue(ventana, gestor);
    }

    /// <summary>Page dialogs only reach the alert manager once the page counts as shown on the platform.</summary>
    internal static void MarcarMostrada(Page pagina)
    {
        if (!pagina.IsPlatformEnabled)
            pagina.IsPlatformEnabled = true;
    }

    public class GestorAlertas : DispatchProxy
    {
        protected override object Invoke(MethodInfo metodo, object[] argumentos)
        {
            switch (argumentos?.Length > 1 ? argumentos[1] : null)
            {
                case AlertArguments alerta when alerta.Accept == null:
                    Plataforma.Avisar($"[alerta] {alerta.Title} - {alerta.Message}");
                    alerta.SetResult(false);
                    break;
                case AlertArguments alerta:
                    Confirmar("alerta", alerta.Title, alerta.Message, alerta.Accept, alerta.Cancel)
                        .ContinueWith(t => alerta.SetResult(t.Result));
                    break;
                case ActionSheetArguments hoja:
                    var botones = (hoja.Buttons ?? []).Prepend(hoja.Destruction).Append(hoja.Cancel).Where(b => b != null).ToList();
                    Abrir(new Dialogo
                    {
                        Tipo = "opciones", Titulo = hoja.Title, Botones = botones,
                        Responder = r =>
                        {
                            var elegido = botones.FirstOrDefault(b => Iguales(b, r)) ?? (EsNo(r) ? hoja.Cancel : null);
                            if (elegido == null && !EsNo(r))
                                return false;
                            hoja.SetResult(elegido);
                            return true;
                        }
                    });
                    break;
                case PromptArguments pregunta:
                    Abrir(new Dialogo
                    {
                        Tipo = "pregunta", Titulo = pregunta.Title,
                        Mensaje = $"{pregunta.Message} (responder <texto>{(pregunta.Placeholder != null ? $", p. ej. {pregunta.Placeholder}" : "")})",
                        Botones = [pregunta.Accept, pregunta.Cancel],
                        Responder = r =>
                        {
                            pregunta.SetResult(EsNo(r) || Iguales(r, pregunta.Cancel) ? null : r);
                            return true;
                        }
                    });
                    break;
            }
            return null;
        }
    }
}
