/*
 * Keeps the solicitud_tipo table in step with SolicitudTipo models through SolicitudTipoDAO, using
 * Parse before writes and ToObject after reads. It offers lookups by id or IdApp in blocking and
 * async forms, a full load, single and bulk saves, and single or full deletes. After a single save
 * the model takes the DAO's IdApp, and after a single delete its IdApp is set to null. GuardarTodo
 * and EliminarTodo wrap their work in a transaction on Conexion: they commit only if every step
 * succeeds, and otherwise print the stack trace, roll back and rethrow. Their async versions open
 * no transaction.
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
    public class BaseDatosSolicitudTipo : BaseDatosModeloBase
    {
        public BaseDatosSolicitudTipo() : base()
        {
        }

        public async Task<SolicitudTipo?> ObtenerConIdAppAsync(long idApp)
        {
            var dao = await FindByIdAppAsync<SolicitudTipoDAO>(idApp);
            return dao?.ToObject();
        }

        public SolicitudTipo? Obtener(long idSolicitudTipo)
        {
            StringBuilder sqlComando = new();
            sqlComando.Append("SELECT * FROM solicitud_tipo");
            // The id is formatted by UtilidadesPersistencia.LongQuery before it is added to the
            // command.
            sqlComando.Append(" WHERE id = " + UtilidadesPersistencia.LongQuery(idSolicitudTipo));

            var dao = FindByQuery<SolicitudTipoDAO>(sqlComando.ToString());
            // Returns null when no row matches, because the null DAO skips ToObject.
            return dao?.ToObject();
        }

        public async Task<SolicitudTipo?> ObtenerAsync(long idSolicitudTipo)
        {
            StringBuilder sqlComando = new();
            sqlComando.Append("SELECT * FROM solicitud_tipo");
            sqlComando.Append(" WHERE id = " + UtilidadesPersistencia.LongQuery(idSolicitudTipo));

            // Builds the same command as Obtener but awaits FindByQueryAsync instead of blocking.
            var dao = await FindByQueryAsync<SolicitudTipoDAO>(sqlComando.ToString());
            return dao?.ToObject();
        }

        public async Task<List<SolicitudTipo>> ObtenerTodoAsync()
        {
            var daos = await GetAllAsync<SolicitudTipoDAO>();
            // Each row is converted to a model; an empty table returns an empty list.
            var listaSolicitudTipos = daos.Select(dao => dao.ToObject()).ToList();
            return listaSolicitudTipos;
        }

        public async Task<SolicitudTipoDAO?> GuardarAsync(SolicitudTipo solicitudTipo)
        {
            var dao = SolicitudTipoDAO.Parse(solicitudTipo);
            await InsertOrUpdateAsync(dao);
            // The model's IdApp is overwritten with the DAO's value after the write.
            solicitudTipo.IdApp = dao.IdApp;
            return dao;
        }

        public SolicitudTipoDAO? Guardar(SolicitudTipo solicitudTipo)
        {
            var dao = SolicitudTipoDAO.Parse(solicitudTipo);
            InsertOrUpdate(dao);
            solicitudTipo.IdApp = dao.IdApp;
            return dao;
        }

        public void GuardarTodo(List<SolicitudTipo> listaSolicitudTipos)
        {
            Conexion.BeginTransaction();
            try
            {
                // Each item is saved in order inside the open transaction. An exception on any
                // item jumps to the catch, which rolls back and rethrows instead of committing a
                // partial batch.
                foreach (SolicitudTipo solicitudTipo in listaSolicitudTipos)
                {
                    Guardar(solicitudTipo);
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

        public async Task GuardarTodoAsync(List<SolicitudTipo> listaSolicitudTipos)
        {
            // The models go straight to InsertAllAsync instead of InsertOrUpdate, and their IdApp
            // values are not written back. A null list gives a null listaDAO that is passed on
            // unchanged.
            var listaDAO = listaSolicitudTipos?.Select(SolicitudTipo => SolicitudTipoDAO.Parse(SolicitudTipo)).ToList();
            await ConexionAsync.InsertAllAsync(listaDAO, true);
        }

        public async Task EliminarAsync(SolicitudTipo solicitudTipo)
        {
            var dao = SolicitudTipoDAO.Parse(solicitudTipo);
            await DeleteAsync(dao);
            // Reached only if DeleteAsync does not throw.
            solicitudTipo.IdApp = null;
        }

        public void EliminarTodo()
        {
            Conexion.BeginTransaction();
            try
            {
                // Deletes every SolicitudTipoDAO row inside the transaction, so a failure rolls
                // back and rethrows.
                DeleteAll<SolicitudTipoDAO>();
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
            // Unlike EliminarTodo, no transaction is opened here around the delete.
            await DeleteAllAsync<SolicitudTipoDAO>();
        }

        public long? ObtenerIdApp(long? id)
        {
            StringBuilder sqlComando = new();
            sqlComando.Append("SELECT id_app");
            sqlComando.Append(" FROM solicitud_tipo");
            sqlComando.Append(" WHERE id = " + UtilidadesPersistencia.LongQuery(id));
            // Returns only the id_app column of the matching row, as a nullable long.
            return EjecutarQueryEscalar<long?>(sqlComando.ToString());
        }
    }
}
