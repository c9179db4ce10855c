/*
 * Stores and reads log entries in the registro_log table, converting between RegistroLog and
 * RegistroLogDAO and handing most of the work to the inherited base helpers. Saves and deletes
 * update the model's IdApp so it stays in step with the stored row.
 */
using RenleZa.Nucleo.Utilidades;
using RenleZa.Persistencia.ModeloDAO;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using RenleZa.Nucleo.Modelo;
using Microsoft.Maui.Controls;

namespace RenleZa.Persistencia.BaseDatos
{
    public class BaseDatosRegistroLog : BaseDatosModeloBase
    {
        public BaseDatosRegistroLog() : base() { }
        public async Task<RegistroLog> ObtenerConIdAppAsync(long idApp)
        {
            var daoToObject = await FindByIdAppAsync<RegistroLogDAO>(idApp);
            return daoToObject?.ToObject();
        }

        /// <summary>
        /// Both paging arguments default to null and are passed straight to
        /// EjecutarQueryTablaAsync; entries come back newest first by fecha.
        /// </summary>
        public async Task<List<RegistroLog>> ObtenerListaAsync(int? pagina = null, int? elementosPagina = null)
        {
            StringBuilder sql = new StringBuilder();
            sql.Append($"SELECT * FROM registro_log");
            sql.Append($" ORDER BY fecha DESC");

            var lista = await EjecutarQueryTablaAsync<RegistroLogDAO>(sql.ToString(), pagina, elementosPagina);
            return lista.Select(dao => dao.ToObject()).ToList();
        }

        public async Task<RegistroLogDAO> GuardarAsync(RegistroLog registroLog)
        {
            RegistroLogDAO registroLogDAO = RegistroLogDAO.Parse(registroLog);
            await InsertOrUpdateAsync(registroLogDAO);
            // Writes the DAO's IdApp back onto the model after the save.
            registroLog.IdApp = registroLogDAO.IdApp;
            return registroLogDAO;
        }

        public async Task<int> Count()
        {
            return await CountAsync<RegistroLogDAO>();
        }

        public async Task EliminarAsync(RegistroLog registroLog)
        {
            RegistroLogDAO registroLogDAO = RegistroLogDAO.Parse(registroLog);
            await DeleteAsync(registroLogDAO);
            // After the delete, the model no longer holds a key for the removed row.
            registroLog.IdApp = null;
        }

        public async Task EliminarAnterioresAsync(DateTime fecha)
        {
            StringBuilder sql = new StringBuilder();
            sql.Append("DELETE FROM registro_log");
            // Removes only entries strictly older than fecha; entries with an equal timestamp
            // stay.
            sql.Append($" WHERE fecha < {UtilidadesPersistencia.DateTimeQuery(fecha)}");
            await EjecutarQueryAsync(sql.ToString());
        }

        public async Task EliminarTodoAsync()
        {
            await DeleteAllAsync<RegistroLogDAO>();
        }

    }
}
