/*
 * Refreshes the local priority catalogue from the web service. When the download has rows, the
 * local table is wiped through EliminarDeLocal, the new rows are saved, and the current date is
 * recorded under the TIPOPRIORIDADANS key. A null or empty download changes nothing locally.
 */
using RenleZa.Nucleo.Modelo.ot2;
using RenleZa.Nucleo.Utilidades;
using RenleZa.Persistencia.BaseDatos;
using RenleZa.Persistencia.BaseDatos.ot2;
using RenleZa.ServicioWeb.Servicio.ot2;

namespace RenleZa.Negocio.Servicio.ot2;

public class ServicioPrioridad
{
    public async Task DescargarPrioridad(int? requestTimeOut=null)
    {
        Log.i("Descargando datos Tabla Prioridad.");
        ServicioWebPrioridad servicioWebPrioridad = new ServicioWebPrioridad();
        BaseDatosPrioridad baseDatosPrioridad = new BaseDatosPrioridad();
        BaseDatosEntidad baseDatosEntidad = new BaseDatosEntidad();

        List<Prioridad> listaPrioridades = await servicioWebPrioridad.ObtenerPrioridades(requestTimeOut);
        if (listaPrioridades != null && listaPrioridades.Count > 0)
        {
            // Deletion runs only after a non-empty download, so a fetch that throws or returns
            // nothing never leaves the table empty.
            await EliminarDeLocal();
            await baseDatosPrioridad.GuardarTodoAsync(listaPrioridades);
            await baseDatosEntidad.GuardarAsync("TIPOPRIORIDADANS",UtilidadesFecha.ObtenerFechaActual());
        }
    }
    
    public async Task EliminarDeLocal()
    {
        BaseDatosPrioridad baseDatosPrioridad= new BaseDatosPrioridad();

        await baseDatosPrioridad.EliminarTodoAsync();

    }
}
