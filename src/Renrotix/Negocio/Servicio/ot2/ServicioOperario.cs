/*
 * Offers Operario lists from two sources: pages from the server, which also carry idOT, and pages
 * from the local database. DescargarOperarios fills the local copy with the list from
 * DescargarOperariosGrupoTecnicosUsuario. Only when that list is non-empty does it replace the
 * table through EliminarDeLocal, save the rows and record the current date under the OPERARIO key.
 */
using RenleZa.Nucleo.Modelo.ot2;
using RenleZa.Nucleo.Utilidades;
using RenleZa.Persistencia.BaseDatos;
using RenleZa.Persistencia.BaseDatos.ot2;
using RenleZa.ServicioWeb.Servicio.ot2;

namespace RenleZa.Negocio.Servicio.ot2
{
    public class ServicioOperario
    {
        public async Task<List<Operario>> ObtenerPaginaOperariosServidor(int? pagina, int? elementosPagina, string nombreBusqueda, Dictionary<string, Object> filtros, long? idOT)
        {
            ServicioWebOperario servicioWebOperario = new ServicioWebOperario();
            // idOT is nullable and is passed to the web service along with paging, search text and
            // filters.
            List<Operario> lista = await servicioWebOperario.ObtenerPaginaOperarios(pagina, elementosPagina, nombreBusqueda, filtros, idOT);
            return lista;
        }

        public async Task DescargarOperarios(int? requestTimeOut = null)
        {
            Log.i("Descargando datos Tabla Operario.");
            ServicioWebOperario servicioWebOperario = new ServicioWebOperario();
            BaseDatosOperario baseDatosOperario = new BaseDatosOperario();
            BaseDatosEntidad baseDatosEntidad = new BaseDatosEntidad();
            List<Operario> lista = await servicioWebOperario.DescargarOperariosGrupoTecnicosUsuario(requestTimeOut);
            // A null or empty reply keeps the existing local rows and date, so local reads keep
            // returning the earlier data.
            if (lista != null && lista.Count > 0)
            {
                // Deleting before saving leaves only the downloaded operators in the table, with
                // no duplicates from an earlier download.
                await EliminarDeLocal();
                await baseDatosOperario.GuardarTodoAsync(lista);
                await baseDatosEntidad.GuardarAsync("OPERARIO", UtilidadesFecha.ObtenerFechaActual());
            }
        }

        public async Task<List<Operario>> ObtenerPaginaOperariosLocal(int? pagina, int? numeroElementosPorPagina, string nombreBusqueda, Dictionary<string, Object> filtros)
        {
            BaseDatosOperario baseDatosOperario = new BaseDatosOperario();
            // BaseDatosOperario.ObtenerAsync applies the paging, search and filters, so results
            // come from whatever the last non-empty download stored.
            List<Operario> lista = await baseDatosOperario.ObtenerAsync(pagina, numeroElementosPorPagina, nombreBusqueda, filtros);
            return lista;
        }

        public async Task EliminarDeLocal()
        {
            BaseDatosOperario baseDatosOperario = new BaseDatosOperario();
            await baseDatosOperario.EliminarTodoAsync();
        }
    }
}
