/*
 * Creates the base MAUI Android picker view, then removes its background drawable so the
 * platform's default border is not drawn.
 */
using Android.Views;
using Microsoft.Maui.Handlers;
using Microsoft.Maui.Platform;

namespace Renrotix;

public class PickerWithoutBordersRenderer : PickerHandler
{
    protected override MauiPicker CreatePlatformView()
    {
        MauiPicker nativePicker = base.CreatePlatformView();
        nativePicker.Background = null;
        return nativePicker;
    }
}
