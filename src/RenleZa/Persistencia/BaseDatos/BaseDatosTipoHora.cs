/*
 * Persists hour types (TipoHora) in the hora_tipo table by converting them to TipoHoraDAO, with
 * sync and async versions of lookup, save and delete. Each single save copies the resulting IdApp
 * back onto the model, and EliminarAsync clears it. GuardarTodo and EliminarTodo run their work
 * inside one transaction on DataBase.Conexion, rolling back and rethrowing on any error. The async
 * bulk methods go through DataBase.ConexionAsync or base helpers without an explicit transaction
 * here.
 */
using RenleZa.Nucleo.Modelo;
using RenleZa.Nucleo.Utilidades;
using RenleZa.Persistencia.ModeloDAO;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace RenleZa.Persistencia.BaseDatos
{
    public class BaseDatosTipoHora : BaseDatosModeloBase
    {
        public async Task<TipoHora> ObtenerConIdAppAsync(long idApp)
        {
            TipoHoraDAO dao = await FindByIdAppAsync<TipoHoraDAO>(idApp);
            return dao?.ToObject();
        }

        public async Task<TipoHora> ObtenerAsync(long idTipoHora)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("SELECT * FROM hora_tipo");
            // The id is concatenated as a number, so 3 gives WHERE id = 3; a missing row returns
            // null.
            sb.Append(" WHERE id = " + idTipoHora);

            TipoHoraDAO dao = await FindByQueryAsync<TipoHoraDAO>(sb.ToString());
            return dao?.ToObject();
        }

        /// <summary>
        /// devuelve lista de tipos de hora que coinciden con la busqueda
        /// </summary>
        /// <param name="pagina">página a mostrar</param>
        /// <param name="numeroElementosPorPagina">número de elementos por página</param>
        /// <param name="nombreBusqueda">cadena a buscar en el nombre</param>
        public async Task<List<TipoHora>> ObtenerAsync(int? pagina, int? numeroElementosPorPagina, string nombreBusqueda)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("SELECT * FROM hora_tipo");
            // Paging applies only without search text, because the name filter runs in memory
            // after the query; with a search, every row is loaded and then filtered. For example,
            // pagina 2 with 10 per page gives LIMIT 10 OFFSET 20, and a null pagina gives OFFSET
            // 0.
            if (numeroElementosPorPagina != null && (nombreBusqueda == null || nombreBusqueda.Trim().Count() == 0))
            {
                sb.Append(" LIMIT " + numeroElementosPorPagina);
                sb.Append(" OFFSET " + ((pagina ?? 0) * numeroElementosPorPagina));
            }

            // Rows with a blank name are always dropped, even when no search text is given.
            return (await FindByQueryListAsync<TipoHoraDAO>(sb.ToString()))
                    .Where(dao => !string.IsNullOrWhiteSpace(dao.Nombre) && UtilidadesPersistencia.CompararCadenas(dao.Nombre, nombreBusqueda))
                    .Select(dao => dao.ToObject()).ToList();
        }

        /// <summary>
        /// Devuelve todos los tipos de hora.
        /// </summary>
        /// <returns>Lista con los tipos de hora.</returns>
        public async Task<List<TipoHora>> ObtenerTodoAsync()
        {
            return (await GetAllAsync<TipoHoraDAO>()).Select(dao => dao.ToObject()).ToList();
        }

        /// <summary>
        /// Returns the DAO after InsertOrUpdateAsync so callers can read what was written,
        /// including IdApp.
        /// </summary>
        public async Task<TipoHoraDAO> GuardarAsync(TipoHora tipoHora)
        {
            TipoHoraDAO dao = TipoHoraDAO.Parse(tipoHora);
            await InsertOrUpdateAsync(dao);

            tipoHora.IdApp = dao.IdApp;

            return dao;
        }

        public TipoHoraDAO Guardar(TipoHora tipoHora)
        {
            TipoHoraDAO dao = TipoHoraDAO.Parse(tipoHora);
            InsertOrUpdate(dao);

            tipoHora.IdApp = dao.IdApp;

            return dao;
        }

        public void GuardarTodo(List<TipoHora> listaTiposHora)
        {
            // Every Guardar call runs inside this transaction, so one failure rolls back all
            // earlier saves in the list.
            DataBase.Conexion.BeginTransaction();
            try
            {
                foreach (var tipoHora in listaTiposHora)
                {
                    Guardar(tipoHora);
                }
                DataBase.Conexion.Commit();
            } catch (Exception err)
            {
                Console.WriteLine(err.StackTrace);
                DataBase.Conexion.Rollback();
                throw err;
            }
        }

        public async Task GuardarTodoAsync(List<TipoHora> listaTipoHoras)
        {
            // Unlike Guardar, the DAOs are built but their IdApp values are not copied back onto
            // the TipoHora models.
            var listaDaos = listaTipoHoras?.Select(TipoHora => TipoHoraDAO.Parse(TipoHora)).ToList();
            await DataBase.ConexionAsync.InsertAllAsync(listaDaos);
        }

        public async Task EliminarAsync(TipoHora tipoHora)
		{
            TipoHoraDAO dao = TipoHoraDAO.Parse(tipoHora);
            await DeleteAsync(dao);

            // Clearing IdApp marks the model as no longer stored.
            tipoHora.IdApp = null;
		}

        public void EliminarTodo()
        {
            // The delete-all runs in a transaction, so on failure the table is rolled back to its
            // prior content.
            DataBase.Conexion.BeginTransaction();
            try
            {
                DeleteAll<TipoHoraDAO>();
                DataBase.Conexion.Commit();
            }
            catch (Exception err)
            {
                Console.WriteLine(err.StackTrace);
                DataBase.Conexion.Rollback();
                throw err;
            }
        }

        public async Task EliminarTodoAsync()
        {
            await DeleteAllAsync<TipoHoraDAO>();
        }

        /// <summary>
        /// Maps a row id to its id_app value through a scalar query.
        /// </summary>
        public long? ObtenerIdApp(long? id)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("SELECT id_app");
            sb.Append(" FROM hora_tipo");
            sb.Append(" WHERE id = " + UtilidadesPersistencia.LongQuery(id));

            return EjecutarQueryEscalar<long?>(sb.ToString());
        }
    }
}
