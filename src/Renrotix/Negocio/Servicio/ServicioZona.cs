/*
 * Fetches a page of zones from the server through a new web-service client per call, passing
 * paging, search text and filters through and returning the list unchanged.
 */
using Renrotix.Nucleo.Modelo;
using Renrotix.ServicioWeb.Servicio;

namespace Renrotix.Negocio.Servicio
{
    public class ServicioZona
    {
        public async Task<List<Zona>> ObtenerPaginaZonasServidor(int? pagina, int? elementosPagina, string nombreBusqueda, Dictionary<string, Object> filtros)
        {
            ServicioWebZona servicioWebZona = new ServicioWebZona();
            List<Zona> lista = await servicioWebZona.ObtenerPaginaZonas(pagina, elementosPagina, nombreBusqueda, filtros);
            return lista;
        }
    }
}
