/*
 * Fetches one page of zones from the web service and passes the page number, page size, search
 * name and filters through unchanged.
 */
using RenleZa.Nucleo.Modelo;
using System.Collections.Generic;
using System.Threading.Tasks;
using RenleZa.ServicioWeb.Servicio;

namespace RenleZa.Negocio.Servicio
{
    public class ServicioZona
    {
        public async Task<List<Zona>> ObtenerPaginaZonasServidor(int? pagina, int? elementosPagina, string nombreBusqueda, Dictionary<string, object> filtros)
        {
            var sw = new ServicioWebZona();
            return await sw.ObtenerPaginaZonas(pagina, elementosPagina, nombreBusqueda, filtros);
        }
    }
}
