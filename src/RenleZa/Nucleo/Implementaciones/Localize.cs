/*
 * Sets one culture as both the formatting culture and the UI culture of the current thread.
 */
using System.Globalization;

namespace RenleZa.Nucleo.Implementaciones
{
    public class Localize
    {
        public static void SetCultureInfo(CultureInfo ci)
        {
            CultureInfo.CurrentCulture = ci;
            CultureInfo.CurrentUICulture = ci;
        }
    }
}
