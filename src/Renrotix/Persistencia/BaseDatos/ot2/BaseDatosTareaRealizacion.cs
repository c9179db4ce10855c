/*
 * Persists TareaRealizacion models in the tarea_realizacion table by converting them to and from
 * TareaRealizacionDAO. Rows are read either by server id, through a SELECT on the id column, or by
 * the app-side key, through FindByIdAppAsync. Single saves and deletes keep the model's IdApp in
 * step with the DAO after the write. The bulk saves and the blocking bulk delete run their work in
 * one transaction on the connection.
 */
using System.Linq;
using RenleZa.Nucleo.Modelo.ot2;
using RenleZa.Nucleo.Utilidades;
using RenleZa.Persistencia.BaseDatos;
using RenleZa.Persistencia.ModeloDAO.ot2;
using SQLite;

namespace RenleZa.Persistencia.BaseDatos.ot2;

public class BaseDatosTareaRealizacion : BaseDatosModeloBase {

    #region Constructores ###############################################################

    #endregion Constructores #############################################################

    #region Metodos públicos ############################################################

    /// <summary>
    /// Returns null when FindByIdAppAsync finds no DAO for that app key.
    /// </summary>
    public async Task<TareaRealizacion> ObtenerConIdAppAsync(long idApp) {
        var tareaRealizacionDAO = await FindByIdAppAsync<TareaRealizacionDAO>(idApp).ConfigureAwait(false);
        return tareaRealizacionDAO?.ToObject();
    }

    /// <summary>
    /// Looks the row up by the id column, not by id_app, and returns null when no row matches.
    /// </summary>
    public TareaRealizacion Obtener(long? idTareaRealizacion) {
        var query = new System.Text.StringBuilder();
        query.Append("SELECT * FROM tarea_realizacion");
        query.Append(" WHERE id = " + UtilidadesPersistencia.LongQuery(idTareaRealizacion));

        var tareaRealizacionDAO = FindByQuery<TareaRealizacionDAO>(query.ToString());
        return tareaRealizacionDAO?.ToObject();
    }

    public async Task<TareaRealizacion> ObtenerAsync(long? idTareaRealizacion) {
        var query = new System.Text.StringBuilder();
        query.Append("SELECT * FROM tarea_realizacion");
        query.Append(" WHERE id = " + UtilidadesPersistencia.LongQuery(idTareaRealizacion));

        var tareaRealizacionDAO = await FindByQueryAsync<TareaRealizacionDAO>(query.ToString()).ConfigureAwait(false);
        return tareaRealizacionDAO?.ToObject();
    }

    public async Task<List<TareaRealizacion>> ObtenerTodoAsync() {
        return (await GetAllAsync<TareaRealizacionDAO>().ConfigureAwait(false)).Select(dao => {
            return dao.ToObject();
        }).ToList();
    }

    /// <summary>
    /// After InsertOrUpdateAsync, the DAO's IdApp is copied onto the model, so the caller's object
    /// carries the key of the stored row.
    /// </summary>
    public async Task<TareaRealizacionDAO> GuardarAsync(TareaRealizacion tareaRealizacion) {
        var tareaRealizacionDAO = TareaRealizacionDAO.Parse(tareaRealizacion);

        await InsertOrUpdateAsync(tareaRealizacionDAO).ConfigureAwait(false);

        tareaRealizacion.IdApp = tareaRealizacionDAO.IdApp;

        return tareaRealizacionDAO;
    }

    public TareaRealizacionDAO Guardar(TareaRealizacion tareaRealizacion) {
        var tareaRealizacionDAO = TareaRealizacionDAO.Parse(tareaRealizacion);

        InsertOrUpdate(tareaRealizacionDAO);

        tareaRealizacion.IdApp = tareaRealizacionDAO.IdApp;

        return tareaRealizacionDAO;
    }

    /// <summary>
    /// Every Guardar runs in one transaction on the blocking connection. If any save throws, the
    /// stack trace is printed, the whole batch is rolled back and the exception is rethrown to the
    /// caller.
    /// </summary>
    public void GuardarTodo(List<TareaRealizacion> listaTareasRealizacion) {
        DataBase.Conexion.BeginTransaction();
        try {
            foreach (var tareaRealizacion in listaTareasRealizacion) {
                Guardar(tareaRealizacion);
            }

            DataBase.Conexion.Commit();
        } catch (Exception e) {
            System.Console.WriteLine(e.StackTrace);
            DataBase.Conexion.Rollback();
            throw;
        }
    }

    public async Task GuardarTodoAsync(List<TareaRealizacion>? listaTareaRealizaciones) {
        // Unlike GuardarTodo, this path uses InsertAllAsync, so rows are inserted rather than
        // inserted-or-updated, and the models' IdApp is not copied back. runInTransaction makes
        // the batch all-or-nothing.
        var listaDAO = listaTareaRealizaciones?.Select(TareaRealizacion => TareaRealizacionDAO.Parse(TareaRealizacion)).ToList();
        await DataBase.ConexionAsync.InsertAllAsync(listaDAO, runInTransaction: true).ConfigureAwait(false);
    }

    public async Task EliminarAsync(TareaRealizacion tareaRealizacion) {
        var tareaRealizacionDAO = TareaRealizacionDAO.Parse(tareaRealizacion);

        await DeleteAsync(tareaRealizacionDAO).ConfigureAwait(false);

        // Clearing IdApp means the model no longer carries the key of the deleted row.
        tareaRealizacion.IdApp = null;
    }

    /// <summary>
    /// Same transaction pattern as GuardarTodo: a failure rolls back the wipe and rethrows.
    /// </summary>
    public void EliminarTodo() {
        DataBase.Conexion.BeginTransaction();
        try {
            DeleteAll<TareaRealizacionDAO>();
            DataBase.Conexion.Commit();
        } catch (Exception e) {
            System.Console.WriteLine(e.StackTrace);
            DataBase.Conexion.Rollback();
            throw;
        }
    }

    public async Task EliminarTodoAsync() {
        await DeleteAllAsync<TareaRealizacionDAO>().ConfigureAwait(false);
    }

    /// <summary>
    /// Maps a server id to its app key by selecting only id_app for that row through a scalar
    /// query.
    /// </summary>
    public long? ObtenerIdApp(long? id) {
        var query = new System.Text.StringBuilder();
        query.Append("SELECT id_app");
        query.Append(" FROM tarea_realizacion");
        query.Append(" WHERE id = " + UtilidadesPersistencia.LongQuery(id));

        return EjecutarQueryEscalar<long?>(query.ToString());
    }

    #endregion Metodos públicos #########################################################

}
