/*
 * Keeps a local copy of the document types: DescargarTiposDocumento replaces the stored table with
 * the server's list and records the download time. The Obtener methods read that local table,
 * except ObtenerPaginaTiposDocumentoServidor, which pages straight from the web service.
 */
using RenleZa.Nucleo.Modelo;
using RenleZa.Nucleo.Utilidades;
using RenleZa.Persistencia.BaseDatos;
using RenleZa.ServicioWeb.Servicio;

using System.Collections.Generic;
using System.Threading.Tasks;

namespace RenleZa.Negocio.Servicio
{
    public class ServicioTipoDocumento
    {
        /// <summary>
        /// requestTimeOut is passed unchanged to the web service.
        /// </summary>
        public async Task DescargarTiposDocumento(int? requestTimeOut = null)
        {
            Log.i("Descargando datos Tabla TiposDocumento.");
            ServicioWebTipoDocumento servicioWebTiposDocumento = new ServicioWebTipoDocumento();
            BaseDatosTipoDocumento baseDatosTiposDocumento = new BaseDatosTipoDocumento();
            BaseDatosEntidad baseDatosEntidad = new BaseDatosEntidad();

            List<TipoDocumento> listaTiposDocumento = await servicioWebTiposDocumento.ObtenerTiposDocumento(requestTimeOut);
            // A null or empty download leaves the stored rows and their timestamp as they were.
            if (listaTiposDocumento != null && listaTiposDocumento.Count > 0)
            {
                // Clearing before saving leaves only the downloaded list in the table. The time is
                // stored under "TIPODOCUMENTO" in the entity table, only after the rows are saved.
                await EliminarDeLocal();
                await baseDatosTiposDocumento.GuardarTodoAsync(listaTiposDocumento);
                await baseDatosEntidad.GuardarAsync("TIPODOCUMENTO", UtilidadesFecha.ObtenerFechaActual());
            }
        }

        public async Task<List<TipoDocumento>> ObtenerListaTiposDocumento()
        {
            BaseDatosTipoDocumento baseDatosTiposDocumento = new BaseDatosTipoDocumento();
            List<TipoDocumento> listaTiposDocumento = await baseDatosTiposDocumento.ObtenerTodoAsync();
            return listaTiposDocumento;
        }

        public async Task<TipoDocumento> ObtenerTipoDocumentoAsync(long id)
        {
            BaseDatosTipoDocumento baseDatosTiposDocumento = new BaseDatosTipoDocumento();
            return await baseDatosTiposDocumento.ObtenerAsync(id);
        }

        /// <summary>
        /// Synchronous counterpart of ObtenerTipoDocumentoAsync, reading the same local table.
        /// </summary>
        public TipoDocumento ObtenerTipoDocumento(long id)
        {
            BaseDatosTipoDocumento baseDatosTiposDocumento = new BaseDatosTipoDocumento();
            return baseDatosTiposDocumento.Obtener(id);
        }

        /// <summary>
        /// Same paging and name filter as the server variant below, but over the downloaded rows.
        /// </summary>
        public async Task<List<TipoDocumento>> ObtenerPaginaTiposDocumentoLocal(int? pagina, int? numeroElementosPorPagina, string nombreBusqueda)
        {
            BaseDatosTipoDocumento baseDatosTiposDocumento = new BaseDatosTipoDocumento();
            return await baseDatosTiposDocumento.ObtenerAsync(pagina, numeroElementosPorPagina, nombreBusqueda);
        }
        public async Task<List<TipoDocumento>> ObtenerPaginaTiposDocumentoServidor(int? pagina, int? numeroElementosPorPagina, string nombreBusqueda)
        {
            ServicioWebTipoDocumento servicioWebTiposDocumento = new ServicioWebTipoDocumento();
            return await servicioWebTiposDocumento.ObtenerPaginaTiposDocumento(pagina, numeroElementosPorPagina, nombreBusqueda);
        }

        public async Task EliminarDeLocal()
        {
            BaseDatosTipoDocumento baseDatosTiposDocumento = new BaseDatosTipoDocumento();
            await baseDatosTiposDocumento.EliminarTodoAsync();
        }
    }
}
