/*
 * Decides which culture the app runs in and applies it. CargarIdiomaApp picks a supported culture
 * from the device's current culture through ObtenerCulturaAppValida and passes it to
 * Localize.SetCultureInfo. ObtenerIdiomaApp then reports the current culture. The supported list
 * holds five cultures, and es-ES is the fallback.
 */
using System;
using System.Globalization;
using System.Linq;
using Renrotix.Nucleo.Implementaciones;

namespace Renrotix.Nucleo.Componentes
{
    public static class GestorIdioma
    {
        public const string IDIOMA_ES = "es";
        public const string IDIOMA_CA = "ca";
        public const string IDIOMA_EN = "en";
        public const string IDIOMA_PT = "pt";
        public const string IDIOMA_IT = "it";
        public const string IDIOMA_FR = "fr";

        /// <summary>
        /// Order matters: the fallback search by language returns the first culture whose name
        /// contains the language code.
        /// </summary>
        public static readonly CultureInfo[] CULTURAS_SOPORTADAS = {
            CultureInfo_es_ES, //Cultura es_ES
            CultureInfo_ca_ES, //Cultura ca_ES
            CultureInfo_en_GB, //Cultura en_GB
            CultureInfo_it_it, //Cultura it_it
            CultureInfo_fr_FR, //Cultura fr_FR
        };

        public static CultureInfo CulturaPorDefecto
        {
            get { return CultureInfo_es_ES; }
        }

        /// <summary>
        /// Each getter builds a new CultureInfo on every call, so cultures are compared by Name
        /// rather than by reference.
        /// </summary>
        public static CultureInfo CultureInfo_es_ES
        {
            get
            {
                return new CultureInfo("es-ES");
            }
        }

        public static CultureInfo CultureInfo_ca_ES
        {
            get
            {
                return new CultureInfo("ca-ES");
            }
        }

        public static CultureInfo CultureInfo_en_GB
        {
            get
            {
                return new CultureInfo("en-GB");
            }
        }

        public static CultureInfo CultureInfo_it_it
        {
            get
            {
                return new CultureInfo("it-it");
            }
        }

        public static CultureInfo CultureInfo_fr_FR
        {
            get
            {
                return new CultureInfo("fr-FR");
            }
        }

        public static void GuardarIdiomaApp(CultureInfo ci)
        {
            Localize.SetCultureInfo(ci);
        }

        /// <summary>
        /// Reads CultureInfo.CurrentCulture directly, so it reflects GuardarIdiomaApp only as far
        /// as Localize.SetCultureInfo changes that value.
        /// </summary>
        public static CultureInfo ObtenerIdiomaApp()
        {
            return CultureInfo.CurrentCulture;
        }

        public static void CargarIdiomaApp()
        {
            GuardarIdiomaApp(ObtenerCulturaAppValida());
        }

        /// <summary>
        /// Looks for an exact name match first, e.g. device ca-ES returns ca-ES. It then searches
        /// by language, e.g. es-MX finds es-ES because that name contains "es". A language with no
        /// entry, e.g. de-DE, ends on CulturaPorDefecto.
        /// </summary>
        public static CultureInfo ObtenerCulturaAppValida()
        {
            CultureInfo culturaDispositivo = CultureInfo.CurrentCulture;
            CultureInfo culturaApp = CULTURAS_SOPORTADAS.FirstOrDefault(c => c.Name.Equals(culturaDispositivo.Name));

            if (culturaApp == null)
            {
                //Si no lo encontramos por nombre, intentamos encontrar por idioma
                culturaApp = CULTURAS_SOPORTADAS.FirstOrDefault(c => c.Name.Contains(culturaDispositivo.TwoLetterISOLanguageName));
            }

            //Si finalmente no se ha encontrado, usamos cultura por defecto
            if (culturaApp == null)
                culturaApp = CulturaPorDefecto;

            return culturaApp;
        }
    }
}
