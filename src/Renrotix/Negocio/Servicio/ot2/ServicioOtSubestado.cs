using RenleZa.Nucleo.Modelo.ot2;
using RenleZa.Nucleo.Utilidades;
using RenleZa.Persistencia.BaseDatos;
using RenleZa.Persistencia.BaseDatos.ot2;
using RenleZa.ServicioWeb.Servicio.ot2;

namespace RenleZa.Negocio.Servicio.ot2;

public class ServicioOtSubestado
{
    /// <summary>
    /// The local table is emptied before the check for an empty download, so a null or empty result
    /// leaves no sub-states on the device and no sync date is recorded.
    /// </summary>
    public async Task DescargarOtSubestados(int? requestTimeOut=null)
    {
        Log.i("Descargando datos Tabla OtSubestado.");
        ServicioWebOtSubestado servicioWebOtSubestado = new ServicioWebOtSubestado();
        BaseDatosOtSubestado baseDatosOtSubestado = new BaseDatosOtSubestado();
        BaseDatosEntidad baseDatosEntidad = new BaseDatosEntidad();

        List<OTSubestado> listaOtSubestados = await servicioWebOtSubestado.DescargarOtSubestados(requestTimeOut);
        await EliminarDeLocal();
        if (listaOtSubestados != null && listaOtSubestados.Count > 0)
        {
            await baseDatosOtSubestado.GuardarTodoAsync(listaOtSubestados);
            // The sync date for this catalogue is recorded only when rows were actually stored.
            await baseDatosEntidad.GuardarAsync("OTSUBESTADO",UtilidadesFecha.ObtenerFechaActual());
        }
    }
    
    public async Task EliminarDeLocal()
    {
        BaseDatosOtSubestado baseDatosOtSubestado= new BaseDatosOtSubestado();

        await baseDatosOtSubestado.EliminarTodoAsync();

    }
}
