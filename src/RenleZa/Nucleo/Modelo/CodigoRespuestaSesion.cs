/*
 * Session response codes, with zero meaning success and minus one meaning SesionEnOtroDipositivo.
 */
namespace RenleZa.Nucleo.Modelo
{
    public enum CodigoRespuestaSesion
    {
        Ok = 0,
        SesionEnOtroDipositivo = -1
    }
}
