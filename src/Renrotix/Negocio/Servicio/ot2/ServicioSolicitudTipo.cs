/*
 * Synchronises the local request-type table with the web service. On a download with rows, the
 * table is cleared, refilled and then stamped with the current date under SOLICITUDTIPO. A null or
 * empty list keeps the old rows and the old sync date.
 */
using RenleZa.Nucleo.Modelo.ot2;
using RenleZa.Nucleo.Utilidades;
using RenleZa.Persistencia.BaseDatos;
using RenleZa.Persistencia.BaseDatos.ot2;
using RenleZa.ServicioWeb.Servicio.ot2;

namespace RenleZa.Negocio.Servicio.ot2;

public class ServicioSolicitudTipo
{
    public async Task DescargarSolicitudTipos(int? requestTimeOut=null)
    {
        Log.i("Descargando datos Tabla SolicitudTipo.");
        ServicioWebSolicitudTipo servicioWebSolicitudTipo = new ServicioWebSolicitudTipo();
        BaseDatosSolicitudTipo baseDatosSolicitudTipo = new BaseDatosSolicitudTipo();
        BaseDatosEntidad baseDatosEntidad = new BaseDatosEntidad();

        List<SolicitudTipo> listaSolicitudTipos = await servicioWebSolicitudTipo.ObtenerSolicitudTipos(requestTimeOut);
        if (listaSolicitudTipos!= null && listaSolicitudTipos.Count > 0)
        {
            await EliminarDeLocal();
            await baseDatosSolicitudTipo.GuardarTodoAsync(listaSolicitudTipos);
            // The sync date is written only after the save has completed, so it follows a full
            // refill.
            await baseDatosEntidad.GuardarAsync("SOLICITUDTIPO",UtilidadesFecha.ObtenerFechaActual());
        }
    }
    
    public async Task EliminarDeLocal()
    {
        BaseDatosSolicitudTipo baseDatosSolicitudTipo= new BaseDatosSolicitudTipo();

        await baseDatosSolicitudTipo.EliminarTodoAsync();

    }
}
