/*
 * Platform-specific lookup of the downloads path and a public folder path.
 */
namespace Renrotix.Nucleo.Implementaciones;

public interface IUtilidadesPlataformas
{
    public string ObtenerPathDescargas();
    public string ObtenerPathPublico();

}
