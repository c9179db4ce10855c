/*
 * Fetches a page of InterfazMaterial items from the server through a new web-service client per
 * call, passing paging, search text and filters through unchanged. The class is internal to its
 * assembly.
 */
using RenleZa.Presentacion.Interfaz.ot2;
using RenleZa.ServicioWeb.Servicio.ot2;

namespace RenleZa.Negocio.Servicio.ot2
{
    internal class ServicioMaterial
    {
        public async Task<List<InterfazMaterial>> ObtenerPaginaMateriales(int? pagina, int? numeroElementosPorPagina, string nombreBusqueda, Dictionary<string, Object> filtros)
        {
            ServicioWebMaterial servicioWebMaterial = new ServicioWebMaterial();
            List<InterfazMaterial> lista = await servicioWebMaterial.ObtenerPaginaMateriales(pagina, numeroElementosPorPagina, nombreBusqueda, filtros);
            return lista;
        }
    }
}
