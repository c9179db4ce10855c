/*
 * Persists TipoDatoSencillo models in the tipo_dato_sencillo table, converting through
 * TipoDatoSencilloDAO.Parse and ToObject, in matching synchronous and asynchronous forms. Reads go
 * by IdApp, by the id column, or over the whole table, and a missing row yields null. Guardar and
 * GuardarAsync copy the DAO's IdApp back onto the model after the insert or update, and the
 * Eliminar methods clear it. GuardarTodo and EliminarTodo run on DataBase.Conexion inside one
 * transaction that commits at the end or is rolled back and rethrown on error; their async
 * counterparts open no transaction here.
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

    public class BaseDatosTipoDatoSencillo : BaseDatosModeloBase
    {
        public BaseDatosTipoDatoSencillo() : base()
        {
        }

        public async Task<TipoDatoSencillo> ObtenerConIdAppAsync(long idApp)
        {
            TipoDatoSencilloDAO dao = await FindByIdAppAsync<TipoDatoSencilloDAO>(idApp);
            return dao?.ToObject();
        }

        /// <summary>
        /// The non-nullable id goes straight into the SQL text; the nullable overload Obtener
        /// formats it with LongQuery instead.
        /// </summary>
        public async Task<TipoDatoSencillo> ObtenerAsync(long idTipoDatoSencillo)
        {
            StringBuilder query = new StringBuilder();
            query.Append("SELECT * FROM tipo_dato_sencillo");
            query.Append(" WHERE id = " + idTipoDatoSencillo);

            TipoDatoSencilloDAO dao = await FindByQueryAsync<TipoDatoSencilloDAO>(query.ToString());

            return dao?.ToObject();
        }

        public TipoDatoSencillo Obtener(long? idTipoDatoSencillo)
        {
            StringBuilder query = new StringBuilder();
            query.Append("SELECT * FROM tipo_dato_sencillo");
            // LongQuery formats the nullable id, so a null id still gives a complete WHERE clause.
            query.Append(" WHERE id = " + UtilidadesPersistencia.LongQuery(idTipoDatoSencillo));

            TipoDatoSencilloDAO dao = FindByQuery<TipoDatoSencilloDAO>(query.ToString());

            return dao?.ToObject();
        }

        public async Task<List<TipoDatoSencillo>> ObtenerTodoAsync()
        {
            // Loads every row through GetAllAsync and maps each DAO to a model.
            return (await GetAllAsync<TipoDatoSencilloDAO>()).Select(dao => dao.ToObject()).ToList();
        }

        public async Task<TipoDatoSencilloDAO> GuardarAsync(TipoDatoSencillo tipoDatoSencillo)
        {
            var tipoDatoSencilloDAO = TipoDatoSencilloDAO.Parse(tipoDatoSencillo);
            await InsertOrUpdateAsync(tipoDatoSencilloDAO);
            tipoDatoSencillo.IdApp = tipoDatoSencilloDAO.IdApp;
            return tipoDatoSencilloDAO;
        }

        public TipoDatoSencilloDAO Guardar(TipoDatoSencillo tipoDatoSencillo)
        {
            var tipoDatoSencilloDAO = TipoDatoSencilloDAO.Parse(tipoDatoSencillo);
            
            InsertOrUpdate(tipoDatoSencilloDAO);
            // The IdApp left on the DAO by InsertOrUpdate is copied to the model, so the same
            // object refers to the stored row afterwards.
            tipoDatoSencillo.IdApp = tipoDatoSencilloDAO.IdApp;
            return tipoDatoSencilloDAO;
        }

        public void GuardarTodo(List<TipoDatoSencillo> listaTiposDatoSencillo)
        {
            // The transaction starts before the loop so all items commit together or none do.
            DataBase.Conexion.BeginTransaction();
            try
            {
                foreach (TipoDatoSencillo TipoDatoSencillo in listaTiposDatoSencillo)
                {
                    Guardar(TipoDatoSencillo);
                }
                DataBase.Conexion.Commit();
            }
            catch (Exception ex)
            {
                // Prints the stack trace, rolls back every save made in the loop, and rethrows the
                // original exception unchanged.
                Console.WriteLine(ex.StackTrace);
                DataBase.Conexion.Rollback();
                throw;
            }
        }

        public async Task GuardarTodoAsync(List<TipoDatoSencillo> listaTipoDatoSencillos)
        {
            // No transaction and no IdApp copy-back here; a null list is passed on as null.
            var TipoDatoSencilloDao = listaTipoDatoSencillos?.Select(TipoDatoSencillo => TipoDatoSencilloDAO.Parse(TipoDatoSencillo)).ToList();
            await DataBase.ConexionAsync.InsertAllAsync(TipoDatoSencilloDao);
        }

        public async Task EliminarAsync(TipoDatoSencillo tipoDatoSencillo)
        {
            var tipoDatoSencilloDAO = TipoDatoSencilloDAO.Parse(tipoDatoSencillo);
            
            await DeleteAsync(tipoDatoSencilloDAO);
            // Clearing IdApp marks the model as no longer stored.
            tipoDatoSencillo.IdApp = null;
        }

        public void EliminarTodo()
        {
            DataBase.Conexion.BeginTransaction();
            try
            {
                // Runs inside the transaction, so the delete is undone if it throws before Commit.
                DeleteAll<TipoDatoSencilloDAO>();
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
            await DeleteAllAsync<TipoDatoSencilloDAO>();
        }


        public long? ObtenerIdApp(long? id)
        {
            StringBuilder query = new StringBuilder();
            query.Append("SELECT id_app");
            query.Append(" FROM tipo_dato_sencillo");
            query.Append(" WHERE id = " + UtilidadesPersistencia.LongQuery(id));
            // Returns the id_app for a given id column value; LongQuery formats the nullable id.
            return EjecutarQueryEscalar<long?>(query.ToString());
        }
    }
}
