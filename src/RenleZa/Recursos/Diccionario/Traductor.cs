namespace RenleZa.Recursos.Diccionario
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Reflection;
    using System.Resources;
    using RenleZa.Nucleo;
    using RenleZa.Nucleo.Utilidades;
    using Microsoft.Maui.Controls;
    using Microsoft.Maui.Controls.Xaml;

    /// <summary>
    /// Clase encargada de traducir claves en inglés/castellano para entender mejor qué se quiere mostrar al qusuario.
    /// Es necesario declarar su espacio de nombres en los XAML de las páginas a las que queremos traducir sus tags.
    /// <code>xmlns:Diccionario="clr-namespace:RenleZa.Recursos.Diccionario"</code>
    /// Usaremos la extensión de marcado para aplicar la traducción <code>"{Diccionario:Traductor clave}"</code>
    /// </summary>
    [ContentProperty("Text")]
    public class Traductor : IMarkupExtension
    {
        public string Text { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            if (string.IsNullOrWhiteSpace(this.Text))
            {
                return "";
            }

            // The culture is read when the markup is evaluated, so a later language change does
            // not update text already shown.
            CultureInfo culture = Ajustes.Cultura;
            string tagTraducido = TraducirTag(this.Text, culture);
            if (tagTraducido == null)
            {
                // A missing key is shown as the key itself rather than empty.
                tagTraducido = this.Text;
            }

            return tagTraducido;
        }

        public static string Traducir(string key, params string[] parametros)
        {
            if (string.IsNullOrWhiteSpace(key))
            {
                return "";
            }

            CultureInfo culture = Ajustes.Cultura;
            string tagTraducido = TraducirTag(key, culture);
            if (tagTraducido == null)
            {
                tagTraducido = key;
            }

            if (parametros != null && parametros.Length > 0)
            {
                // A placeholder index beyond the parameters throws FormatException, as does a
                // literal brace in the text. For example, "{1}" with one parameter throws, while
                // "Error {0}" with "42" gives "Error 42".
                tagTraducido = string.Format(tagTraducido, parametros);
            }

            return tagTraducido;
        }

        /// <summary>
        /// Lista de todos los archivos de recursos (.resx) que contienen la palabra 'Diccionario' en el nombre del archivo.
        /// </summary>
        private static readonly List<Lazy<ResourceManager>> resourcesManagerList = AppDomain.CurrentDomain.GetAssemblies()
            .Select((Assembly a) => (
                a,
                a.GetManifestResourceNames().Where((string rn) => rn.Contains("Diccionario")
                    && UtilidadesArchivos.ObtenerExtension(rn).Equals("resources"))
            ))
            .Where(rna => rna.Item2.Any())
            .SelectMany(rna => rna.Item2.Select((string rn) => (rn, rna.a)))
            .OrderByDescending((rna) => rna.rn)
            .Select(rna => new Lazy<ResourceManager>(() =>
                new ResourceManager(UtilidadesArchivos.ObtenerNombreSinExtension(rna.rn), rna.a)))
            .ToList();

        /// <summary>
        /// Obtiene la traducción de un tag (o clave)
        /// </summary>
        /// <param name="key">El tag (o clave) que se quiere traducir</param>
        /// <param name="ci">El idioma en el que se quiere obtener la traducción</param>
        /// <returns>Valor traducido del tag (o clave) al idioma determinado por ci.</returns>
        private static string TraducirTag(string key, CultureInfo ci)
        {
            if (resourcesManagerList == null || resourcesManagerList.Count < 1)
            {
                return null;
            }

            string tagTraducido = null;
            // Managers are tried in descending order of resource name and the first non-null text
            // wins, so a key in several dictionaries resolves to the one whose name sorts last.
            // Any exception ends the search with null, and later managers are not tried.
            foreach (Lazy<ResourceManager> rMans in resourcesManagerList)
            {
                try
                {
                    // Each ResourceManager is created on its first use here, not when the list is
                    // built.
                    tagTraducido = rMans.Value.GetString(key, ci);
                }
                catch (MissingManifestResourceException)
                {
                    return null;
                }
                catch (Exception)
                {
                    return null;
                }

                if (tagTraducido != null)
                {
                    return tagTraducido;
                }
            }

            // Null here means no dictionary had the key.
            return tagTraducido;
        }
        
        /// <summary>
        /// Sustituye en los tags (o claves) los parámetros. esto es para poder usar {0}, {1}, ...
        /// en los tags (o claves) que requieran parámetros.
        /// </summary>
        /// <param name="tagTraducido">El tag con sus traducciones</param>
        /// <param name="parametros">Parámetros que se sustituyen en el tag</param>
        /// <returns>El tag con los parámetros sustituidos</returns>
        private static string SubstituirParametros(string tagTraducido, string[] parametros)
        {
            string tagTraducidoSinParams = tagTraducido;
            if (tagTraducidoSinParams != null && parametros != null && parametros.Length > 0)
            {
                for (int i = 0; i < parametros.Length; i++)
                {
                    if (parametros[i] == null)
                    {
                        // A null parameter removes its placeholder, so "{0} de {1}" with ["3",
                        // null] gives "3 de ". Replacements run in order, so a "{1}" inside the
                        // first parameter is replaced too.
                        tagTraducidoSinParams = tagTraducidoSinParams.Replace("{" + i + "}", "");
                    }
                    else
                    {
                        tagTraducidoSinParams = tagTraducidoSinParams.Replace("{" + i + "}", parametros[i]);
                    }
                }
            }

            return tagTraducidoSinParams;
        }
    }
}
