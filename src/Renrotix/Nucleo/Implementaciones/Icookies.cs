namespace Renrotix.Nucleo.Implementaciones;

public interface ICookies
{
    /// <summary>
    /// Implemented per platform.
    /// </summary>
    void Clear();  // Borra las cookies de la webview
}
