/*
 * Internal sync of the task realization catalogue. The web service list replaces the local table
 * only when it has rows, and the date of a successful refresh is recorded under the
 * OTTAREAREALIZACION key. EliminarDeLocal can also be called alone to empty the table.
 */
using RenleZa.Nucleo.Modelo.ot2;
using RenleZa.Nucleo.Utilidades;
using RenleZa.Persistencia.BaseDatos;
using RenleZa.Persistencia.BaseDatos.ot2;
using RenleZa.ServicioWeb.Servicio.ot2;

namespace RenleZa.Negocio.Servicio.ot2;

internal class ServicioTareaRealizacion
{
    public async Task DescargarTareasRealizacion(int? requestTimeOut=null)
    {
        Log.i("Descargando datos Tabla TareasRealizacion.");
        ServicioWebTareaRealizacion servicioWebTareaRealizacion = new ServicioWebTareaRealizacion();
        BaseDatosTareaRealizacion baseDatosTareaRealizacion = new BaseDatosTareaRealizacion();
        BaseDatosEntidad baseDatosEntidad = new BaseDatosEntidad();

        List<TareaRealizacion> listaTareasRealizacion = await servicioWebTareaRealizacion.ObtenerTareasRealizacion(requestTimeOut);
        if (listaTareasRealizacion != null && listaTareasRealizacion.Count > 0)
        {
            // The clear, save and stamp steps run in sequence, so rows are never saved on top of
            // the previous contents.
            await EliminarDeLocal();
            await baseDatosTareaRealizacion.GuardarTodoAsync(listaTareasRealizacion);
            await baseDatosEntidad.GuardarAsync("OTTAREAREALIZACION",UtilidadesFecha.ObtenerFechaActual());
        }
    }
    
    public async Task EliminarDeLocal()
    {
        BaseDatosTareaRealizacion baseDatosTareaRealizacion= new BaseDatosTareaRealizacion();

        await baseDatosTareaRealizacion.EliminarTodoAsync();

    }

}
