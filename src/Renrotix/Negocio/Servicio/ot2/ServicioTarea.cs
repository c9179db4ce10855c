/*
 * Validates one task against its reading limits and its realization result.
 */
using RenleZa.Nucleo.Modelo.ot2;

namespace RenleZa.Negocio.Servicio.ot2;

public class ServicioTarea
{
    public static bool EsTareaValida(OTTarea tarea)
    {
        // The bounds are inclusive: with limits 10 to 20, a reading of 20 passes and 21 fails.
        if (tarea.RequiereLectura && (tarea.ValorLectura>tarea.ValorLecturaMaximo || tarea.ValorLectura<tarea.ValorLecturaMinimo))
            return false;
            
        if (tarea.TareaRealizacion != null && !tarea.TareaRealizacion.Correcto)
            return false;
        return true;
    }
}
