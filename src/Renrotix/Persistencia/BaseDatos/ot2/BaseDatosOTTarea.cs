/*
 * Maps OTTarea models to rows of the ot_tarea table and back. Models go in through
 * OTTareaDAO.Parse and come out through ToObject, while the inherited base helpers run the
 * queries, writes and deletes. Saving copies the DAO's IdApp onto the model and deleting sets it
 * to null, so the model's IdApp follows the stored row. EliminarDeOT and ObtenerTareasDeOT act on
 * all task rows that share one id_ot.
 */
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
    public class BaseDatosOTTarea : BaseDatosModeloBase
    {
        public BaseDatosOTTarea() : base()
        {
        }

        public async Task<OTTarea?> ObtenerConIdAppAsync(long idApp)
        {
            var dao = await FindByIdAppAsync<OTTareaDAO>(idApp);
            // A missing row gives a null DAO, and the null-conditional call then returns null
            // instead of calling ToObject.
            return dao?.ToObject();
        }

        public async Task<OTTarea?> ObtenerAsync(long idOTTarea)
        {
            StringBuilder sqlComando = new();
            sqlComando.Append("SELECT * FROM ot_tarea");
            sqlComando.Append(" WHERE id = " + idOTTarea);

            var dao = await FindByQueryAsync<OTTareaDAO>(sqlComando.ToString());
            return dao?.ToObject();
        }

        public async Task<OTTareaDAO?> GuardarAsync(OTTarea otTarea)
        {
            var dao = OTTareaDAO.Parse(otTarea);
            await InsertOrUpdateAsync(dao);
            // The DAO's IdApp is written back after the write, so the caller's model holds
            // whatever value InsertOrUpdateAsync left on it.
            otTarea.IdApp = dao.IdApp;
            return dao;
        }

        public OTTareaDAO? Guardar(OTTarea otTarea)
        {
            var dao = OTTareaDAO.Parse(otTarea);
            InsertOrUpdate(dao);
            otTarea.IdApp = dao.IdApp;
            return dao;
        }

        public async Task EliminarAsync(OTTarea otTarea)
        {
            var dao = OTTareaDAO.Parse(otTarea);
            await DeleteAsync(dao);
            // The model's IdApp is cleared only after DeleteAsync completes, so an exception there
            // leaves the model unchanged.
            otTarea.IdApp = null;
        }

        public void Eliminar(OTTarea otTarea)
        {
            var dao = OTTareaDAO.Parse(otTarea);
            Delete(dao);
            otTarea.IdApp = null;
        }

        public void EliminarDeOT(long idOT, List<long>? idsAppNoEliminar = null)
        {
            string? idsNoEliminarString = null;
            if (idsAppNoEliminar != null)
            {
                idsNoEliminarString = String.Join(",", idsAppNoEliminar);
            }

            StringBuilder sqlComando = new();
            sqlComando.Append("DELETE FROM ot_tarea");
            sqlComando.Append(" WHERE id_ot = " + idOT);
            // A null or empty keep list produces no extra clause, so every task of the OT is
            // deleted. With idOT 5 and ids [3, 7] the command reads DELETE FROM ot_tarea WHERE
            // id_ot = 5 AND (id_app IS NULL OR id_app NOT IN (3,7)).
            if (!String.IsNullOrWhiteSpace(idsNoEliminarString))
            {
                sqlComando.Append(" AND (id_app IS NULL");
                sqlComando.Append(" OR id_app NOT IN (" + idsNoEliminarString + "))");
            }

            EjecutarQuery(sqlComando.ToString());
        }

        public long? ObtenerIdApp(long? id)
        {
            StringBuilder sqlComando = new();
            sqlComando.Append("SELECT id_app");
            sqlComando.Append(" FROM ot_tarea");
            sqlComando.Append(" WHERE id = " + UtilidadesPersistencia.LongQuery(id));
            return EjecutarQueryEscalar<long?>(sqlComando.ToString());
        }

        public List<OTTarea> ObtenerTareasDeOT(long idOT)
        {
            StringBuilder sqlComando = new();
            sqlComando.Append("SELECT * FROM ot_tarea");
            sqlComando.Append(" WHERE id_ot = " + UtilidadesPersistencia.LongQuery(idOT));

            // An OT with no task rows yields an empty list, not null.
            return FindByQueryList<OTTareaDAO>(sqlComando.ToString()).Select(dao => dao.ToObject()).ToList();
        }
    }
}
