/*
 * Makes every label drawn by this renderer selectable on Android. The user can then highlight and
 * copy its text.
 */
using Android.Content;
using RenleZa.Presentacion.Controles;
using Android.Views;
using Microsoft.Maui.Controls.Compatibility.Platform.Android;
using Microsoft.Maui.Controls.Platform;
using RenleZa.Presentacion.Recursos;

namespace RenleZa
{
    internal class SelectableLabelRendererAndroid : LabelRenderer
    {
        public SelectableLabelRendererAndroid(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Microsoft.Maui.Controls.Label> e)
        {
            base.OnElementChanged(e);
            // Control is the native text view, created in the base call, so this line must come
            // after it.
            Control.SetTextIsSelectable(true);
        }

    }
}
