/*
 * Reads, writes and deletes rows of the ot_objeto table, which links an object to an OT,
 * converting between the Objeto model and OTObjetoDAO. Each row is addressed by the pair id_objeto
 * and id_ot. Most methods build their SQL text by appending those ids and values to a
 * StringBuilder, then hand it to the query helpers of BaseDatosModeloBase. Saving checks existence
 * first: an existing pair gets an explicit UPDATE of its columns, and a new pair goes through
 * InsertOrUpdate. Saving and the existence check come in blocking and asynchronous forms that
 * build the same SQL.
 */
using System.Text;
using RenleZa.Nucleo.Modelo;
using RenleZa.Nucleo.Modelo.ot2;
using RenleZa.Persistencia.BaseDatos;
using RenleZa.Persistencia.ModeloDAO.ot2;
using static RenleZa.Nucleo.Utilidades.UtilidadesPersistencia;
using SQLite;
using System.Linq;

namespace RenleZa.Persistencia.BaseDatos.ot2;

public class BaseDatosOTObjeto : BaseDatosModeloBase {

    #region Constructores ###############################################################
    #endregion Constructores #############################################################

    #region Metodos públicos ############################################################


    /// <summary>
    /// Looks up the single row for the pair. The result is null when FindByQueryAsync yields no
    /// DAO, because ToObject is only reached through the null-conditional.
    /// </summary>
    public async Task<Objeto?> ObtenerAsync(long idOT, long idObjeto) {
        var query = new StringBuilder();
        query.Append("SELECT * FROM ot_objeto");
        query.Append(" WHERE id_objeto = " + idObjeto);
        query.Append(" AND id_ot = " + idOT);

        var objetoDAO = await FindByQueryAsync<OTObjetoDAO>(query.ToString()).ConfigureAwait(false);
        return objetoDAO?.ToObject();
    }

    /// <summary>
    /// Returns every object linked to the OT as Objeto models. The nullable id is formatted by the
    /// shared LongQuery helper before it goes into the WHERE clause.
    /// </summary>
    public List<Objeto> ObtenerObjetos(long? idOT) {
        var query = new StringBuilder();
        query.Append("SELECT * FROM ot_objeto");
        query.Append(" WHERE id_ot = " + LongQuery(idOT));

        return FindByQueryList<OTObjetoDAO>(query.ToString()).Select(x => x.ToObject()).ToList();
    }

    /// <summary>
    /// Unlike ObtenerObjetos, this loads every ot_objeto row with GetAll and filters on IdOt in
    /// memory, not in SQL. It returns the DAOs themselves, and the result is null only if GetAll
    /// returns null.
    /// </summary>
    public List<OTObjetoDAO>? ObtenerObjetosDAO(long? idOT) {
        return GetAll<OTObjetoDAO>()?.FindAll(delegate (OTObjetoDAO objetoDAO)
            { return objetoDAO.IdOt == idOT; }
        );
    }

    /// <summary>
    /// Guardar en la basde de datos un objeto en y su relacion con una OT
    /// </summary>
    public async Task<OTObjetoDAO> GuardarAsync(OT ot, Objeto objeto) {
        // The DAO is built up front because both branches use it, and it is what the caller gets
        // back whichever branch ran.
        OTObjetoDAO objetoDAO = OTObjetoDAO.Parse(ot, objeto);
        // For an existing pair, the row is changed by an UPDATE that sets the ten listed columns
        // from the DAO and leaves id_objeto and id_ot untouched. Only a pair not yet present goes
        // through InsertOrUpdateAsync.
        if (await ExisteAsync(ot, objeto)) {
            var query = new StringBuilder();
            query.Append("UPDATE ot_objeto");
            query.Append(" SET ");
            query.Append("nombre_objeto = " + StringQuery(objetoDAO.NombreObjeto) + ",");
            query.Append("referencia_objeto = " + StringQuery(objetoDAO.ReferenciaObjeto) + ",");
            query.Append("id_familia = " + LongQuery(objetoDAO.IdFamilia) + ",");
            query.Append("nombre_familia = " + StringQuery(objetoDAO.NombreFamilia) + ",");
            query.Append("id_dependencia_funcional = " + LongQuery(objetoDAO.IdDependenciaFuncional) + ",");
            query.Append("nombre_dependencia_funcional = " + StringQuery(objetoDAO.NombreDependenciaFuncional) + ",");
            query.Append("nombre_catalogo = " + StringQuery(objetoDAO.NombreCatalogo) + ",");
            query.Append("validado = " + BoolQuery(objetoDAO.Validado) + ",");
            query.Append("pendiente_sinc = " + BoolQuery(objetoDAO.PendienteSinc) + ",");
            // This is the last SET column, so it has no trailing comma; a column added after it
            // must add the comma here.
            query.Append("eliminar_de_servidor = " + BoolQuery(objetoDAO.EliminarDeServidor));
            query.Append(" WHERE id_objeto = " + objeto.Id);
            query.Append(" AND id_ot = " + ot.Id);

            await EjecutarQueryAsync(query.ToString());
        } else {
            await this.InsertOrUpdateAsync(objetoDAO).ConfigureAwait(false);
        }
        return objetoDAO;
    }


