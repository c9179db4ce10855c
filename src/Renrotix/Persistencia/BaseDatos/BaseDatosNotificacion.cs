/*
 * Reads and writes rows of the notificacion table, converting between NotificacionDAO rows and
 * Notificacion models through the DAO's Parse and ToObject. Lookups use either hand-built SQL
 * strings or the inherited helpers keyed on IdApp, and each single-row read returns null when no
 * DAO is found. Saves and deletes keep IdApp on the caller's model in step with the stored row, so
 * the same object can be saved again or treated as unsaved afterwards. Bulk maintenance covers
 * counting unread rows, marking every row read, and pruning rows older than a date.
 */
namespace Renrotix.Persistencia.BaseDatos
{
    using Renrotix.Nucleo.Modelo;
    using Renrotix.Persistencia.ModeloDAO;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Threading.Tasks;
    using Renrotix.Nucleo.Utilidades;

    public class BaseDatosNotificacion : BaseDatosModeloBase
    {
        public BaseDatosNotificacion() : base()
        {
        }

        /// <summary>
        /// Maps a value of the id column to that row's id_app; LongQuery formats the nullable
        /// argument into the SQL text.
        /// </summary>
        public long? ObtenerIdApp(long? id)
        {
            StringBuilder query = new StringBuilder();
            query.Append("SELECT id_app");
            query.Append(" FROM notificacion");
            query.Append(" WHERE id = " + UtilidadesPersistencia.LongQuery(id));
            return EjecutarQueryEscalar<long?>(query.ToString());
        }

        /// <summary>
        /// Returns the raw DAO rather than a model; the non-nullable id is concatenated directly
        /// because it can never be null.
        /// </summary>
        public async Task<NotificacionDAO> ObtenerDAOAsync(long idNotificacion)
        {
            StringBuilder query = new StringBuilder();
            query.Append("SELECT * FROM notificacion");
            query.Append(" WHERE id = " + idNotificacion);

            return await FindByQueryAsync<NotificacionDAO>(query.ToString());
        }

        public async Task<Notificacion> ObtenerConIdAppAsync(long idApp)
        {
            NotificacionDAO notificacionDao = await FindByIdAppAsync<NotificacionDAO>(idApp);
            return notificacionDao?.ToObject();
        }

        /// <summary>
        /// Looks up by the id column, unlike ObtenerConIdAppAsync which looks up by IdApp; both
        /// give null when no row matches.
        /// </summary>
        public async Task<Notificacion> ObtenerAsync(long idNotificacion)
        {
            NotificacionDAO notificacionDao = await ObtenerDAOAsync(idNotificacion);
            return notificacionDao?.ToObject();
        }

        public async Task<List<Notificacion>> ObtenerListaAsync(int pagina, int elementosPagina)
        {
            StringBuilder query = new StringBuilder();
            query.Append("SELECT * FROM notificacion");
            // Rows with no fecha_recibida sort by fecha instead; e.g. a row whose fecha_recibida
            // is null and whose fecha is noon sorts as if it had been received at noon.
            query.Append(" ORDER BY COALESCE(fecha_recibida,fecha) DESC");

            return (await EjecutarQueryTablaAsync<NotificacionDAO>(query.ToString(), pagina, elementosPagina)).Select(dao => dao.ToObject()).ToList();
        }

        public async Task GuardarTodoAsync(List<Notificacion> listaNotificaciones)
        {
            // A null list stays null and is passed on as is; unlike GuardarAsync, no IdApp is
            // copied back onto the models.
            var notificacionDao = listaNotificaciones?.Select(notificacion => NotificacionDAO.Parse(notificacion)).ToList();
            await DataBase.ConexionAsync.InsertAllAsync(notificacionDao);
        }

        public async Task<NotificacionDAO> GuardarAsync(Notificacion notificacion)
        {
            var notificacionDAO = NotificacionDAO.Parse(notificacion);
            await InsertOrUpdateAsync(notificacionDAO);
            // Copies the IdApp left on the DAO by the insert or update onto the model, so later
            // saves or deletes of the same object refer to the same row.
            notificacion.IdApp = notificacionDAO.IdApp;
            return notificacionDAO;
        }

        public async Task EliminarAsync(Notificacion notificacion)
        {
            var notificacionDao = NotificacionDAO.Parse(notificacion);
            
            await DeleteAsync(notificacionDao);
            // Clears IdApp so the model no longer points at the deleted row.
            notificacion.IdApp = null;
        }

        public async Task<int> Count()
        {
            return await CountAsync<NotificacionDAO>();
        }

        public async Task<int> ContarNotificacionesNoLeidas()
        {
            StringBuilder query = new StringBuilder();
            // Counts only rows whose pendiente_leer is 1.
            query.Append("SELECT COUNT(pendiente_leer)");
            query.Append(" FROM notificacion");
            query.Append(" WHERE pendiente_leer= 1");

            return await EjecutarQueryEscalarAsync<int>(query.ToString());
        }

        public async Task MarcarNotificacionesComoLeidas()
        {
            StringBuilder query = new StringBuilder();
            query.Append("UPDATE notificacion");
            // There is no WHERE clause, so every row in the table is set to read.
            query.Append(" SET pendiente_leer = " + 0);

            await EjecutarQueryEscalarAsync<int>(query.ToString());
        }

        public async Task EliminarTodoAsync()
        {
            await DeleteAllAsync<NotificacionDAO>();
        }

        public async Task<DateTime?> ObtenerFechaUltimaNotificacionRecibida()
        {
            StringBuilder query = new StringBuilder();
            query.Append("SELECT fecha");
            query.Append(" FROM notificacion");
            // Orders by fecha, not fecha_recibida, so the result is the newest fecha among all
            // rows.
            query.Append(" ORDER BY fecha DESC");
            query.Append(" LIMIT 1");

            return await EjecutarQueryEscalarAsync<DateTime?>(query.ToString());
        }

        public async Task EliminarAnterioresAsync(DateTime fecha)
        {
            StringBuilder query = new StringBuilder();
            query.Append("DELETE FROM notificacion");
            // The comparison is strict, so a row whose fecha equals the cutoff is kept.
            query.Append(" WHERE fecha < " + UtilidadesPersistencia.DateTimeQuery(fecha));
            await EjecutarQueryAsync(query.ToString());
        }
        /// <summary>
        /// Hides the inherited Exists with new and checks by IdApp, so the argument is treated as
        /// an IdApp rather than an id column value.
        /// </summary>
        public new bool Exists(long id)
        {
            return base.ExistsByIdApp<NotificacionDAO>(id);
        }

    }
}
