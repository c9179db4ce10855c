/*
 * Builds the native Android picker as usual, then drops its default background drawable so the
 * control is drawn without a border.
 */
using Android.Graphics.Drawables;
using RenleZa;
using Microsoft.Maui.Handlers;
using Microsoft.Maui.Platform;

using Microsoft.Maui.Controls.Platform;

using Android.Content;


namespace RenleZa
{
    public class PickerWithoutBordersRenderer : PickerHandler
    {
        protected override MauiPicker CreatePlatformView()
        {
            var picker = base.CreatePlatformView();
            picker.Background = null;
            return picker;
        }
    }
}
