/*
 * Looks up one EstadoOT by id in the local database, with a new BaseDatosEstadoOT for each call,
 * and returns what ObtenerAsync yields.
 */
using RenleZa.Nucleo.Modelo.ot2;
using RenleZa.Persistencia.BaseDatos.ot2;

namespace RenleZa.Negocio.Servicio.ot2
{
    public class ServicioEstadoOT
    {
        public async Task<EstadoOT> ObtenerEstadoOT(long idEstado)
        {
            BaseDatosEstadoOT baseDatosEstadoOT = new BaseDatosEstadoOT();
            EstadoOT estadoOT = await baseDatosEstadoOT.ObtenerAsync(idEstado);
            return estadoOT;
        }
    }
}
