/*
 * Contract that supplies a default CultureInfo for localization.
 */
using System.Globalization;

namespace RenleZa.Nucleo.Implementaciones
{
    public interface ILocalize
    {
        CultureInfo GetDefaultCultureInfo();
    }
}
