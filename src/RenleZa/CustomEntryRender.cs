/*
 * Entry handler for CustomEntry, registered in MauiProgram. It replaces the native text field's
 * default background with a transparent rectangle outlined by a blue stroke.
 */
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using RenleZa.Presentacion.Controles;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Handlers;
using Microsoft.Maui.Controls.Compatibility.Platform.Android;
using Microsoft.Maui.Platform;

[assembly: ExportRenderer(typeof(CustomEntry), typeof(RenleZa.CustomEntryRender))]
namespace RenleZa
{
    public class CustomEntryRender : EntryHandler
    {
        protected override AppCompatEditText CreatePlatformView()
        {
            var platformView = base.CreatePlatformView();
            // The border is applied once, at view creation. Later property changes do not reapply
            // it.
            UpdateBottomBorder(platformView);
            return platformView;
        }

        private void UpdateBottomBorder(EditText editText)
        {
            // Clearing the background first drops the platform's default underline before the
            // custom drawable is set.
            editText.Background = null;
            var borderDrawable = new GradientDrawable();
            borderDrawable.SetShape(ShapeType.Rectangle);
            borderDrawable.SetColor(Android.Graphics.Color.Transparent.ToArgb());
            // GradientDrawable stroke widths are in pixels, so this line is 2 physical pixels at
            // every density. SetStroke outlines all four sides of the rectangle.
            borderDrawable.SetStroke(2, Colors.Blue.ToAndroid());
            editText.SetBackgroundDrawable(borderDrawable);
        }
    }
}
