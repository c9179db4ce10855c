/*
 * Sets both the formatting culture and the UI resource culture of the current thread to the given
 * culture.
 */
using System.Globalization;

namespace Renrotix.Nucleo.Implementaciones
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
