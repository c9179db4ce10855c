/*
 * Entry handler mapped to EntryWithoutBorders in MauiProgram and also registered with the
 * dependency service. It creates the usual native text field but with no background drawable, so
 * no underline is drawn.
 */
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.Core.Widget;
using Controls.UserDialogs.Maui;
using RenleZa.Presentacion.Controles;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Handlers;
using Microsoft.Maui.Controls.Compatibility.Platform.Android;
using Microsoft.Maui.Controls.Platform;
using Microsoft.Maui.Platform;

[assembly: Dependency(typeof(RenleZa.EntryWithoutBordersRender))]
namespace RenleZa
{
    using global::Android.Content;
    using global::Android.Graphics;
    using global::Android.Graphics.Drawables;
    using global::Android.Views;
    using global::Android.Widget;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Handlers;
using Controls=Microsoft.Maui.Controls;

    public class EntryWithoutBordersRender : EntryHandler
    {
        protected override AppCompatEditText CreatePlatformView()
        {
            var platformView = base.CreatePlatformView();
            
            // Only the background is cleared, at creation. Text, colours and the other mappings
            // still come from EntryHandler.
            platformView.Background = null;
            return platformView;
        }
    }
}
