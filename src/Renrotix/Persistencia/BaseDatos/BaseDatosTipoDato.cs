/*
 * Persists TipoDato models in the tipo_dato table through TipoDatoDAO, offering both synchronous
 * and asynchronous versions of reads, saves and full deletes. Single-row reads go either by IdApp
 * or by the id column and return null when nothing matches. The synchronous bulk save and delete
 * wrap their work in a transaction on DataBase.Conexion, rolling back and rethrowing on any
 * failure, while the asynchronous bulk versions call the inherited or connection helpers directly
 * with no transaction opened here.
 */
namespace RenleZa.Persistencia.BaseDatos
{
    using RenleZa.Nucleo.Modelo;
    using RenleZa.Persistencia.ModeloDAO;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Threading.Tasks;
    using RenleZa.Nucleo.Utilidades;

    public class BaseDatosTipoDato : BaseDatosModeloBase
    {
        public BaseDatosTipoDato() : base()
        {
        }

        public async Task<TipoDato> ObtenerConIdAppAsync(long idApp)
        {
            TipoDatoDAO dao = await FindByIdAppAsync<TipoDatoDAO>(idApp);
            return dao?.ToObject();
        }

        /// <summary>
        /// Queries by the id column, whereas ObtenerConIdAppAsync looks up by IdApp.
        /// </summary>
        public async Task<TipoDato> ObtenerAsync(long idTipoDato)
        {
            StringBuilder query = new StringBuilder();
            query.Append("SELECT * FROM tipo_dato");
            query.Append(" WHERE id = " + idTipoDato);

            TipoDatoDAO dao = await FindByQueryAsync<TipoDatoDAO>(query.ToString());

            return dao?.ToObject();
        }

        public TipoDato Obtener(long? idTipoDato)
        {
            StringBuilder query = new StringBuilder();
            query.Append("SELECT * FROM tipo_dato");
            // LongQuery formats the nullable id, so a null id still gives a complete WHERE clause.
            query.Append(" WHERE id = " + UtilidadesPersistencia.LongQuery(idTipoDato));

            TipoDatoDAO dao = FindByQuery<TipoDatoDAO>(query.ToString());

            return dao?.ToObject();
        }

        public async Task<List<TipoDato>> ObtenerTodoAsync()
        {
            return (await GetAllAsync<TipoDatoDAO>()).Select(dao => dao.ToObject()).ToList();
        }

        public async Task<TipoDatoDAO> GuardarAsync(TipoDato tipoDato)
        {
            var tipoDatoDAO = TipoDatoDAO.Parse(tipoDato);
            await InsertOrUpdateAsync(tipoDatoDAO);
            tipoDato.IdApp = tipoDatoDAO.IdApp;
            return tipoDatoDAO;
        }

        public TipoDatoDAO Guardar(TipoDato tipoDato)
        {
            var tipoDatoDAO = TipoDatoDAO.Parse(tipoDato);

            // Synchronous counterpart of GuardarAsync, used by GuardarTodo so each item is saved
            // inside the open transaction.
            InsertOrUpdate(tipoDatoDAO);
            tipoDato.IdApp = tipoDatoDAO.IdApp;
            return tipoDatoDAO;
        }

        public void GuardarTodo(List<TipoDato> listaTiposDato)
        {
            DataBase.Conexion.BeginTransaction();
            try
            {
                // Each item's IdApp is set as it is saved; a later failure rolls back the rows but
                // does not reset IdApp on items already processed.
                foreach (TipoDato TipoDato in listaTiposDato)
                {
                    Guardar(TipoDato);
                }
                DataBase.Conexion.Commit();
            }
            catch (Exception ex)
            {
                // The stack trace goes to the console, then the transaction is rolled back and the
                // same exception is rethrown with throw; so callers see the original failure.
                Console.WriteLine(ex.StackTrace);
                DataBase.Conexion.Rollback();
                throw;
            }
        }

        public async Task GuardarTodoAsync(List<TipoDato> listaTipoDatos)
        {
            // A null list stays null and is passed on as is; no IdApp is copied back onto the
            // models.
            var TipoDatoDao = listaTipoDatos?.Select(TipoDato => TipoDatoDAO.Parse(TipoDato)).ToList();
            await DataBase.ConexionAsync.InsertAllAsync(TipoDatoDao);
        }

        public async Task EliminarAsync(TipoDato tipoDato)
        {
            var tipoDatoDAO = TipoDatoDAO.Parse(tipoDato);
            await DeleteAsync(tipoDatoDAO);
            tipoDato.IdApp = null;
        }

        public void EliminarTodo()
        {
            DataBase.Conexion.BeginTransaction();
            try
            {
                DeleteAll<TipoDatoDAO>();
                // Commit runs only after DeleteAll returns, so a failure is rolled back and leaves
                // the table as it was.
                DataBase.Conexion.Commit();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
                DataBase.Conexion.Rollback();
                throw;
            }
        }

        public async Task EliminarTodoAsync()
        {
            await DeleteAllAsync<TipoDatoDAO>();
        }


        /// <summary>
        /// Maps an id column value to the row's id_app, with LongQuery formatting the nullable
        /// argument.
        /// </summary>
        public long? ObtenerIdApp(long? id)
        {
            StringBuilder query = new StringBuilder();
            query.Append("SELECT id_app");
            query.Append(" FROM tipo_dato");
            query.Append(" WHERE id = " + UtilidadesPersistencia.LongQuery(id));
            return EjecutarQueryEscalar<long?>(query.ToString());
        }

    }
}
