/*
 * Backs an about screen: it shows text built once from Ajustes when the view model is created,
 * offers a test-mode switch that writes straight through to Ajustes, and provides commands to open
 * the privacy policy link, clear the cache and open the app's store page. AbrirTiendaApp guards
 * OpenAppInStore with the base class's click flag. OpenAppInStore is static, so the base class's
 * exception handling can also call it when a forced update is needed.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using RenleZa.Negocio.Servicio;
using RenleZa.Nucleo;
using RenleZa.Nucleo.Elementos;
using RenleZa.Nucleo.Utilidades;
using RenleZa.Persistencia;
using RenleZa.Recursos.Diccionario;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;

namespace RenleZa.Presentacion.ModeloVista;

public class AcercaDeModeloVista : BaseModeloVista
{
    public bool ModoDebug { get; }

    /// <summary>
    /// Test mode can only be offered while no session token is stored.
    /// </summary>
    public bool MostrarModoPruebas => Ajustes.TokenSesion == null;

    public bool ModoPruebas
    {
        get => Ajustes.ModoPruebas;
        set => Ajustes.ModoPruebas = value;
    }

    /// <summary>
    /// Each read of one of these command properties builds a new command instance.
    /// </summary>
    public ICommand TextoPoliticaPrivacidad_TappedCommand => new Command(TextoPoliticaPrivacidad_Tapped);

    public IAsyncCommand AbrirTiendaAppCommand => new AsyncCommand(AbrirTiendaApp);
    
    public ICommand EliminarCacheCommand => new Command(EliminarCache);

    public void TextoPoliticaPrivacidad_Tapped()
    {
        Launcher.OpenAsync(new System.Uri(Ajustes.EnlacePoliticaPrivacidadApp));
    }
    
    private void EliminarCache()
    {
        Cache.EliminarTodo();
        UtilidadesDialogos.Alerta("Cache eliminada");
    }

    public async Task AbrirTiendaApp()
    {
        // The base class click flag stops a second tap from starting another store launch while
        // the first is still pending. The finally block restores the flag even when the launch
        // throws.
        if (CanClick())
        {
            try
            {
                DisableClick();
                await OpenAppInStore();
            }
            catch (Exception exc)
            {
                await TratarExcepcionAsync(exc, "Error al abrir popupTareaVista.");
            }
            finally
            {
                EnableClick();
            }
        }
    }

    public static async Task OpenAppInStore()
    {
        string url = string.Empty;
        // Every branch is chosen by its when guard. Any platform other than iOS or Android leaves
        // url empty, so nothing is launched.
        switch (DeviceInfo.Platform)
        {
            case var _ when DeviceInfo.Platform == DevicePlatform.iOS:
                url = "itms-apps://itunes.apple.com/app/id{com.RenrotixSystems.RenrotixSolicitudes}";
                break;
            case var _ when DeviceInfo.Platform == DevicePlatform.Android:
                url = "market://details?id=com.RenrotixSystems.RenrotixSolicitudes";
                break;
        }

        if (!string.IsNullOrEmpty(url))
        {
            await Launcher.OpenAsync(url);
        }
    }

    /// <summary>
    /// Evaluated once at construction. For example, identifier "S1", zone "UTC" and version "2"
    /// give "S1 (UTC)\nver. 2". A blank identifier gives null whatever the other two hold.
    /// </summary>
    public string Servidor { get; } = !string.IsNullOrWhiteSpace(Ajustes.IdentificadorServidor)
        ? Ajustes.IdentificadorServidor +
          (!string.IsNullOrWhiteSpace(Ajustes.ZonaHorariaServidor) ? " (" + Ajustes.ZonaHorariaServidor + ")" : "") +
          (!string.IsNullOrWhiteSpace(Ajustes.VersionRenrotix) ? "\nver. " + Ajustes.VersionRenrotix : "")
        : null;

    public string Usuario { get; } = !string.IsNullOrWhiteSpace(Ajustes.NombreUsuario)
        ? Ajustes.NombreUsuario + " (" + Ajustes.IdSesion + ")"
        : null;

    public string Idioma { get; } = Ajustes.Localizacion +
                                    (!string.IsNullOrWhiteSpace(Ajustes.ZonaHoraria)
                                        ? " (" + Ajustes.ZonaHoraria + ")"
                                        : "");

    public string Version { get; } = "ver. " + Ajustes.VersionApp;
}
