/*
 * Reads and writes rows of the ot_material table, each tied to an OT through its id_ot column. It
 * converts OTMaterial models to OTMaterialDAO rows through Parse and back through ToObject. Reads
 * and deletes build SQL text for the query helpers inherited from BaseDatosModeloBase, while saves
 * go through InsertOrUpdate. Rows are matched by the server id or by id_app, which is copied onto
 * the model after each save and decides which rows a bulk delete keeps.
 */
using System.Text;
using RenleZa.Nucleo.Modelo.ot2;
using RenleZa.Nucleo.Utilidades;
using RenleZa.Persistencia.ModeloDAO.ot2;

namespace RenleZa.Persistencia.BaseDatos.ot2
{
    internal class BaseDatosOTMaterial : BaseDatosModeloBase
    {
        public BaseDatosOTMaterial() : base()
        {
        }

        /// <summary>
        /// Both id and id_ot must match, so a material id that belongs to a different OT yields
        /// null instead of that row.
        /// </summary>
        public async Task<OTMaterial> ObtenerAsync(long idOT, long id)
        {
            StringBuilder query = new StringBuilder();

            query.Append("SELECT * FROM ot_material");
            query.Append(" WHERE id = " + id);
            query.Append(" AND id_ot = " + idOT);

            var dao = await FindByQueryAsync<OTMaterialDAO>(query.ToString());
            return dao?.ToObject();
        }

        public List<OTMaterial> ObtenerMateriales(long? idOT)
        {
            StringBuilder query = new StringBuilder();

            query.Append("SELECT * FROM ot_material");
            query.Append(" WHERE id_ot = " + idOT);

            var list = FindByQueryList<OTMaterialDAO>(query.ToString());
            return list.Select(x => x.ToObject()).ToList();
        }

        /// <summary>
        /// Loads every ot_material row and filters by IdOt in memory instead of in SQL. If GetAll
        /// returns null, the result is null rather than an empty list.
        /// </summary>
        public List<OTMaterialDAO> ObtenerMaterialesDAO(long? idOT)
        {
            var list = GetAll<OTMaterialDAO>();
            var result = list?.FindAll(materialDAO => materialDAO.IdOt == idOT);
            return result;
        }

        /// <summary>
        /// After InsertOrUpdateAsync, the DAO's IdApp is copied onto the model, so the caller's
        /// OTMaterial and the returned DAO carry the same id_app. Guardar does the same
        /// synchronously.
        /// </summary>
        public async Task<OTMaterialDAO> GuardarAsync(OTMaterial material)
        {
            var dao = OTMaterialDAO.Parse(material);
            await InsertOrUpdateAsync(dao);
            material.IdApp = dao.IdApp;
            return dao;
        }

        public OTMaterialDAO Guardar(OTMaterial material)
        {
            var dao = OTMaterialDAO.Parse(material);
            InsertOrUpdate(dao);
            material.IdApp = dao.IdApp;
            return dao;
        }

        /// <summary>
        /// Both Ids are read with .Value, so a material or OT whose Id is null throws
        /// InvalidOperationException before any SQL is built.
        /// </summary>
        public void Eliminar(OTMaterial material, OT ot)
        {
            var idMaterial = material.Id.Value;
            var idOT = ot.Id.Value;

            StringBuilder query = new StringBuilder();

            query.Append("DELETE FROM ot_material");
            query.Append(" WHERE id = " + idMaterial);
            query.Append(" AND id_ot = " + idOT);

            EjecutarQuery(query.ToString());
        }

        /// <summary>
        /// With idOT 3 and the list [4, 9], the statement ends in WHERE id_ot = 3 AND ((id_app IS
        /// NULL) OR (id_app NOT IN (4,9))). A null list gives null and an empty list joins to an
        /// empty string. In both cases no filter is added and every material of the OT is removed.
        /// </summary>
        public void EliminarDeOT(long idOT, List<long> idsIdAppNoEliminar = null)
        {
            var filtroIdsNoEliminar = idsIdAppNoEliminar != null ? String.Join(",", idsIdAppNoEliminar) : null;

            StringBuilder query = new StringBuilder();

            query.Append("DELETE FROM ot_material");
            query.Append(" WHERE id_ot = " + idOT);
            if (!String.IsNullOrWhiteSpace(filtroIdsNoEliminar))
            {
                // Null id_app rows are named explicitly because NOT IN against NULL is unknown in
                // SQL, which would leave them undeleted.
                query.Append(" AND ((id_app IS NULL)");
                query.Append(" OR (id_app NOT IN (" + filtroIdsNoEliminar + ")))");

            }

            EjecutarQuery(query.ToString());
        }

        public async Task<bool> ExisteAsync(OT ot, OTMaterial material)
        {
            // A material with no Id gets the literal condition false, so EXISTS answers false even
            // when the OT has rows.
            var filtroIdMaterial =
                material.Id.HasValue
                        ? ("id = " + UtilidadesPersistencia.LongQuery(material.Id))
                        : "false";

            StringBuilder query = new StringBuilder();

            query.Append("SELECT EXISTS(SELECT 1 FROM ot_material");
            query.Append(" WHERE id_ot = " + UtilidadesPersistencia.LongQuery(ot.Id));
            query.Append(" AND (" + filtroIdMaterial + "))");

            return await EjecutarQueryEscalarAsync<bool>(query.ToString());
        }

        public bool Existe(OT ot, OTMaterial material)
        {
            var filtroIdMaterial =
                material.Id.HasValue
                        ? ("id = " + UtilidadesPersistencia.LongQuery(material.Id))
                        : "false";

            StringBuilder query = new StringBuilder();

            query.Append("SELECT EXISTS(SELECT 1 FROM ot_material");
            query.Append(" WHERE id_ot = " + UtilidadesPersistencia.LongQuery(ot.Id));
            query.Append(" AND (" + filtroIdMaterial + "))");

            return EjecutarQueryEscalar<bool>(query.ToString());
        }

        /// <summary>
        /// Matches on id alone, so the OT the row belongs to is not checked.
        /// </summary>
        public long? ObtenerIdApp(long? id)
        {
            StringBuilder query = new StringBuilder();

            query.Append("SELECT id_app");
            query.Append(" FROM ot_material");
            query.Append(" WHERE id = " + UtilidadesPersistencia.LongQuery(id));

            return EjecutarQueryEscalar<long?>(query.ToString());
        }

        public List<OTMaterial> ObtenerMaterialesDeOT(long idOT)
        {
            StringBuilder query = new StringBuilder();

            query.Append("SELECT * FROM ot_material");
            query.Append(" WHERE id_ot = " + UtilidadesPersistencia.LongQuery(idOT));

            var daos = FindByQueryList<OTMaterialDAO>(query.ToString());
            return daos.Select(dao => dao.ToObject()).ToList();

        }
    }
}
