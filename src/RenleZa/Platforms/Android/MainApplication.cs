/*
 * Android application class whose only job is to let MauiProgram.CreateMauiApp build the shared
 * MAUI app.
 */
using Android.App;
using Android.Content;
using RenleZa;
using Microsoft.Maui;
using Microsoft.Maui.Hosting;
using System;

namespace RenleZa.Platforms.Android
{
    [global::Android.App.Application]
    public class MainApplication : MauiApplication
    {
        /// <summary>
        /// The Android runtime supplies the handle and ownership, which go unchanged to
        /// MauiApplication.
        /// </summary>
        public MainApplication(IntPtr handle, global::Android.Runtime.JniHandleOwnership ownership)
            : base(handle, ownership)
        {
        }

        protected override MauiApp CreateMauiApp() => MauiProgram.CreateMauiApp();
    }
}
