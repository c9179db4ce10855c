/*
 * Stores and reads RegistroLog entries in the registro_log table, converting between
 * RegistroLogDAO rows and RegistroLog models through Parse and ToObject. Listing is newest first
 * and optionally paged, saving and deleting keep the model's IdApp in step with the stored row,
 * and old entries can be pruned by date.
 */
namespace Renrotix.Persistencia.BaseDatos
{
    using System.Text;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using Renrotix.Nucleo.Modelo;
    using Renrotix.Persistencia.ModeloDAO;
    using Renrotix.Nucleo.Utilidades;
    using System.Linq;
    using System;

    public class BaseDatosRegistroLog : BaseDatosModeloBase
    {
        public BaseDatosRegistroLog()
        {
        }

        public async Task<RegistroLog> ObtenerConIdAppAsync(long idApp)
        {
            RegistroLogDAO registroLogDao = await FindByIdAppAsync<RegistroLogDAO>(idApp);
            return registroLogDao?.ToObject();
        }

        /// <summary>
        /// Both paging arguments default to null and are handed on to EjecutarQueryTablaAsync as
        /// given.
        /// </summary>
        public async Task<List<RegistroLog>> ObtenerListaAsync(int? pagina = null, int? elementosPagina = null)
        {
            StringBuilder query = new StringBuilder();
            query.Append("SELECT * FROM registro_log");
            query.Append(" ORDER BY fecha DESC");

            return (await EjecutarQueryTablaAsync<RegistroLogDAO>(query.ToString(), pagina, elementosPagina)).Select(dao => dao.ToObject()).ToList();
        }

        public async Task<RegistroLogDAO> GuardarAsync(RegistroLog registroLog)
        {
            var registroLogDAO = RegistroLogDAO.Parse(registroLog);
            await InsertOrUpdateAsync(registroLogDAO);
            // Copies the DAO's IdApp onto the model after the insert or update, so the caller's
            // object refers to the stored row.
            registroLog.IdApp = registroLogDAO.IdApp;
            return registroLogDAO;
        }

        public async Task<int> Count()
        {
            return await CountAsync<RegistroLogDAO>();
        }

        public async Task EliminarAsync(RegistroLog registroLog)
        {
            var registroLogDao = RegistroLogDAO.Parse(registroLog);
            
            await DeleteAsync(registroLogDao);
            // Clears IdApp after the delete so the model reads as unsaved.
            registroLog.IdApp = null;
        }

        public async Task EliminarAnterioresAsync(DateTime fecha)
        {
            StringBuilder query = new StringBuilder();
            query.Append("DELETE FROM registro_log");
            // Rows dated exactly at the cutoff are kept, since the comparison is strict.
            query.Append(" WHERE fecha < " + UtilidadesPersistencia.DateTimeQuery(fecha));
            await EjecutarQueryAsync(query.ToString());
        }

        public async Task EliminarTodoAsync()
        {
            await DeleteAllAsync<RegistroLogDAO>();
        }
    }
}
