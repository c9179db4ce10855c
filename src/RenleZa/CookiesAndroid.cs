/*
 * Clears all WebView cookies and web storage, removing cookies both before and after the storage
 * wipe.
 */
using Android.Webkit;
using RenleZa.Nucleo.Implementaciones;
using Microsoft.Maui.Controls;

namespace RenleZa
{
    public class CookiesAndroid : ICookies
    {
        public void Clear()
        {
            var cookieManager = CookieManager.Instance;
            // A null callback means the removal runs without notifying anyone when it finishes.
            cookieManager.RemoveAllCookies(null);
            WebStorage.Instance.DeleteAllData();
            cookieManager.RemoveAllCookies(null);
        }
    }
}
