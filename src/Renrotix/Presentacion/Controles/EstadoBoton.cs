/*
 * Button states: Activado (the default zero), Bloqueado or Desactivado.
 */
namespace Renrotix.Presentacion.Controles;

public enum EstadoBoton
{
    Activado,
    Bloqueado,
    Desactivado
}
