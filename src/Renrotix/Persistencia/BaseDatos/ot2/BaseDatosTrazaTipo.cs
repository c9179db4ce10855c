/*
 * Loads, saves and deletes TrazaTipo models in the traza_tipo table by converting them to and from
 * TrazaTipoDAO. Rows are looked up either by the id column or by the app-side key. Saving and
 * deleting keep the model's IdApp in step with the stored DAO.
 */
using System.Linq;
using RenleZa.Nucleo.Modelo.ot2;
using RenleZa.Nucleo.Utilidades;
using RenleZa.Persistencia.ModeloDAO.ot2;
using SQLite;

namespace RenleZa.Persistencia.BaseDatos.ot2;

public class BaseDatosTrazaTipo : BaseDatosModeloBase {

    #region Constructores ###############################################################

    #endregion Constructores #############################################################

    #region Metodos públicos ############################################################

    public async Task<TrazaTipo> ObtenerConIdAppAsync(long idApp) {
        var trazaTipoDAO = await FindByIdAppAsync<TrazaTipoDAO>(idApp).ConfigureAwait(false);
        return trazaTipoDAO?.ToObject();
    }

    /// <summary>
    /// Builds a SELECT on the id column and returns null when FindByQuery finds no row.
    /// </summary>
    public TrazaTipo? Obtener(long idTrazaTipo) {
        var query = new System.Text.StringBuilder();
        query.Append("SELECT * FROM traza_tipo");
        query.Append(" WHERE id = " + UtilidadesPersistencia.LongQuery(idTrazaTipo));
        var trazaTipoDAO = FindByQuery<TrazaTipoDAO>(query.ToString());
        return trazaTipoDAO?.ToObject();
    }

    public async Task<TrazaTipo> ObtenerAsync(long idTrazaTipo) {
        var query = new System.Text.StringBuilder();
        query.Append("SELECT * FROM traza_tipo");
        query.Append(" WHERE id = " + UtilidadesPersistencia.LongQuery(idTrazaTipo));
        var trazaTipoDAO = await FindByQueryAsync<TrazaTipoDAO>(query.ToString()).ConfigureAwait(false);
        return trazaTipoDAO?.ToObject();
    }

    public async Task<TrazaTipoDAO> GuardarAsync(TrazaTipo? trazaTipo) {
        var trazaTipoDAO = TrazaTipoDAO.Parse(trazaTipo);

        // The DAO's IdApp after the write is copied onto the model, so the caller's object carries
        // the key of the stored row.
        await InsertOrUpdateAsync(trazaTipoDAO).ConfigureAwait(false);

        trazaTipo.IdApp = trazaTipoDAO.IdApp;

        return trazaTipoDAO;
    }

    public async Task EliminarAsync(TrazaTipo trazaTipo) {
        var trazaTipoDAO = TrazaTipoDAO.Parse(trazaTipo);
        await DeleteAsync(trazaTipoDAO).ConfigureAwait(false);
        // IdApp is cleared only after DeleteAsync completes, so a failed delete leaves the model's
        // key in place.
        trazaTipo.IdApp = null;
    }

    /// <summary>
    /// Reads only id_app for the row whose server id matches, through a scalar query.
    /// </summary>
    public long? ObtenerIdApp(long? id) {
        var query = new System.Text.StringBuilder();
        query.Append("SELECT id_app");
        query.Append(" FROM traza_tipo");
        query.Append(" WHERE id = " + UtilidadesPersistencia.LongQuery(id));

        return EjecutarQueryEscalar<long?>(query.ToString());
    }

    #endregion Metodos públicos #########################################################

}
