using RenleZa.Nucleo.Componentes;
using RenleZa.Nucleo.Implementaciones;
using RenleZa.Recursos.Diccionario;
using System;
using Java.Util;

namespace RenleZa
{
    public class LocalizeAndroid: ILocalize
    {
        /// <summary>
        /// Tries the full device tag, then the language code alone, then falls back to the app's
        /// Spanish (Spain) culture.
        /// </summary>
        public System.Globalization.CultureInfo GetDefaultCultureInfo()
        {
            //Must follow the format language-country ex: en-US
            String androidLanguage;
            // Java writes locales as "en_US", while .NET expects "en-US".
            androidLanguage = Java.Util.Locale.Default.ToString().Replace("_", "-");
            var netLanguage = AndroidToDotnetLanguage(androidLanguage);
            System.Globalization.CultureInfo result = null;
            try
            {
                result = new System.Globalization.CultureInfo(netLanguage);
            }
            catch (System.Globalization.CultureNotFoundException)
            {
                try
                {
                    // Reached when .NET has no culture for the full tag. The language code alone
                    // is tried next.
                    result = new System.Globalization.CultureInfo(ToDotnetFallbackLanguage(new PlatformCulture(netLanguage)));
                }
                catch (System.Globalization.CultureNotFoundException)
                {
                    // Last resort, so this method never returns null.
                    result = GestorIdioma.CultureInfo_es_ES;
                }
            }
            return result;
        }

        /// <summary>
        /// Maps Android tags that .NET names differently. Any other tag passes through unchanged.
        /// </summary>
        private String AndroidToDotnetLanguage(String androidLanguage)
        {
            var netLanguage = androidLanguage;
            //certain languages need to be converted to CultureInfo equivalent
            switch (androidLanguage)
            {
                case "ms-BN":
                case "ms-MY":
                case "ms-SG":
                    // All three regional variants collapse to the neutral culture "ms".
                    netLanguage = "ms"; // "Malaysian (Bahasa Melayu)-Malaysia/Brunei/Singapore" not supported .NET culture
                    break;
                case "in-ID":
                    netLanguage = "id-ID"; // "Indonesian (Indonesia)" has different code in  .NET
                    break;
                case "gsw-CH":
                    netLanguage = "de-CH"; // equivalent to German (Switzerland) for this app
                    break;
            }

            return netLanguage;
        }

        /// <summary>
        /// Example: "gsw" becomes "de-CH". Any other language code, such as "en", is returned as
        /// is.
        /// </summary>
        private String ToDotnetFallbackLanguage(PlatformCulture platCulture)
        {
            var netLanguage = platCulture.LanguageCode; // use the first part of the identifier (two chars, usually);

            switch (platCulture.LanguageCode)
            {
                case "gsw":
                    netLanguage = "de-CH"; // equivalent to German (Switzerland) for this app
                    break;
            }

            return netLanguage;
        }
    }
}
