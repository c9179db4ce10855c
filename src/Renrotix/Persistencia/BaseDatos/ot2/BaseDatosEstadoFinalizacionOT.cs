/*
 * Reads and writes EstadoFinalizacionOT objects in the estado_finalizacion_ot table by converting
 * them to and from EstadoFinalizacionOTDAO rows, using the BaseDatosModeloBase helpers in
 * synchronous and asynchronous variants. Reads return ToObject of the DAO found, or null when the
 * lookup yields none. Writes Parse the domain object into a new DAO, act on it and then update the
 * caller's IdApp. Rows carry two keys: id, used by the SQL lookups, and id_app, which ObtenerIdApp
 * fetches for a given id.
 */
using RenleZa.Nucleo.Modelo.ot2;
using RenleZa.Nucleo.Utilidades;
using RenleZa.Persistencia.ModeloDAO.ot2;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace RenleZa.Persistencia.BaseDatos.ot2{
    public class BaseDatosEstadoFinalizacionOT : BaseDatosModeloBase {
        public BaseDatosEstadoFinalizacionOT() {
        }
        /// <summary>
        /// Looks up by the id_app key rather than by id.
        /// </summary>
        public async Task<EstadoFinalizacionOT> ObtenerConIdAppAsync(long idApp) {
            return (await FindByIdAppAsync<EstadoFinalizacionOTDAO>(idApp))?.ToObject();
        }
        /// <summary>
        /// The id is formatted through LongQuery and concatenated into the SQL text; the
        /// null-conditional ToObject returns null when FindByQuery finds no row.
        /// </summary>
        public EstadoFinalizacionOT Obtener(long idEstadoFinalizacionOT) {
            StringBuilder sbQuery = new StringBuilder();
            sbQuery.Append("SELECT * FROM estado_finalizacion_ot");
            sbQuery.Append(" WHERE id = " + UtilidadesPersistencia.LongQuery(idEstadoFinalizacionOT));
            return FindByQuery<EstadoFinalizacionOTDAO>(sbQuery.ToString())?.ToObject();
        }
        public async Task<EstadoFinalizacionOT> ObtenerAsync(long idEstadoFinalizacionOT) {
            StringBuilder sbQuery = new StringBuilder();
            sbQuery.Append("SELECT * FROM estado_finalizacion_ot");
            sbQuery.Append(" WHERE id = " + UtilidadesPersistencia.LongQuery(idEstadoFinalizacionOT));
            return (await FindByQueryAsync<EstadoFinalizacionOTDAO>(sbQuery.ToString()))?.ToObject();
        }
        public async Task<List<EstadoFinalizacionOT>> ObtenerTodoAsync() {
            return (await GetAllAsync<EstadoFinalizacionOTDAO>()).Select(dao => dao.ToObject()).ToList();
        }
        /// <summary>
        /// Copies the IdApp that the DAO holds after InsertOrUpdateAsync back onto the caller's
        /// object, so that object carries the stored row's key.
        /// </summary>
        public async Task<EstadoFinalizacionOTDAO> GuardarAsync(EstadoFinalizacionOT EstadoFinalizacionOT) {
            EstadoFinalizacionOTDAO EstadoFinalizacionOTDAO = EstadoFinalizacionOTDAO.Parse(EstadoFinalizacionOT);
            await InsertOrUpdateAsync(EstadoFinalizacionOTDAO);
            EstadoFinalizacionOT.IdApp = EstadoFinalizacionOTDAO.IdApp;
            return EstadoFinalizacionOTDAO;
        }
        public EstadoFinalizacionOTDAO Guardar(EstadoFinalizacionOT estadoFinalizacionOT) {
            EstadoFinalizacionOTDAO estadoFinalizacionOTDAO = EstadoFinalizacionOTDAO.Parse(estadoFinalizacionOT);
            InsertOrUpdate(estadoFinalizacionOTDAO);
            estadoFinalizacionOT.IdApp = estadoFinalizacionOTDAO.IdApp;
            return estadoFinalizacionOTDAO;
        }
        /// <summary>
        /// Clears IdApp after the delete, so the object no longer points at a stored row.
        /// </summary>
        public async Task EliminarAsync(EstadoFinalizacionOT EstadoFinalizacionOT) {
            EstadoFinalizacionOTDAO EstadoFinalizacionOTDAO = EstadoFinalizacionOTDAO.Parse(EstadoFinalizacionOT);
            await DeleteAsync(EstadoFinalizacionOTDAO);
            EstadoFinalizacionOT.IdApp = null;
        }
        public void Eliminar(EstadoFinalizacionOT EstadoFinalizacionOT) {
            EstadoFinalizacionOTDAO estadoFinalizacionOTDAO = EstadoFinalizacionOTDAO.Parse(EstadoFinalizacionOT);
            Delete(estadoFinalizacionOTDAO);
            EstadoFinalizacionOT.IdApp = null;
        }
        /// <summary>
        /// Maps an id to its id_app; the nullable id goes through LongQuery like the other lookups.
        /// </summary>
        public long? ObtenerIdApp(long? id) {
            StringBuilder sbQuery = new StringBuilder();
            sbQuery.Append("SELECT id_app");
            sbQuery.Append(" FROM estado_finalizacion_ot");
            sbQuery.Append(" WHERE id = " + UtilidadesPersistencia.LongQuery(id));
            return EjecutarQueryEscalar<long?>(sbQuery.ToString());
        }
        /// <summary>
        /// Saves the whole list in one transaction: the first failing Guardar prints its stack
        /// trace, rolls back every save made so far and is rethrown with throw, which keeps the
        /// original exception.
        /// </summary>
        public void GuardarTodo(List<EstadoFinalizacionOT> listaEstadoFinalizacionOTes) {
            DataBase.Conexion.BeginTransaction();
            try {
                foreach (var estadoFinalizacionOT in listaEstadoFinalizacionOTes) {
                    Guardar(estadoFinalizacionOT);
                }
                DataBase.Conexion.Commit();
            } catch (Exception e) {
                Console.WriteLine(e.StackTrace);
                DataBase.Conexion.Rollback();
                throw;
            }
        }
        /// <summary>
        /// Unlike GuardarTodo, this inserts every DAO with InsertAllAsync instead of
        /// InsertOrUpdate, opens no explicit transaction and does not copy IdApp back onto the
        /// domain objects.
        /// </summary>
        public async Task GuardarTodoAsync(List<EstadoFinalizacionOT> listaEstadoFinalizacionOTes) {
            List<EstadoFinalizacionOTDAO> listaEstadoFinalizacionOTDAOs = listaEstadoFinalizacionOTes?.Select(estadoFinalizacionOT => EstadoFinalizacionOTDAO.Parse(estadoFinalizacionOT)).ToList();
            await DataBase.ConexionAsync.InsertAllAsync(listaEstadoFinalizacionOTDAOs);
        }
        /// <summary>
        /// Deletes every row inside a transaction and rolls back and rethrows on failure;
        /// EliminarTodoAsync below calls DeleteAllAsync without an explicit transaction.
        /// </summary>
        public void EliminarTodo() {
            DataBase.Conexion.BeginTransaction();
            try {
                DeleteAll<EstadoFinalizacionOTDAO>();
                DataBase.Conexion.Commit();
            } catch (Exception e) {
                Console.WriteLine(e.StackTrace);
                DataBase.Conexion.Rollback();
                throw;
            }
        }
        public async Task EliminarTodoAsync() {
            await DeleteAllAsync<EstadoFinalizacionOTDAO>();
        }
    }
}
