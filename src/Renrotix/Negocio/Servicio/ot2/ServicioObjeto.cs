/*
 * Gives server access to Objeto records. One method fetches a page using paging, search text and
 * filters, and the other fetches a single record by id, each through a new ServicioWebObjeto.
 */
using RenleZa.Nucleo.Modelo;
using RenleZa.ServicioWeb.Servicio.ot2;

namespace RenleZa.Negocio.Servicio.ot2
{
    public class ServicioObjeto
    {
        public async Task<List<Objeto>> ObtenerPaginaObjetos(bool local, int? pagina, int? numeroElementosPorPagina, string nombreBusqueda, Dictionary<string, Object> filtros)
        {
            ServicioWebObjeto servicioWebObjeto = new ServicioWebObjeto();
            List<Objeto> lista = await servicioWebObjeto.ObtenerPaginaObjetos(pagina, numeroElementosPorPagina, nombreBusqueda, filtros);
            return lista;
        }

        public async Task<Objeto> ObtenerObjetoServidor(long? idObjeto)
        {
            ServicioWebObjeto servicioWebObjeto = new ServicioWebObjeto();
            // The id stays nullable on its way to ObtenerObjeto, which decides what a null id
            // returns.
            Objeto objeto = await servicioWebObjeto.ObtenerObjeto(idObjeto);
            return objeto;
        }
    }
}
