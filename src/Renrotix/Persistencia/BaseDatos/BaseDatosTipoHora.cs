using Renrotix.Nucleo.Modelo;
using Renrotix.Nucleo.Utilidades;
using Renrotix.Persistencia.ModeloDAO;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace Renrotix.Persistencia.BaseDatos
{
    /// <summary>
    /// Stores hour types in the hora_tipo table; it follows the same rules as the document-type
    /// store.
    /// </summary>
    public class BaseDatosTipoHora : BaseDatosModeloBase
    {
        public BaseDatosTipoHora() : base()
        {
        }

        /// <summary>
        /// Looks up by the local id; returns null when no row matches.
        /// </summary>
        public async Task<TipoHora> ObtenerConIdAppAsync(long idApp)
        {
            TipoHoraDAO dao = await FindByIdAppAsync<TipoHoraDAO>(idApp);
            return dao?.ToObject();
        }

        /// <summary>
        /// Método para obtener un tipo de hora por su id
        /// </summary>
        /// <param name="idTipoHora">Id del tipo de hora a buscar</param>
        /// <returns>Objeto tipo hora con los datos</returns>
        public async Task<TipoHora> ObtenerAsync(long idTipoHora)
        {
            StringBuilder query = new StringBuilder();
            query.Append("SELECT * FROM hora_tipo");
            query.Append(" WHERE id = " + idTipoHora.ToString());
            TipoHoraDAO dao = await FindByQueryAsync<TipoHoraDAO>(query.ToString());
            return dao?.ToObject();
        }

        /// <summary>
        /// Método para buscar los tipos de hora
        /// </summary>
        /// <param name="pagina">Número de página (primera página es 0)</param>
        /// <param name="numeroElementosPorPagina">Número de elementos que tendrá la página</param>
        /// <param name="nombreBusqueda">Texto a buscar</param>
        public async Task<List<TipoHora>> ObtenerAsync(int? pagina, int? numeroElementosPorPagina, string nombreBusqueda)
        {
            StringBuilder query = new StringBuilder();
            query.Append("SELECT * FROM hora_tipo");
            // Unlike the document-type store, paging is skipped when the page size is null, so a
            // null size returns every row.
            if (numeroElementosPorPagina != null && (nombreBusqueda == null || nombreBusqueda.Trim().Count() == 0))
            {
                query.Append(" LIMIT " + numeroElementosPorPagina.ToString());
                // A null page with a set size starts at the first page.
                query.Append(" OFFSET " + ((pagina ?? 0) * numeroElementosPorPagina).ToString());
            }

            List<TipoHoraDAO> listaTipoHoraDAO = await FindByQueryListAsync<TipoHoraDAO>(query.ToString());
            // Filters on Nombre; rows with a blank name are never returned.
            return listaTipoHoraDAO.Where(dao => !string.IsNullOrWhiteSpace(dao.Nombre) && UtilidadesPersistencia.CompararCadenas(dao.Nombre, nombreBusqueda)).Select(dao => dao.ToObject()).ToList();
        }

        /// <summary>
        /// Método para obtener todos los tipos de hora
        /// </summary>
        /// <returns>La lista con todos los tipos de hora</returns>
        public async Task<List<TipoHora>> ObtenerTodoAsync()
        {
            return (await GetAllAsync<TipoHoraDAO>()).Select(dao => dao.ToObject()).ToList();
        }

        /// <summary>
        /// Copies the local id back so later saves of the same model update its row.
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

        /// <summary>
        /// Método para guardar todos los tipos de hora
        /// </summary>
        /// <param name="listaTiposHora">Lista de tipos de hora</param>
        public void GuardarTodo(List<TipoHora> listaTiposHora)
        {
            // All-or-nothing: one failing item rolls back the whole list and the exception is
            // rethrown.
            DataBase.Conexion.BeginTransaction();
            try
            {
                foreach (TipoHora tipoHora in listaTiposHora)
                {
                    Guardar(tipoHora);
                }
                DataBase.Conexion.Commit();
            }
            catch (Exception e)
            {
                Console.WriteLine(e.StackTrace);
                DataBase.Conexion.Rollback();
                throw;
            }
        }

        public async Task GuardarTodoAsync(List<TipoHora> listaTipoHoras)
        {
            // Insert-only bulk path; the local ids are not written back to the models.
            List<TipoHoraDAO> listDAO = listaTipoHoras == null ? null : listaTipoHoras.Select(TipoHora => TipoHoraDAO.Parse(TipoHora)).ToList();
            await DataBase.ConexionAsync.InsertAllAsync(listDAO, runInTransaction: true);
        }

        public async Task EliminarAsync(TipoHora tipoHora)
        {
            TipoHoraDAO dao = TipoHoraDAO.Parse(tipoHora);
            await DeleteAsync(dao);
            // The local id is cleared so the model counts as unsaved again.
            tipoHora.IdApp = null;
        }

        /// <summary>
        /// Método para eliminar todos los tipos de horas
        /// </summary>
        public void EliminarTodo()
        {
            // Runs in a transaction that rolls back and rethrows on failure.
            DataBase.Conexion.BeginTransaction();
            try
            {
                DeleteAll<TipoHoraDAO>();
                DataBase.Conexion.Commit();
            }
            catch (Exception e)
            {
                Console.WriteLine(e.StackTrace);
                DataBase.Conexion.Rollback();
                throw;
            }
        }

        public async Task EliminarTodoAsync()
        {
            await DeleteAllAsync<TipoHoraDAO>();
        }

        public long? ObtenerIdApp(long? id)
        {
            StringBuilder query = new StringBuilder();
            query.Append("SELECT id_app");
            query.Append(" FROM hora_tipo");
            // LongQuery formats the nullable id; no matching row yields null.
            query.Append(" WHERE id = " + UtilidadesPersistencia.LongQuery(id));
            return EjecutarQueryEscalar<long?>(query.ToString());
        }
    }
}
