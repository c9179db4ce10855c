/*
 * Stores and loads OTTraza models in the ot_traza table. Each call converts through OTTrazaDAO,
 * using Parse before a write and ToObject after a read. Single saves and deletes keep the model's
 * IdApp matched to the row: after a save it takes the DAO's value, and after a delete it becomes
 * null. Bulk removal and listing work on all trace rows that belong to one OT through id_ot.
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
    public class BaseDatosOTTraza : BaseDatosModeloBase
    {
        public BaseDatosOTTraza() : base()
        {
        }

        public async Task<OTTraza?> ObtenerConIdAppAsync(long idApp, bool recursivo)
        {
            var dao = await FindByIdAppAsync<OTTrazaDAO>(idApp);
            // Returns null when no trace row has this IdApp.
            return dao?.ToObject();
        }

        public async Task<OTTraza?> ObtenerAsync(long idTraza, bool recursivo)
        {
            StringBuilder sqlComando = new();
            sqlComando.Append("SELECT * FROM ot_traza");
            sqlComando.Append(" WHERE id = " + idTraza);

            var dao = await FindByQueryAsync<OTTrazaDAO>(sqlComando.ToString());
            return dao?.ToObject();
        }

        public async Task<OTTrazaDAO?> GuardarAsync(OTTraza otTraza)
        {
            var dao = OTTrazaDAO.Parse(otTraza);
            await InsertOrUpdateAsync(dao);
            // The model takes the DAO's IdApp once the insert-or-update finishes, so a new trace
            // learns the IdApp assigned during the write.
            otTraza.IdApp = dao.IdApp;
            return dao;
        }

        public OTTrazaDAO? Guardar(OTTraza otTraza)
        {
            var dao = OTTrazaDAO.Parse(otTraza);
            InsertOrUpdate(dao);
            // Same write-back as the async version, but InsertOrUpdate blocks the caller until the
            // write is done.
            otTraza.IdApp = dao.IdApp;
            return dao;
        }

        public async Task EliminarAsync(OTTraza otTraza)
        {
            var dao = OTTrazaDAO.Parse(otTraza);
            await DeleteAsync(dao);
            // If DeleteAsync throws, this line is never reached and the model keeps its IdApp.
            otTraza.IdApp = null;
        }

        public void Eliminar(OTTraza otTraza)
        {
            var dao = OTTrazaDAO.Parse(otTraza);
            Delete(dao);
            otTraza.IdApp = null;
        }

        public void EliminarDeOT(long idOT, List<long>? idsAppNoEliminar = null)
        {
            string? idsNoEliminarString = null;
            if (idsAppNoEliminar != null)
            {
                idsNoEliminarString = String.Join(",", idsAppNoEliminar);
            }

            StringBuilder sqlComando = new();
            sqlComando.Append("DELETE FROM ot_traza");
            sqlComando.Append(" WHERE id_ot = " + idOT);
            // An empty keep list joins to an empty string, so it deletes the same rows as passing
            // null: all of the OT's traces. With idOT 8 and ids [2] the command becomes DELETE
            // FROM ot_traza WHERE id_ot = 8 AND (id_app IS NULL OR id_app NOT IN (2)), which also
            // removes rows with a null id_app.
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
            sqlComando.Append(" FROM ot_traza");
            sqlComando.Append(" WHERE id = " + UtilidadesPersistencia.LongQuery(id));
            // Reads only the id_app column of the row with this id, as a nullable long.
            return EjecutarQueryEscalar<long?>(sqlComando.ToString());
        }

        public List<OTTraza> ObtenerTrazasDeOT(long idOT)
        {
            StringBuilder sqlComando = new();
            sqlComando.Append("SELECT * FROM ot_traza");
            sqlComando.Append(" WHERE id_ot = " + UtilidadesPersistencia.LongQuery(idOT));

            // Returns an empty list when the OT has no trace rows.
            return FindByQueryList<OTTrazaDAO>(sqlComando.ToString()).Select(dao => dao.ToObject()).ToList();
        }
    }
}
