/*
 * Reads EstadoFinalizacionOT records from the local database and refreshes that table from the
 * server. DescargarEstadoFinalizacionOT fetches the full list from the web service. Only when that
 * list is non-empty does it clear the local table through EliminarDeLocal, store the new rows and
 * record the current date under the ESTADOFINALIZACIONOT key in the entity table.
 */
using RenleZa.Nucleo.Modelo.ot2;
using RenleZa.Nucleo.Utilidades;
using RenleZa.Persistencia.BaseDatos;
using RenleZa.Persistencia.BaseDatos.ot2;
using RenleZa.ServicioWeb.Servicio.ot2;

namespace RenleZa.Negocio.Servicio.ot2
{
    public class ServicioEstadoFinalizacionOT
    {
        public async Task<EstadoFinalizacionOT> ObtenerEstadoFinalizacionOT(long idEstado)
        {
            BaseDatosEstadoFinalizacionOT baseDatosEstadoFinalizacionOT = new BaseDatosEstadoFinalizacionOT();
            EstadoFinalizacionOT estadoFinalizacionOT = await baseDatosEstadoFinalizacionOT.ObtenerAsync(idEstado);
            return estadoFinalizacionOT;
        }

        public async Task DescargarEstadoFinalizacionOT(int? requestTimeOut = null)
        {
            Log.i("Descargando datos Tabla EstadoFinalizacionOT.");
            ServicioWebEstadoFinalizacionOT servicioWebEstadoFinalizacionOT = new ServicioWebEstadoFinalizacionOT();
            BaseDatosEstadoFinalizacionOT baseDatosEstadoFinalizacionOT = new BaseDatosEstadoFinalizacionOT();
            BaseDatosEntidad baseDatosEntidad = new BaseDatosEntidad();
            List<EstadoFinalizacionOT> lista = await servicioWebEstadoFinalizacionOT.ObtenerEstadoFinalizacionOTes(requestTimeOut);
            // A null or empty reply leaves the local rows and their recorded date as they were.
            if (lista != null && lista.Count > 0)
            {
                // Clearing comes before saving, so the table ends up holding only the downloaded
                // rows.
                await EliminarDeLocal();
                await baseDatosEstadoFinalizacionOT.GuardarTodoAsync(lista);
                // The date is written last, after the rows are stored.
                await baseDatosEntidad.GuardarAsync("ESTADOFINALIZACIONOT", UtilidadesFecha.ObtenerFechaActual());
            }
        }

        public async Task EliminarDeLocal()
        {
            BaseDatosEstadoFinalizacionOT baseDatosEstadoFinalizacionOT = new BaseDatosEstadoFinalizacionOT();
            await baseDatosEstadoFinalizacionOT.EliminarTodoAsync();
        }
    }
}
