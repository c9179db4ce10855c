using System.Globalization;

namespace Renrotix.Nucleo.Modelo.Atributos;

/// <summary>
/// Tag para traducciones del servicio web
/// Cuando se recoge de los servicios web un string que se le ha "colgado" un tag a traducir, este tag guarda todas las traducciones que pueden ver otros usuarios con otro idioma.
/// </summary>
public class Tag
{
    /// <summary>
    /// Keys are culture names such as "es-ES". There is at most one translation for each key.
    /// </summary>
    private Dictionary<string, string> _traducciones ;

    /// <summary>
    /// el constructor por defecto es necesario para el serializable
    /// </summary>
    public Tag()
    {
        _traducciones = new Dictionary<string, string>();
    }


    /// <summary>
    /// Creates a new <see cref="Tag"/> instance.
    /// </summary>
    /// <param name="traducciones">The traducciones.</param>
    public Tag(Dictionary<string, string> traducciones)
    {
        // The dictionary is kept as given, not copied, and a null argument makes the other methods
        // throw.
        _traducciones = traducciones;
    }



    /// <summary>
    /// Añade una nueva traduccion
    /// </summary>
    /// <param name="culture"></param>
    /// <param name="traduccion"></param>
    /// <returns></returns>
    public bool AddTraduccion(CultureInfo culture, string traduccion)
    {
        if (culture == null) return false;
        // An existing translation is never overwritten. False means the culture was null or
        // already present.
        var resultado = !_traducciones.TryGetValue(culture.Name, out _);
        if (resultado)
        {
            _traducciones.Add(culture.Name, traduccion);
        }

        return resultado;
    }



    /// <summary>
    /// Elimina una traduccion
    /// </summary>
    /// <param name="culture"></param>
    /// <returns></returns>
    public bool DeleteTraduccion(CultureInfo culture)
    {
        if (culture == null) return false;

        return _traducciones.Remove(culture.Name);
    }

    /// <summary>
    /// devuelve si existe o no la traduccion y la traduccion en caso de existir
    /// </summary>
    /// <param name="culture"></param>
    /// <param name="traduccion"></param>
    /// <returns></returns>
    public bool GetTraduccion(CultureInfo culture, out string traduccion)
    {
        if (culture == null)
        {
            traduccion = null;
            return false;
        }

        if (_traducciones.TryGetValue(culture.Name, out string trad))
        {
            traduccion = trad;
            return true;
        }

        //no tiene exactomente esa definición completa (por ejemplo, si busco es_ES, pero tengo es_VE)
        var cultureTwoI = _traducciones.Keys.FirstOrDefault(c => c.Contains(culture.TwoLetterISOLanguageName));

        //busco por la traducción de dos letras
        if (cultureTwoI != null && _traducciones.TryGetValue(cultureTwoI, out trad))
        {
            traduccion = trad;
            return true;
        }

        traduccion = null;
        return false;
    }

    public List<KeyValuePair<string, string>> GetTraducciones()
    {
        return _traducciones?.ToList();
    }

    /// <summary>
    /// Operador de conversion ToString. Devuelve la traduccion basada en la Ajustes.Culture
    /// </summary>
    /// <param name="tag"></param>
    /// <returns></returns>
    public static implicit operator string(Tag tag)
    {
        // Reading a Tag gives the translation for the current culture, or null. A null Tag throws
        // here.
        tag.GetTraduccion(Ajustes.Cultura, out string result);
        return result;
    }

    /// <summary>
    /// Wraps plain text as a translation for the current culture only.
    /// </summary>
    public static implicit operator Tag(string traduccion)
    {
        var tag = new Tag();

        tag.AddTraduccion(Ajustes.Cultura, traduccion);

        return tag;
    }
}
