/*
 * Legacy renderer registered for CustomWebView. It adds no behaviour of its own and passes the
 * context straight to WebViewRenderer.
 */
using Android.Content;
using Android.Graphics;
using Android.Webkit;
using RenleZa.Presentacion.Controles;
using RenleZa.Recursos.Estilos;
using RenleZa.Recursos.Traducciones;
using Java.Lang;
using Microsoft.Maui.Controls.Compatibility.Platform.Android;
using Microsoft.Maui.Controls.Platform;
using Microsoft.Maui.Platform;

[assembly:ExportRenderer(typeof(CustomWebView), typeof(RenleZa.CustomWebViewRendererAndroid))]
namespace RenleZa
{
    public class CustomWebViewRendererAndroid:WebViewRenderer
    {
        public CustomWebViewRendererAndroid(Context context) : base(context)
        {
        }
    }
}
