/*
 * Fetches a page of ClasificacionFuncional records from the server through a new web-service
 * client per call; only paging and search text are sent, with no filter dictionary, and the list
 * comes back unchanged.
 */
using RenleZa.Nucleo.Modelo.ot2;
using RenleZa.ServicioWeb.Servicio.ot2;

namespace RenleZa.Negocio.Servicio.ot2
{
    public class ServicioClasificacionFuncional
    {
        public async Task<List<ClasificacionFuncional>> ObtenerPaginaClasificacionFuncionalServidor(int? pagina, int? elementosPagina, string nombreBusqueda)
        {
            ServicioWebClasificacionFuncional servicioWebClasificacionFuncional = new ServicioWebClasificacionFuncional();
            List<ClasificacionFuncional> lista = await servicioWebClasificacionFuncional.ObtenerPaginaCalsificacionesFuncionales(pagina, elementosPagina, nombreBusqueda);
            return lista;
        }
    }
}
