/*
 * Keeps a local copy of the hour types, downloaded through ServicioWebGMantenimiento, and serves
 * list, single-item and paged reads from that local table. A download replaces the table and
 * records its time only when the server returns rows.
 */
using RenleZa.Nucleo.Modelo;
using RenleZa.Nucleo.Utilidades;
using RenleZa.Persistencia.BaseDatos;
using RenleZa.ServicioWeb.Servicio;

using System.Collections.Generic;
using System.Threading.Tasks;

namespace RenleZa.Negocio.Servicio
{
    public class ServicioTipoHora
    {
        /// <summary>
        /// The timeout goes unchanged to the web service. A null or empty answer leaves the local
        /// rows and timestamp untouched.
        /// </summary>
        public async Task DescargarTiposHora(int? requestTimeOut = null)
        {
            Log.i("Descargando datos Tabla TiposHora.");
            ServicioWebGMantenimiento servicioWebGMantenimiento = new ServicioWebGMantenimiento();
            BaseDatosTipoHora baseDatosTiposHora = new BaseDatosTipoHora();
            BaseDatosEntidad baseDatosEntidad = new BaseDatosEntidad();

            List<TipoHora> listaTiposHora = await servicioWebGMantenimiento.ObtenerTiposHora(requestTimeOut);
            if (listaTiposHora != null && listaTiposHora.Count > 0)
            {
                // Deleting first keeps only the new list. The time is stored under "TIPOHORA",
                // after the save.
                await EliminarDeLocal();
                await baseDatosTiposHora.GuardarTodoAsync(listaTiposHora);
                await baseDatosEntidad.GuardarAsync("TIPOHORA", UtilidadesFecha.ObtenerFechaActual());
            }
        }

        public async Task<List<TipoHora>> ObtenerListaTiposHora()
        {
            BaseDatosTipoHora baseDatosTiposHora = new BaseDatosTipoHora();
            List<TipoHora> listaTiposHora = await baseDatosTiposHora.ObtenerTodoAsync();
            return listaTiposHora;
        }

        public async Task<TipoHora> ObtenerTipoHora(long id)
        {
            BaseDatosTipoHora baseDatosTiposHora = new BaseDatosTipoHora();
            return await baseDatosTiposHora.ObtenerAsync(id);
        }


        /// <summary>
        /// Pages and filters by name over the local rows only.
        /// </summary>
        public async Task<List<TipoHora>> ObtenerListaHoras(int? pagina, int? numeroElementosPorPagina, string nombreBusqueda)
        {
            BaseDatosTipoHora baseDatosTiposHora = new BaseDatosTipoHora();
            return await baseDatosTiposHora.ObtenerAsync(pagina, numeroElementosPorPagina, nombreBusqueda);
        }
        public async Task EliminarDeLocal()
        {
            BaseDatosTipoHora baseDatosTiposHora = new BaseDatosTipoHora();
            await baseDatosTiposHora.EliminarTodoAsync();
        }
    }
}
