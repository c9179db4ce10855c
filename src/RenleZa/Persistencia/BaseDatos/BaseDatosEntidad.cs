/*
 * Stores and queries rows of the entidad table through EntidadDAO and the BaseDatosModeloBase
 * helpers, pairing an entity name with a timestamp. SeTieneQueActualizar compares the stored
 * timestamp for a name with a supplied one. NulificarTimestamps sets every stored timestamp to
 * NULL, so later SeTieneQueActualizar checks take the null branch and return true.
 */
using System.Text;
using RenleZa.Nucleo.Modelo;
using RenleZa.Nucleo.Utilidades;
using RenleZa.Persistencia.ModeloDAO;

namespace RenleZa.Persistencia.BaseDatos;
public class BaseDatosEntidad: BaseDatosModeloBase
{
    public BaseDatosEntidad()
    {
            
    }

    public async Task<Entidad> ObtenerConIdAppAsync(long idApp)
    {
        var dao = await FindByIdAppAsync<EntidadDAO>(idApp);
        return dao?.ToObject();
    }

    /// <summary>
    /// Returns all rows, newest timestamp first.
    /// </summary>
    public async Task<List<Entidad>> ObtenerListaAsync()
    {
        var builder = new StringBuilder();
        builder.Append("SELECT * FROM entidad");
        builder.Append(" ORDER BY timestamp DESC");
        var daoList = await EjecutarQueryTablaAsync<EntidadDAO>(builder.ToString());
        return daoList.Select(dao => dao.ToObject()).ToList();
    }

    public async Task<int> Count()
    {
        return await CountAsync<EntidadDAO>();
    }

    /// <summary>
    /// Wraps DeleteAll in an explicit transaction on DataBase.Conexion. On failure it prints the
    /// stack trace, rolls back and rethrows.
    /// </summary>
    public void EliminarTodo()
    {
        DataBase.Conexion.BeginTransaction();
        try
        {
            DeleteAll<EntidadDAO>();
            DataBase.Conexion.Commit();
        }
        catch (Exception exception)
        {
            Console.WriteLine(exception.StackTrace);
            DataBase.Conexion.Rollback();
            throw exception;
        }
    }

    /// <summary>
    /// Builds the DAO from a name and timestamp and inserts or updates it. The DAO is returned
    /// rather than a model object.
    /// </summary>
    public async Task<EntidadDAO> GuardarAsync(string entidad, DateTime timestamp)
    {
        var entidadDAO = EntidadDAO.Parse(entidad, timestamp);
        await InsertOrUpdateAsync(entidadDAO);
        return entidadDAO;
    }

    /// <summary>
    /// Unlike EliminarTodo, this opens no explicit transaction.
    /// </summary>
    public async Task EliminarTodoAsync()
    {
        await DeleteAllAsync<EntidadDAO>();
    }

    public long? ObtenerIdApp(long? id)
    {
        var builder = new StringBuilder();
        builder.Append("SELECT id_app");
        builder.Append(" FROM entidad");
        builder.Append(" WHERE id = " + UtilidadesPersistencia.LongQuery(id));

        return EjecutarQueryEscalar<long?>(builder.ToString());
    }

    /// <summary>
    /// A null stored timestamp returns true. Equal timestamps also return true. For example, stored
    /// 10:00 and supplied 10:00 gives true, while stored 11:00 and supplied 10:00 gives false.
    /// </summary>
    public async Task<bool> SeTieneQueActualizar(string entidad, DateTime timestampServidor)
    {
        var builder = new StringBuilder();
        builder.Append("SELECT timestamp");
        builder.Append(" FROM entidad");
        builder.Append(" WHERE nombre = " + UtilidadesPersistencia.StringQuery(entidad));

        var timestampQuery = await EjecutarQueryEscalarAsync<DateTime?>(builder.ToString());

        if (timestampQuery == null)
        {
            return true;
        }
        else
        {
            return timestampQuery <= timestampServidor;
        }
    }

    public async Task NulificarTimestamps()
    {
        var builder = new StringBuilder();
        builder.Append("UPDATE entidad");
        builder.Append(" SET timestamp = NULL");

        await EjecutarQueryAsync(builder.ToString());
    }


}
