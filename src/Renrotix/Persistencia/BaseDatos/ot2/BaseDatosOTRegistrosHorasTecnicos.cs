/*
 * Stores and queries technician hour records in the ot_registro_horas table. Each row is linked to
 * an OT by id_ot and carries hora_inicio, hora_fin and total_horas. OTRegistroHorasTecnico models
 * become OTRegistroHorasTecnicoDAO rows through Parse and come back through ToObject. Reads and
 * deletes are SQL strings run through the inherited query helpers, while saves use InsertOrUpdate
 * and copy the row's IdApp back onto the model. Besides plain lookups, the class finds a record
 * that has started but not finished, and it sums the hours booked on an OT.
 */
using System.Text;
using RenleZa.Nucleo.Modelo.ot2;
using RenleZa.Nucleo.Utilidades;
using RenleZa.Persistencia.ModeloDAO.ot2;

namespace RenleZa.Persistencia.BaseDatos.ot2
{
    internal class BaseDatosOTRegistrosHorasTecnicos : BaseDatosModeloBase
    {
        public BaseDatosOTRegistrosHorasTecnicos() : base()
        {

        }

        /// <summary>
        /// Requires both the record id and the OT id to match, and returns null when
        /// FindByQueryAsync finds nothing.
        /// </summary>
        public async Task<OTRegistroHorasTecnico> ObtenerAsync(long idOT, long idOTRegistroHoraTecnico)
        {
            StringBuilder query = new StringBuilder();

            query.Append("SELECT * FROM ot_registro_horas");
            query.Append(" WHERE id = " + idOTRegistroHoraTecnico);
            query.Append(" AND id_ot = " + idOT);

            var dao = await FindByQueryAsync<OTRegistroHorasTecnicoDAO>(query.ToString());

            return dao?.ToObject();
        }


        /// <summary>
        /// The model's IdApp is overwritten with the DAO's after InsertOrUpdateAsync, keeping the
        /// model and the returned DAO in step; Guardar does the same synchronously.
        /// </summary>
        public async Task<OTRegistroHorasTecnicoDAO> GuardarAsync(OTRegistroHorasTecnico oTRegistroHorasTecnico)
        {
            var dao = OTRegistroHorasTecnicoDAO.Parse(oTRegistroHorasTecnico);
            await InsertOrUpdateAsync(dao);
            oTRegistroHorasTecnico.IdApp = dao.IdApp;
            return dao;
        }

        public OTRegistroHorasTecnicoDAO Guardar(OTRegistroHorasTecnico oTRegistroHorasTecnico)
        {
            var dao = OTRegistroHorasTecnicoDAO.Parse(oTRegistroHorasTecnico);
            InsertOrUpdate(dao);
            oTRegistroHorasTecnico.IdApp = dao.IdApp;
            return dao;
        }

        /// <summary>
        /// Removes every hour record of the OT with no exceptions; EliminarDeOT is the variant that
        /// can keep chosen rows.
        /// </summary>
        public async Task EliminarAsync(long idOT)
        {
            StringBuilder query = new StringBuilder();

            query.Append("DELETE FROM ot_registro_horas");
            query.Append(" WHERE id_ot = " + idOT);

            await EjecutarQueryAsync(query.ToString());
        }

        public void Eliminar(long idOT)
        {
            StringBuilder query = new StringBuilder();

            query.Append("DELETE FROM ot_registro_horas");
            query.Append(" WHERE id_ot = " + idOT);

            EjecutarQuery(query.ToString());
        }

        /// <summary>
        /// Keeps rows whose id_app is in idsAppNoEliminar and deletes the rest of the OT's records,
        /// including any with a null id_app. For idOT 8 and [2, 5], the condition becomes id_ot = 8
        /// AND ((id_app IS NULL) OR (id_app NOT IN (2,5))). An empty list joins to an empty string
        /// and, like null, adds no filter, so all of the OT's rows are deleted.
        /// </summary>
        public void EliminarDeOT(long idOT, List<long> idsAppNoEliminar = null)
        {
            string filtroIdsNoEliminar = null;
            if (idsAppNoEliminar != null)
            {
                filtroIdsNoEliminar = string.Join(",", idsAppNoEliminar);
            }

            StringBuilder query = new StringBuilder();

            query.Append("DELETE FROM ot_registro_horas");
            query.Append(" WHERE id_ot = " + idOT);
            if (!String.IsNullOrWhiteSpace(filtroIdsNoEliminar))
            {
                query.Append(" AND ((id_app IS NULL)");
                query.Append(" OR (id_app NOT IN (" + filtroIdsNoEliminar + ")))");

            }

            EjecutarQuery(query.ToString());
        }

