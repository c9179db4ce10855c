/*
 * Session reply codes: 0 is success, -1 a session on another device.
 */
namespace Renrotix.Nucleo.Modelo;

public enum CodigoRespuestaSesion
{
    Ok = 0,
    SesionEnOtroDipositivo = -1
}