    /// <summary>
    /// Guardar en la basde de datos un objeto en y su relacion con una OT
    /// </summary>
    public OTObjetoDAO Guardar(OT ot, Objeto objeto) {
        // Blocking twin of GuardarAsync: the same existence check, the same UPDATE text and the
        // same fallback, run with the synchronous helpers.
        OTObjetoDAO objetoDAO = OTObjetoDAO.Parse(ot, objeto);
        if (Existe(ot, objeto)) {
            var query = new StringBuilder();
            query.Append("UPDATE ot_objeto");
            query.Append(" SET ");
            query.Append("nombre_objeto = " + StringQuery(objetoDAO.NombreObjeto) + ",");
            query.Append("referencia_objeto = " + StringQuery(objetoDAO.ReferenciaObjeto) + ",");
            query.Append("id_familia = " + LongQuery(objetoDAO.IdFamilia) + ",");
            query.Append("nombre_familia = " + StringQuery(objetoDAO.NombreFamilia) + ",");
            query.Append("id_dependencia_funcional = " + LongQuery(objetoDAO.IdDependenciaFuncional) + ",");
            query.Append("nombre_dependencia_funcional = " + StringQuery(objetoDAO.NombreDependenciaFuncional) + ",");
            query.Append("nombre_catalogo = " + StringQuery(objetoDAO.NombreCatalogo) + ",");
            query.Append("validado = " + BoolQuery(objetoDAO.Validado) + ",");
            query.Append("pendiente_sinc = " + BoolQuery(objetoDAO.PendienteSinc) + ",");
            query.Append("eliminar_de_servidor = " + BoolQuery(objetoDAO.EliminarDeServidor));
            query.Append(" WHERE id_objeto = " + objeto.Id);
            query.Append(" AND id_ot = " + ot.Id);

            EjecutarQuery(query.ToString());
        } else {
            this.InsertOrUpdate(objetoDAO);
        }
        return objetoDAO;
    }

    public void Eliminar(Objeto objeto, OT ot) {
        // Both ids are read through .Value before any SQL is built, so the object and the OT must
        // already have ids.
        long idObjeto = objeto.Id.Value;
        long idOT = ot.Id.Value;
        var query = new StringBuilder();
        query.Append("DELETE FROM ot_objeto");
        query.Append(" WHERE id_objeto = " + idObjeto);
        query.Append(" AND id_ot = " + idOT);

        EjecutarQuery(query.ToString());
    }

    /// <summary>
    /// Deletes every link of the OT except those whose object id appears in idsNoEliminar.
    /// </summary>
    public void EliminarDeOT(long idOT, List<long>? idsNoEliminar = null) {
        string? idsNoEliminarString = null;
        if (idsNoEliminar != null) {
            // Example: idOT 5 with ids [3, 7] gives DELETE FROM ot_objeto WHERE id_ot = 5 AND
            // id_objeto NOT IN (3,7). A null or empty list leaves the joined string null or empty,
            // so no NOT IN clause is added and every link of OT 5 is removed.
            idsNoEliminarString = string.Join(",", idsNoEliminar);
        }
        var query = new StringBuilder();
        query.Append("DELETE FROM ot_objeto");
        query.Append(" WHERE id_ot = " + idOT);
        if (!string.IsNullOrWhiteSpace(idsNoEliminarString)) {
            query.Append(" AND id_objeto NOT IN (" + idsNoEliminarString + ")");
        }

        EjecutarQuery(query.ToString());
    }

    /// <summary>
    /// SELECT EXISTS yields a single 0 or 1, which EjecutarQueryEscalarAsync reads as bool. The
    /// closing parenthesis of EXISTS is appended right after the id_ot value.
    /// </summary>
    public async Task<bool> ExisteAsync(OT ot, Objeto objeto) {
        var query = new StringBuilder();
        query.Append("SELECT EXISTS(SELECT 1 FROM ot_objeto");
        query.Append(" WHERE id_objeto = " + objeto.Id);
        query.Append(" AND id_ot = " + ot.Id +")");

        return await EjecutarQueryEscalarAsync<bool>(query.ToString());
    }

    /// <summary>
    /// Blocking form of ExisteAsync with identical SQL; Guardar relies on it to choose between
    /// UPDATE and InsertOrUpdate.
    /// </summary>
    public bool Existe(OT ot, Objeto objeto) {
        var query = new StringBuilder();
        query.Append("SELECT EXISTS(SELECT 1 FROM ot_objeto");
        query.Append(" WHERE id_objeto = " + objeto.Id);
        query.Append(" AND id_ot = " + ot.Id +")");
        return EjecutarQueryEscalar<bool>(query.ToString());
    }

    /// <summary>
    /// Same query as ObtenerObjetos, but it takes a non-nullable OT id.
    /// </summary>
    public List<Objeto> ObtenerObjetosDeOT(long idOT) {
        var query = new StringBuilder();
        query.Append("SELECT * FROM ot_objeto");
        query.Append(" WHERE id_ot = " + LongQuery(idOT));
        
        return FindByQueryList<OTObjetoDAO>(query.ToString()).Select(dao => dao.ToObject()).ToList();
    }

    #endregion Metodos públicos #########################################################

}
