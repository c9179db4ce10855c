/*
 * Legacy DatePicker renderer for DatePickerWithoutBorders. On attach it strips the native field's
 * background, zeroes margins and padding on both the control and the renderer, and right-aligns
 * the date text.
 */
using RenleZa;
using RenleZa.Presentacion.Controles;
using Microsoft.Maui.Controls.Compatibility.Platform.Android;
using Microsoft.Maui.Controls.Platform;

[assembly: ExportRenderer(typeof(DatePickerWithoutBorders), typeof(DatePickerWithoutBordersRendererAndroid))]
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

    public class DatePickerWithoutBordersRendererAndroid:DatePickerRenderer
    {
        public DatePickerWithoutBordersRendererAndroid(Context context):base(context) {}
        /// <summary>
        /// Empty static method. Calling it does nothing beyond loading the class.
        /// </summary>
        public static void Init() { }
        protected override void OnElementChanged(Microsoft.Maui.Controls.Platform.ElementChangedEventArgs<Microsoft.Maui.Controls.DatePicker> e)
        {
            base.OnElementChanged(e);
            // Runs when there was no previous element. This includes the first attach, when
            // Control is expected to exist.
            if (e.OldElement == null)
            {
                Control.Background = null;
                // The margin parameters are copied from the control's current layout parameters,
                // so its width and height settings carry over. Only the margins are reset.
                ViewGroup.MarginLayoutParams layoutParams = new ViewGroup.MarginLayoutParams(Control.LayoutParameters);
                layoutParams.SetMargins(0, 0, 0, 0);
                // The same parameters object is given to both the renderer view and the native
                // control, so both get zero margins.
                LayoutParameters = layoutParams;
                Control.LayoutParameters = layoutParams;
                Control.SetPadding(0, 0, 0, 0);
                // Right gravity aligns the displayed date to the end of the field.
                Control.Gravity = global::Android.Views.GravityFlags.Right;
                SetPadding(0, 0, 0, 0);
            }
        }
    }
}
