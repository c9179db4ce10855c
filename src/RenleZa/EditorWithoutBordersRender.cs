/*
 * Editor handler mapped to EditorWithoutBorders in MauiProgram and also registered with the
 * dependency service. It removes the native multi-line text field's default background so the
 * editor draws without its underline.
 */
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.Core.Widget;
using Controls.UserDialogs.Maui;
using RenleZa.Presentacion.Controles;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Compatibility.Platform.Android;
using Microsoft.Maui.Controls.Platform;
using Microsoft.Maui.Handlers;
using Microsoft.Maui.Platform;

[assembly: Dependency(typeof(RenleZa.EditorWithoutBordersRender))]
namespace RenleZa
{
    using global::Android.Content;
    using global::Android.Graphics;
    using global::Android.Graphics.Drawables;
    using global::Android.Views;
    using global::Android.Widget;
    using global::Microsoft.Maui.Controls;
    using global::Microsoft.Maui.Controls.Platform;
    using global::Microsoft.Maui.Graphics;
    using global::Microsoft.Maui.Handlers;
    using Controls=Microsoft.Maui.Controls;

    public class EditorWithoutBordersRender : EditorHandler
    {
        protected override AppCompatEditText CreatePlatformView()
        {
            var platformView = base.CreatePlatformView();
            
            // Setting Background to null removes the platform underline. It also removes the
            // background's built-in padding. The change is applied once, at creation, and any
            // later background mapping can replace it.
            platformView.Background = null;
            return platformView;
        }
    }
}
