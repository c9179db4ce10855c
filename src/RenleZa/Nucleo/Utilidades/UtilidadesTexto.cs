using System;
using System.Text.RegularExpressions;

namespace RenleZa.Nucleo.Utilidades
{
    /// <summary>
    /// Clase que contiene utilidades de manejo de los textos.
    /// </summary>
    public class UtilidadesTexto
    {
        /// <summary>
        /// Elimina emoji de un texto.
        /// </summary>
        /// <param name="text">Texto de entrada.</param>
        /// <returns>Texto sin emoji.</returns>
        public static string EliminarEmoticonos(string text)
        {
            string textoResultado = text;
            // Null and whitespace-only input is returned unchanged.
            if (textoResultado != null && !string.IsNullOrWhiteSpace(textoResultado))
            {
                // \p{Cs} removes UTF-16 surrogate units, which means every character outside the
                // Basic Multilingual Plane and not only emoji. For example, "a😀b" becomes "ab".
                textoResultado = Regex.Replace(textoResultado, @"\p{Cs}", string.Empty);
            }
            return textoResultado;
        }

        /// <summary>
        /// Elimina caracteres numéricos de un texto.
        /// </summary>
        /// <param name="text">Texto de entrada.</param>
        /// <returns>Texto sin carácteres numércios.</returns>
        public static string EliminarCaracteresNumericos(string text)
        {
            string textoResultado = text;
            if (textoResultado != null && !string.IsNullOrWhiteSpace(textoResultado))
            {
                // In .NET, \d matches any Unicode decimal digit, including non-ASCII digits.
                textoResultado = Regex.Replace(textoResultado, @"\d", string.Empty);
            }
            return textoResultado;
        }

        /// <summary>
        /// Elimina caracteres no numéricos de un texto.
        /// </summary>
        /// <param name="text">Texto de entrada.</param>
        /// <returns>Texto sin carácteres no numércios.</returns>
        public static string EliminarCaracteresNoNumericos(string text)
        {
            string textoResultado = text;

            if (textoResultado != null && !string.IsNullOrWhiteSpace(textoResultado))
            {
                // \D keeps only Unicode decimal digits. For example, "A-12 b3" becomes "123".
                textoResultado = Regex.Replace(textoResultado, @"\D", string.Empty);
            }
            return textoResultado;
        }



        /// <summary>
        /// Limpia los espacios de un texto. (Tab, blancos, saltos de líneas).
        /// </summary>
        /// <param name="s">Texto a limpiar de espacios.</param>
        /// <returns>Texto sin caracteres de espacio.</returns>
        public static string EliminarCaracteresEspacio(string s)
        {
            // \s+ removes every run of whitespace, including inner ones, so " a b\tc\n" becomes
            // "abc". s must not be null.
            return Regex.Replace(s.Trim().Replace("\\r|\\n|\\t|\\s", string.Empty), @"\s+", String.Empty);
        }

        /// <summary>
        /// Obtiene si la cadena 1 contiene a la cadena 2 ignorando mayúsculas y minúsculas.
        /// </summary>
        /// <param name="s1">Cadena 1.</param>
        /// <param name="s2">Cadena 2.</param>
        /// <returns>Verdadero si la cadena 1 contiene a la cadena 2 ignorando los caracteres en mayúsculas y minúsculas.</returns>
        public static bool ContainsIgnoreCase(string s1, string s2)
        {
            // Upper-casing uses the current culture, so results can vary by device language. Both
            // strings must be non-null, and an empty s2 always returns true.
            return s1.ToUpper().Contains(s2.ToUpper());
        }
    }
}
