/*
 * Reads and writes Prioridad records in the prioridad table through PrioridadDAO. It looks up a
 * single row by id or IdApp, loads the whole table, and saves or deletes one record or all of
 * them. Single saves copy the resulting IdApp onto the model, and single deletes set it to null.
 * The synchronous bulk methods open a transaction on Conexion and commit only after every step
 * succeeds; on any exception they print the stack trace, roll back and rethrow. The async bulk
 * methods open no transaction here.
 */
using static RenleZa.Persistencia.DataBase;
using RenleZa.Nucleo.Modelo.ot2;
using RenleZa.Nucleo.Utilidades;
using RenleZa.Persistencia.ModeloDAO.ot2;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace RenleZa.Persistencia.BaseDatos.ot2
{
    public class BaseDatosPrioridad : BaseDatosModeloBase
    {
        public BaseDatosPrioridad() : base()
        {
        }

        public async Task<Prioridad?> ObtenerConIdAppAsync(long idApp)
        {
            var dao = await FindByIdAppAsync<PrioridadDAO>(idApp);
            return dao?.ToObject();
        }

        public Prioridad? Obtener(long? idPrioridad)
        {
            StringBuilder sqlComando = new();
            sqlComando.Append("SELECT * FROM prioridad");
            // The nullable id is formatted by UtilidadesPersistencia.LongQuery before it is
            // appended to the command.
            sqlComando.Append(" WHERE id = " + UtilidadesPersistencia.LongQuery(idPrioridad));

            var dao = FindByQuery<PrioridadDAO>(sqlComando.ToString());
            return dao?.ToObject();
        }

        public async Task<Prioridad?> ObtenerAsync(long? idPrioridad)
        {
            StringBuilder sqlComando = new();
            sqlComando.Append("SELECT * FROM prioridad");
            sqlComando.Append(" WHERE id = " + UtilidadesPersistencia.LongQuery(idPrioridad));

            var dao = await FindByQueryAsync<PrioridadDAO>(sqlComando.ToString());
            return dao?.ToObject();
        }

        public async Task<List<Prioridad>> ObtenerTodoAsync()
        {
            var daos = await GetAllAsync<PrioridadDAO>();
            // An empty table gives an empty list.
            var prioridades = daos.Select(dao => dao.ToObject()).ToList();
            return prioridades;
        }

        public async Task<PrioridadDAO?> GuardarAsync(Prioridad prioridad)
        {
            var dao = PrioridadDAO.Parse(prioridad);
            await InsertOrUpdateAsync(dao);
            // The model takes the DAO's IdApp after the write.
            prioridad.IdApp = dao.IdApp;
            return dao;
        }

        public PrioridadDAO? Guardar(Prioridad prioridad)
        {
            var dao = PrioridadDAO.Parse(prioridad);
            InsertOrUpdate(dao);
            prioridad.IdApp = dao.IdApp;
            return dao;
        }

        public void GuardarTodo(List<Prioridad> listaPrioridades)
        {
            // Guardar runs once per item inside this transaction. If the third of five items
            // throws, the rollback is issued and the exception rethrown, so the caller still sees
            // the failure.
            Conexion.BeginTransaction();
            try
            {
                foreach (Prioridad prioridad in listaPrioridades)
                {
                    Guardar(prioridad);
                }
                Conexion.Commit();
            }
            catch (Exception e)
            {
                Console.WriteLine(e.StackTrace);
                Conexion.Rollback();
                throw;
            }
        }

        public async Task GuardarTodoAsync(List<Prioridad> listaPrioridades)
        {
            // Unlike GuardarTodo, this does not go through InsertOrUpdate; the DAOs are handed to
            // InsertAllAsync, and the models' IdApp values are not updated afterward. A null list
            // gives a null listaDAO, which is passed on unchanged.
            var listaDAO = listaPrioridades?.Select(prioridad => PrioridadDAO.Parse(prioridad)).ToList();
            await ConexionAsync.InsertAllAsync(listaDAO, true);
        }

        public async Task EliminarAsync(Prioridad prioridad)
        {
            var dao = PrioridadDAO.Parse(prioridad);
            await DeleteAsync(dao);
            // Runs only if DeleteAsync completes.
            prioridad.IdApp = null;
        }

        public void EliminarTodo()
        {
            // The delete of every prioridad row is wrapped in a transaction, so a failure rolls
            // back and rethrows.
            Conexion.BeginTransaction();
            try
            {
                DeleteAll<PrioridadDAO>();
                Conexion.Commit();
            }
            catch (Exception e)
            {
                Console.WriteLine(e.StackTrace);
                Conexion.Rollback();
                throw;
            }
        }

        public async Task EliminarTodoAsync()
        {
            // No explicit transaction is opened here, unlike EliminarTodo.
            await DeleteAllAsync<PrioridadDAO>();
        }

        public long? ObtenerIdApp(long? id)
        {
            StringBuilder sqlComando = new();
            sqlComando.Append("SELECT id_app");
            sqlComando.Append(" FROM prioridad");
            sqlComando.Append(" WHERE id = " + UtilidadesPersistencia.LongQuery(id));
            // Returns the id_app of the row whose id matches, as a nullable long.
            return EjecutarQueryEscalar<long?>(sqlComando.ToString());
        }
    }
}
