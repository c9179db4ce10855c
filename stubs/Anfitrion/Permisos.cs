// Stands in for the Android host where MAUI Essentials has no hook on plain net10.0: the user allows every
// runtime permission the app checks or requests, and a file handed in (FileResult) opens from its path.
using HarmonyLib;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Storage;

namespace Anfitrion;

static class Permisos
{
    static readonly Harmony harmony = new("Anfitrion.Permisos");

    /// <summary>Patches Essentials once, however many times the platform is installed.</summary>
    public static void Instalar()
    {
        if (Harmony.HasAnyPatches(harmony.Id))
            return;
        var concedido = new HarmonyMethod(typeof(Permisos), nameof(Concedido));
        harmony.Patch(AccessTools.Method(typeof(Permissions.BasePlatformPermission), nameof(Permissions.BasePermission.CheckStatusAsync)), concedido);
        harmony.Patch(AccessTools.Method(typeof(Permissions.BasePlatformPermission), nameof(Permissions.BasePermission.RequestAsync)), concedido);
        harmony.Patch(AccessTools.Method(typeof(FileBase), "PlatformOpenReadAsync"), new HarmonyMethod(typeof(Permisos), nameof(Abrir)));
    }

    static bool Concedido(ref Task<PermissionStatus> __result)
    {
        __result = Task.FromResult(PermissionStatus.Granted);
        return false;
    }

    static bool Abrir(FileBase __instance, ref Task<Stream> __result)
    {
        __result = Task.FromResult<Stream>(File.OpenRead(__instance.FullPath));
        return false;
    }
}
