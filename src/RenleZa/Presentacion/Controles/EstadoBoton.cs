/*
 * Button states, with Activado as the default value zero, then Bloqueado and Desactivado.
 */
namespace RenleZa.Presentacion.Controles
{
    public enum EstadoBoton
    {
        Activado,
        Bloqueado,
        Desactivado
    }
}
