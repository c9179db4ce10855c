/*
 * A WebView subclass with no added members or behaviour.
 */
namespace RenleZa.Presentacion.Controles
{
	public class CustomWebView : WebView
	{
		public CustomWebView()
		{
		}
	}
}
