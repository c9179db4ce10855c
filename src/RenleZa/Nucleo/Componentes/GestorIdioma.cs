using System.Globalization;
using RenleZa.Nucleo.Implementaciones;

namespace RenleZa.Nucleo.Componentes
{
    public static class GestorIdioma
    {

        // Constantes que identifican las traducciones válidas de la app
        public const string IDIOMA_ES = "es";
        public const string IDIOMA_CA = "ca";
        public const string IDIOMA_EN = "en";
        /// <summary>
        /// There is no Portuguese entry in CULTURAS_SOPORTADAS, so a "pt" device falls back to
        /// CulturaPorDefecto.
        /// </summary>
        public const string IDIOMA_PT = "pt";
        public const string IDIOMA_IT = "it";
        public const string IDIOMA_FR = "fr";

        // Retorna el idioma por defecto de la aplicacion
        public static CultureInfo CulturaPorDefecto
        {
            // Every access builds a new CultureInfo, so cultures must be compared by Name, not by
            // reference.
            get { return CultureInfo_es_ES; }
        }

        // Obtiene el objeto CultureInfo correspondiente a la cultura soportada por la app (es_ES)
        public static System.Globalization.CultureInfo CultureInfo_es_ES
        {
            // Retorna objeto cultura es_ES
            get
            {
                return new System.Globalization.CultureInfo("es-ES");
            }
        }

        // Obtiene el objeto CultureInfo correspondiente a la cultura soportada por la app (ca_ES)
        public static System.Globalization.CultureInfo CultureInfo_ca_ES
        {
            // Retorna objeto cultura ca_ES
            get
            {
                return new System.Globalization.CultureInfo("ca-ES");
            }
        }

        // Obtiene el objeto CultureInfo correspondiente a la cultura soportada por la app (en_GB)
        public static System.Globalization.CultureInfo CultureInfo_en_GB
        {
            // Retorna objeto cultura en_GB
            get
            {
                return new System.Globalization.CultureInfo("en-GB");
            }
        }

        // Obtiene el objeto CultureInfo correspondiente a la cultura soportada por la app (it_IT)
        public static System.Globalization.CultureInfo CultureInfo_it_it
        {
            // Retorna objeto cultura it_IT
            get
            {
                // CultureInfo normalises this name to "it-IT", so the exact Name comparison in
                // ObtenerCulturaAppValida still matches devices set to "it-IT".
                return new System.Globalization.CultureInfo("it-it");
            }
        }

        // Obtiene el objeto CultureInfo correspondiente a la cultura soportada por la app (fr_FR)
        public static System.Globalization.CultureInfo CultureInfo_fr_FR
        {
            // Retorna objeto cultura fr_FR
            get
            {
                return new System.Globalization.CultureInfo("fr-FR");
            }
        }

        // Array con todas las culturas soportadas por la app

        public static readonly CultureInfo[] CULTURAS_SOPORTADAS = {
            CultureInfo_es_ES,
            CultureInfo_ca_ES,
            CultureInfo_en_GB,
            CultureInfo_it_it,
            CultureInfo_fr_FR
        };

        // Almacena el idioma seleccionado por la app (traducción y formateo en la culturaIndicada)
        public static void GuardarIdiomaApp(CultureInfo ci)
        {
            Localize.SetCultureInfo(ci);
        }

        // Recupera el idioma que tiene la app almacenado
        public static CultureInfo ObtenerIdiomaApp()
        {
           // This returns the calling thread's current culture rather than a separately stored
           // value.
           return CultureInfo.CurrentCulture;
        }

        // A partir del idioma del dispositivo, carga el idioma en la app
        public static void CargarIdiomaApp()
        {
            // This applies the device culture when it is supported, and otherwise falls back to
            // es-ES.
            GuardarIdiomaApp(ObtenerCulturaAppValida());
        }

        //Comprueba si la cultura recuperada del dispositivo es una cultura soportada por la app. En caso contrario obtiene
        //la cultura por defecto
        public static CultureInfo ObtenerCulturaAppValida()
        {
            // Recuperar la cultura del usuario en el dispositivo
            var culturaDispositivo = CultureInfo.CurrentCulture;

            // Comprobar que la cultura del dispositivo es soportada por la app
            var culturaIdioma = CULTURAS_SOPORTADAS.FirstOrDefault(c => c.Name.Equals(culturaDispositivo.Name));

            if (culturaIdioma == null)
            {
                // Second pass by language only, e.g. "es-MX" matches "es-ES" and "en-US" matches
                // "en-GB". Contains is case-sensitive, so a lowercase code does not match an
                // uppercase region part. The first match in array order wins.
                culturaIdioma = CULTURAS_SOPORTADAS.FirstOrDefault(c => c.Name.Contains(culturaDispositivo.TwoLetterISOLanguageName));
            }

            // Si la cultura del dispositivo no es soportada por la app obtenemos la cultura por defecto
            if (culturaIdioma == null)
            {
                culturaIdioma = GestorIdioma.CulturaPorDefecto;
            }

            return culturaIdioma;
        }

    }
}
