using System.Globalization;

namespace Renrotix.Nucleo.Implementaciones;

public interface ILocalize
{  
    /// <summary>
    /// Implemented per platform.
    /// </summary>
    CultureInfo GetDefaultCultureInfo(); // Obtiene la localización del dispositivo

}