        /// <summary>
        /// The OT is taken from the record's own IdOt rather than from a separate argument. A
        /// record without an Id gets the condition false, so the answer is false even if the OT has
        /// rows. Existe builds the same query synchronously.
        /// </summary>
        public async Task<bool> ExisteAsync(OTRegistroHorasTecnico oTRegistroHorasTecnico)
        {
            var filtroIdRegistroHoraMaterial =
                            oTRegistroHorasTecnico.Id.HasValue
                                    ? ("id = " + UtilidadesPersistencia.LongQuery(oTRegistroHorasTecnico.Id))
                                    : "false";

            StringBuilder query = new StringBuilder();

            query.Append("SELECT EXISTS(SELECT 1 FROM ot_registro_horas");
            query.Append(" WHERE id_ot = " + UtilidadesPersistencia.LongQuery(oTRegistroHorasTecnico.IdOt));
            query.Append(" AND (" + filtroIdRegistroHoraMaterial + "))");

            return await EjecutarQueryEscalarAsync<bool>(query.ToString());
        }

        public bool Existe(OTRegistroHorasTecnico oTRegistroHorasTecnico)
        {
            var filtroIdRegistroHoraMaterial =
                            oTRegistroHorasTecnico.Id.HasValue
                                    ? ("id = " + UtilidadesPersistencia.LongQuery(oTRegistroHorasTecnico.Id))
                                    : "false";

            StringBuilder query = new StringBuilder();

            query.Append("SELECT EXISTS(SELECT 1 FROM ot_registro_horas");
            query.Append(" WHERE id_ot = " + UtilidadesPersistencia.LongQuery(oTRegistroHorasTecnico.IdOt));
            query.Append(" AND (" + filtroIdRegistroHoraMaterial + "))");

            return EjecutarQueryEscalar<bool>(query.ToString());
        }

        /// <summary>
        /// Selects rows of the OT that have a start time and no end time. It returns the single row
        /// FindByQueryAsync yields for that filter, or null when there is none.
        /// </summary>
        public async Task<OTRegistroHorasTecnico> ObtenerUltimoRegistroHorasTecnicoDeOTSinFechaFin(long? idOT)
        {
            StringBuilder query = new StringBuilder();

            query.Append("SELECT * FROM ot_registro_horas");
            query.Append(" WHERE id_ot = " + UtilidadesPersistencia.LongQuery(idOT));
            query.Append(" AND hora_inicio IS NOT NULL ");
            query.Append(" AND hora_fin IS NULL");

            var dao = await FindByQueryAsync<OTRegistroHorasTecnicoDAO>(query.ToString());

            return dao?.ToObject();
        }

        /// <summary>
        /// Matches on id only, so the OT is not checked.
        /// </summary>
        public long? ObtenerIdApp(long? id)
        {
            StringBuilder query = new StringBuilder();

            query.Append("SELECT id_app");
            query.Append(" FROM ot_registro_horas");
            query.Append(" WHERE id = " + UtilidadesPersistencia.LongQuery(id));

            return EjecutarQueryEscalar<long?>(query.ToString());
        }

        public List<OTRegistroHorasTecnico> ObtenerRegistroHorasTecnicoDeOT(long idOT)
        {
            StringBuilder query = new StringBuilder();

            query.Append("SELECT * FROM ot_registro_horas");
            query.Append(" WHERE id_ot = " + UtilidadesPersistencia.LongQuery(idOT));

            var daos = FindByQueryList<OTRegistroHorasTecnicoDAO>(query.ToString());
            return daos.Select(dao => dao.ToObject()).ToList();
        }

        /// <summary>
        /// SQL SUM over no rows gives NULL, so an OT with no hour records yields null rather than
        /// 0.
        /// </summary>
        public double? ObtenerTotalHorasOT(long? idOT)
        {
            StringBuilder query = new StringBuilder();
            query.Append("SELECT SUM(total_horas) FROM ot_registro_horas");
            query.Append(" WHERE id_ot = " + UtilidadesPersistencia.LongQuery(idOT));

            // The sum is read as a double, so fractional hours are kept. For
            // example, 1.5 + 2.25 is read as 3.75.
            var result = EjecutarQueryEscalar<double?>(query.ToString());

            return result;
        }

    }
}
