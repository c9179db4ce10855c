// Stands in for the Android host: what the device gives the packages the app uses (dialogs of the
// UserDialogs library, popups on screen, pushes that arrive, codes the camera reads).
using System.Text.Json;
using CommunityToolkit.Maui.Views;
using Controls.UserDialogs.Maui;
using Microsoft.Maui.Controls;
using OneSignalSDK.DotNet;
using OneSignalSDK.DotNet.Core.Notifications;
using ZXing.Net.Maui.Controls;

namespace Anfitrion;

public static class Complementos
{
    public static void Instalar() => UserDialogs.Instance = new DialogosUsuario();

    /// <summary>Open popups, newest last.</summary>
    public static IReadOnlyList<Popup> Popups() => Popup.Abiertos;

    /// <summary>Hardware back on a popup: closes the newest one when it may be dismissed.</summary>
    public static bool CerrarPopup()
    {
        var popup = Popup.Abiertos.LastOrDefault();
        if (popup == null)
            return false;
        if (popup.CanBeDismissedByTappingOutsideOfPopup)
            popup.Close(null);
        return true;
    }

    public static bool EsCamara(Element elemento) => elemento is CameraBarcodeReaderView;

    public static bool EntregarQr(Element camara, string codigo) => ((CameraBarcodeReaderView)camara).EntregarCodigo(codigo);

    /// <summary>
    /// A push arrives: JSON with title/body (or titulo/cuerpo) and additionalData (or datos); any other
    /// JSON object is the additional data itself. Returns what happened, in one line.
    /// </summary>
    public static string EntregarPush(string json)
    {
        JsonElement raiz;
        try { raiz = JsonDocument.Parse(json).RootElement; }
        catch (JsonException e) { return $"JSON no válido: {e.Message}"; }
        if (raiz.ValueKind != JsonValueKind.Object)
            return "La notificación es un objeto JSON.";
        string Texto(params string[] claves) => claves.Select(c => raiz.TryGetProperty(c, out var v) ? v.ToString() : null).FirstOrDefault(v => v != null);
        var datos = new[] { "additionalData", "datos" }.Select(c => raiz.TryGetProperty(c, out var v) ? v : (JsonElement?)null).FirstOrDefault(v => v != null);
        bool conSobre = datos != null || Texto("title", "titulo", "body", "cuerpo") != null;
        var notificacion = new DisplayableNotification
        {
            Title = Texto("title", "titulo"),
            Body = Texto("body", "cuerpo"),
            AdditionalData = (conSobre ? datos : raiz) is { ValueKind: JsonValueKind.Object } objeto
                ? objeto.EnumerateObject().ToDictionary(p => p.Name, p => Valor(p.Value))
                : new Dictionary<string, object>()
        };
        return OneSignal.Notifications.EntregarNotificacion(notificacion)
            ? null
            : "La notificación no llegó a la aplicación (notificaciones sin iniciar o sin consentimiento).";
    }

    static object Valor(JsonElement valor) => valor.ValueKind switch
    {
        JsonValueKind.String => valor.GetString(),
        JsonValueKind.Number => valor.TryGetInt64(out long entero) ? entero : valor.GetDouble(),
        JsonValueKind.True => true,
        JsonValueKind.False => false,
        JsonValueKind.Null => null,
        _ => valor.GetRawText()
    };

    /// <summary>The dialogs of the UserDialogs library, shown by the host: alerts and toasts printed, confirmations waiting for the answer.</summary>
    sealed class DialogosUsuario : IUserDialogs
    {
        public Task AlertAsync(string message, string title = null, string okText = null)
        {
            Alert(message, title, okText);
            return Task.CompletedTask;
        }

        public void Alert(string message, string title = null, string okText = null) =>
            Plataforma.Avisar($"[alerta] {(string.IsNullOrEmpty(title) ? "" : title + " - ")}{message}");

        public void ShowToast(string message) => Plataforma.Avisar($"[aviso] {message}");

        public Task<bool> ConfirmAsync(ConfirmConfig config) =>
            Dialogos.Confirmar("confirmación", config.Title, config.Message, config.OkText ?? "Aceptar", config.CancelText ?? "Cancelar");

        public IHudDialog Loading(string message = null, Action onCancel = null, bool show = true, MaskType? maskType = null) =>
            new Cargando(show ? Dialogos.MostrarCargando(message) : null);

        public void ShowLoading(string message = null, MaskType? maskType = null) => Dialogos.MostrarCargando(message);

        public void HideHud() => Dialogos.OcultarCargando();

        sealed class Cargando(IDisposable cierre) : IHudDialog
        {
            public void Dispose() => cierre?.Dispose();
        }
    }
}
