using RenleZa.Nucleo.Modelo.ot2;
using RenleZa.Nucleo.Utilidades;
using RenleZa.Persistencia.BaseDatos;
using RenleZa.Persistencia.BaseDatos.ot2;
using RenleZa.ServicioWeb.Servicio.ot2;

namespace RenleZa.Negocio.Servicio.ot2;

public class ServicioOtSubestado
{
    /// <summary>
    /// The local table is replaced only when the download brings rows; a null or empty result
    /// keeps the stored sub-states and records no sync date.
    /// </summary>
    public async Task DescargarOtSubestados(int? requestTimeOut=null)
    {
        Log.i("Descargando datos Tabla OtSubestado.");
        ServicioWebOtSubestado servicioWebOtSubestado = new ServicioWebOtSubestado();
        BaseDatosOtSubestado baseDatosOtSubestado = new BaseDatosOtSubestado();
        BaseDatosEntidad baseDatosEntidad = new BaseDatosEntidad();

        List<OTSubestado> listaOtSubestados = await servicioWebOtSubestado.DescargarOtSubestados(requestTimeOut);
        if (listaOtSubestados != null && listaOtSubestados.Count > 0)
        {
            await EliminarDeLocal();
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
