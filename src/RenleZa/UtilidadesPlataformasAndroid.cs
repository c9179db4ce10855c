/*
 * Returns folder paths in the app's own external files area: its Downloads subfolder, or the
 * area's root. Each folder is created if it does not exist yet.
 */
using RenleZa.Nucleo.Implementaciones;
using System;
using System.IO;
using Android.App;
using Android.OS;
using Java.IO;

namespace RenleZa
{
    internal class UtilidadesPlataformasAndroid : IUtilidadesPlataformas
    {
        public string ObtenerPathDescargas()
        {
            // GetExternalFilesDir returns an app-specific folder, so no storage permission is
            // needed to write there.
            var directorioBase = Android.App.Application.Context.GetExternalFilesDir(Android.OS.Environment.DirectoryDownloads);
            if (!Directory.Exists(directorioBase.AbsolutePath))
            {
                Directory.CreateDirectory(directorioBase.AbsolutePath);
            }
            return directorioBase.AbsolutePath;
        }

        public string ObtenerPathPublico()
        {
            // Passing null selects the root of the app's external files directory rather than a
            // typed subfolder.
            var directorioBase = Android.App.Application.Context.GetExternalFilesDir(null);
            if (!Directory.Exists(directorioBase.AbsolutePath))
            {
                Directory.CreateDirectory(directorioBase.AbsolutePath);
            }
            return directorioBase.AbsolutePath;
        }
    }
}
