/*
 * WebView client tied to the custom web view renderer. It overrides SSL error handling but only
 * forwards to the base implementation.
 */
using Android.Graphics;
using Android.Webkit;
using Android.Util;
using Microsoft.Maui.Controls.Compatibility.Platform.Android;

namespace RenleZa
{
    public class JavascriptWebViewClient : FormsWebViewClient
    {
        public JavascriptWebViewClient(CustomWebViewRendererAndroid renderer) : base(renderer)
        {
        }

        public override void OnReceivedSslError(global::Android.Webkit.WebView view, global::Android.Webkit.SslErrorHandler handler, global::Android.Net.Http.SslError error)
        {
            // Forwarding to base keeps the base client's handling of certificate errors unchanged.
            base.OnReceivedSslError(view, handler, error);
        }
    }
}
