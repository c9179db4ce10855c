/*
 * Reads and writes notifications in the notificacion table, converting between the Notificacion
 * model and NotificacionDAO. Rows are found either by the id column or by IdApp, the key the
 * inherited helpers look up. Single saves and deletes update the model's IdApp, so the caller's
 * object stays in step with the stored row. Read-state counters and date-based cleanup are built
 * as SQL text and run through the inherited query helpers.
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
using Microsoft.Maui.Controls.PlatformConfiguration;

namespace RenleZa.Persistencia.BaseDatos
{
    public class BaseDatosNotificacion : BaseDatosModeloBase
    {
        public BaseDatosNotificacion() : base() { }


        /// <summary>
        /// Maps an id column value to the row's id_app; the id is formatted by LongQuery before it
        /// goes into the SQL text.
        /// </summary>
        public long? ObtenerIdApp(long? id)
        {
            StringBuilder sql = new StringBuilder();
            sql.Append($"SELECT id_app");
            sql.Append($" FROM notificacion");
            sql.Append($" WHERE id = {UtilidadesPersistencia.LongQuery(id)}");
            return EjecutarQueryEscalar<long?>(sql.ToString());
        }


        public async Task<NotificacionDAO> ObtenerDAOAsync(long idNotificacion)
        {
            StringBuilder sql = new StringBuilder();
            sql.Append($"SELECT * FROM notificacion");
            sql.Append($" WHERE id = {idNotificacion}");
            return await FindByQueryAsync<NotificacionDAO>(sql.ToString());
        }

        /// <summary>
        /// Looks the row up by IdApp through the base class; when no DAO comes back the result is
        /// null rather than a model.
        /// </summary>
        public async Task<Notificacion> ObtenerConIdAppAsync(long idApp)
        {
            var daoToObject = await FindByIdAppAsync<NotificacionDAO>(idApp);
            return daoToObject?.ToObject();
        }

        public async Task<Notificacion> ObtenerAsync(long idNotificacion)
        {
            var daoToObject = await ObtenerDAOAsync(idNotificacion);
            return daoToObject?.ToObject();
        }

        public async Task<List<Notificacion>> ObtenerListaAsync(int pagina, int elementosPagina)
        {
            StringBuilder sql = new StringBuilder();
            sql.Append("SELECT * FROM notificacion");
            // A row without fecha_recibida sorts by its fecha. For example, a row received at
            // 10:00 and a row with only a fecha of 11:00 come back with the 11:00 row first. The
            // paging values are passed to EjecutarQueryTablaAsync unchanged.
            sql.Append(" ORDER BY COALESCE(fecha_recibida,fecha) DESC");
            var lista = await EjecutarQueryTablaAsync<NotificacionDAO>(sql.ToString(), pagina, elementosPagina);
            return lista.Select(dao => dao.ToObject()).ToList();
        }

        /// <summary>
        /// Inserts the whole list in one InsertAllAsync call on the async connection; unlike
        /// GuardarAsync, this does not write IdApp back to the models.
        /// </summary>
        public async Task GuardarTodoAsync(List<Notificacion> listaNotificaciones)
        {
            List<NotificacionDAO> lista = listaNotificaciones?.Select(notificacion => NotificacionDAO.Parse(notificacion)).ToList();
            await DataBase.ConexionAsync.InsertAllAsync(lista);

        }

        public async Task<NotificacionDAO> GuardarAsync(Notificacion notificacion)
        {
            NotificacionDAO notificacionDAO = NotificacionDAO.Parse(notificacion);
            await InsertOrUpdateAsync(notificacionDAO);
            // Copies IdApp from the DAO after the save, so the caller's model carries the key the
            // DAO holds once the row is written.
            notificacion.IdApp = notificacionDAO.IdApp;
            return notificacionDAO;
        }

        public async Task EliminarAsync(Notificacion notificacion)
        {
            NotificacionDAO notificacionDAO = NotificacionDAO.Parse(notificacion);
            await DeleteAsync(notificacionDAO);
            // Clears IdApp so the model no longer points at the deleted row.
            notificacion.IdApp = null;
        }

        public async Task<int> Count()
        {
            return await CountAsync<NotificacionDAO>();
        }

        public async Task<int> ContarNotificacionesNoLeidas()
        {
            StringBuilder sql = new StringBuilder();
            sql.Append($"SELECT COUNT(pendiente_leer)");
            sql.Append($" FROM notificacion");
            // Counts the rows whose pendiente_leer equals 1, the flag value that
            // MarcarNotificacionesComoLeidas replaces with 0.
            sql.Append($" WHERE pendiente_leer= {1}");
            return await EjecutarQueryEscalarAsync<int>(sql.ToString());
        }


        public async Task MarcarNotificacionesComoLeidas()
        {
            StringBuilder sql = new StringBuilder();
            sql.Append($"UPDATE notificacion");
            // There is no WHERE clause, so every row in the table is set to 0, not only the unread
            // ones.
            sql.Append($" SET pendiente_leer = {0}");

            await EjecutarQueryEscalarAsync<int>(sql.ToString());
        }

        public async Task EliminarTodoAsync()
        {
            await DeleteAllAsync<NotificacionDAO>();
        }

        public async Task<DateTime?> ObtenerFechaUltimaNotificacionRecibida()
        {
            StringBuilder sql = new StringBuilder();
            sql.Append("SELECT fecha");
            sql.Append(" FROM notificacion");
            // Orders by fecha, not by the fecha_recibida column that ObtenerListaAsync prefers,
            // and keeps only the newest row.
            sql.Append(" ORDER BY fecha DESC");
            sql.Append(" LIMIT 1");
            return await EjecutarQueryEscalarAsync<DateTime?>(sql.ToString());
        }

        public async Task EliminarAnterioresAsync(DateTime fecha)
        {
            StringBuilder sql = new StringBuilder();
            sql.Append("DELETE FROM notificacion");
            // Removes only rows strictly older than the argument; a row whose fecha equals it is
            // kept.
            sql.Append($" WHERE fecha < {UtilidadesPersistencia.DateTimeQuery(fecha)}");
            await EjecutarQueryAsync(sql.ToString());
        }

        public bool Exists(long id)
        {
            // Checks by IdApp, not by the id column that ObtenerAsync uses.
            return ExistsByIdApp<NotificacionDAO>(id);
        }

    }
}
