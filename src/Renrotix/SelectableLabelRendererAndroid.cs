/*
 * Android label renderer that makes label text selectable by the user.
 */
using Android.Content;
using Microsoft.Maui.Controls.Compatibility.Platform.Android;
using Microsoft.Maui.Controls.Platform;

namespace Renrotix;

class SelectableLabelRendererAndroid : LabelRenderer
{
    public SelectableLabelRendererAndroid(Context context) : base(context)
    {
    }

    protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
    {
        base.OnElementChanged(e);
        // Runs after the base call, which sets up Control.
        Control.SetTextIsSelectable(true);
    }
}
