using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using static RenleZa.Nucleo.Ajustes;

namespace RenleZa.Nucleo.Modelo.Atributos
{
    /// <summary>
    /// Objeto Tag encargado de gestionar la información que está guardada en forma de lista de traducciones.
    /// </summary>
    public class Tag
    {
        /// <summary>
        /// Keys are culture names such as "es-ES" or "en-GB"; values are the translated text.
        /// </summary>
        private Dictionary<string, string> _traducciones;
        
        #region Métodos publicos

        public Tag()
        {
            _traducciones = new Dictionary<string, string>();
        }

        /// <summary>
        /// Keeps the given dictionary itself, not a copy, so changes made through either reference
        /// are shared. With a null dictionary every method except GetTraducciones throws
        /// NullReferenceException.
        /// </summary>
        public Tag(Dictionary<string, string> traducciones)
        {
            _traducciones = traducciones;
        }

        /// <summary>
        /// Añadir una traducción a la lista de traducciones. Si ya existe la traducción para esa cultura no se realiza ningún cambio.
        /// </summary>
        /// <param name="culture">Cultura de la traducción</param>
        /// <param name="traduccion">Traducción</param>
        /// <returns>True se ha añadido correctamente la traducción, false si ha ocurrido algún error.</returns>
        public bool AddTraduccion(CultureInfo culture, string traduccion)
        {
            if (culture == null)
            {
                return false;
            }

            // An existing translation is kept. Adding "es-ES" twice returns false the second time
            // and leaves the first text in place.
            bool contieneKey = _traducciones.TryGetValue(culture.Name, out string tradu);
            if (!contieneKey)
            {
                _traducciones.Add(culture.Name, traduccion);
            }

            return !contieneKey;
        }

        /// <summary>
        /// Elimina la traducción de la lista de traducciones.
        /// </summary>
        /// <param name="culture">Cultura de la traducción a eliminar.</param>
        /// <returns>True se ha eliminado correctamente, false si ha ocurrido algún error</returns>
        public bool DeleteTraduccion(CultureInfo culture)
        {
            if (culture == null)
            {
                return false;
            }

            return _traducciones.Remove(culture.Name);
        }

        /// <summary>
        /// Obtiene la traducción dada la cultura. Si no existe esa cultura obtiene la traducción
        /// a través de un filtro con solo el código de la cultura ISO.
        /// </summary>
        /// <param name="culture">Cultura.</param>
        /// <param name="traduccion">Traducción de la cultura</param>
        /// <returns>True se ha obtenido la traduccion correctamente, false si ha ocurrido algún error.</returns>
        public bool GetTraduccion(CultureInfo culture, out string traduccion)
        {
            if (culture == null)
            {
                traduccion = null;
                return false;
            }

            if (_traducciones.TryGetValue(culture.Name, out string tradu))
            {
                traduccion = tradu;
                return true;
            }

            // Fallback when the exact culture is missing: a request for "es-MX" with only "es-ES"
            // stored matches on "es". The test is a substring match on the key, and when several
            // keys match, the first in dictionary enumeration order wins.
            var key = _traducciones.Keys.FirstOrDefault(c => c.Contains(culture.TwoLetterISOLanguageName));
            if (key != null && _traducciones.TryGetValue(key, out tradu))
            {
                traduccion = tradu;
                return true;
            }
            
            traduccion = null;
            return false;
        }

        /// <summary>
        /// Obtiene el conjunto de traducciones.
        /// </summary>
        /// <returns>Conjunto de todas traducciones</returns>
        public List<KeyValuePair<string, string>> GetTraducciones()
        {
            // Returns a new list, so changing it does not touch the stored translations.
            return _traducciones?.ToList();
        }

        #endregion

        #region Implicit Operators
        /// <summary>
        /// Devuelve la traducción dada la cultura de la app.
        /// </summary>
        /// <param name="tag"></param>
        public static implicit operator string(Tag tag)
        {
            // Uses the app culture Cultura and returns null when no translation matches. A null
            // tag throws NullReferenceException.
            tag.GetTraduccion(Cultura, out string traduccion);
            return traduccion;
        }

        /// <summary>
        /// Convierte un string en un tag añadiendo la traducción de string con le cultura de la app.
        /// </summary>
        /// <param name="traduccion"></param>
        public static implicit operator Tag(string traduccion)
        {
            Tag tag = new Tag();
            // The new tag holds a single entry under the current Cultura. Reading it under another
            // culture goes through the fallback or returns null.
            tag.AddTraduccion(Cultura, traduccion);
            return tag;
        }

        #endregion

    }
}
