/*
 * Reads, writes, checks and deletes rows of the documento table for Documento objects, using
 * helpers inherited from BaseDatosModeloBase and SQL text built with StringBuilder. Saves and
 * deletes go through a DocumentoDAO made by DocumentoDAO.Parse. After a save, the DAO's IdApp is
 * copied back onto the Documento. After a delete, IdApp is cleared and the file at Path is removed
 * from disk. Methods that take both a server id and an id_app match on id when it is non-null and
 * otherwise on id_app.
 */
using System.Text;
using RenleZa.Nucleo.Modelo;
using RenleZa.Nucleo.Utilidades;
using RenleZa.Persistencia.ModeloDAO;

namespace RenleZa.Persistencia.BaseDatos;
public class BaseDatosDocumento: BaseDatosModeloBase
{
    public BaseDatosDocumento()
    {
            
    }

    /// <summary>
    /// Looks up by the id_app key through FindByIdAppAsync. The ?. means a missing row yields null
    /// rather than a ToObject call on null.
    /// </summary>
    public async Task<Documento> ObtenerConIdAppAsync(long idApp)
    {
        var dao = await FindByIdAppAsync<DocumentoDAO>(idApp);
        return dao?.ToObject();
    }

    /// <summary>
    /// Matches on the id column. The id is appended as a number without going through LongQuery.
    /// Returns null when FindByQueryAsync finds nothing.
    /// </summary>
    public async Task<Documento> ObtenerAsync(long idDocumento)
    {
        var builder = new StringBuilder();
        builder.Append("SELECT * FROM documento");
        builder.Append(" WHERE id = " + idDocumento);
        var dao = await FindByQueryAsync<DocumentoDAO>(builder.ToString());
        return dao?.ToObject();
    }

    /// <summary>
    /// Copies IdApp from the DAO back onto the caller's object after InsertOrUpdateAsync. That lets
    /// later calls that key on IdApp, such as ActualizarPathYReferencia or Existe with a null Id,
    /// reach the stored row.
    /// </summary>
    public async Task<DocumentoDAO> GuardarAsync(Documento documento)
    {
        var documentodao = DocumentoDAO.Parse(documento);
        await InsertOrUpdateAsync(documentodao);
        documento.IdApp = documentodao.IdApp;
        return documentodao;
    }

    /// <summary>
    /// Blocking counterpart of GuardarAsync, with the same IdApp copy-back.
    /// </summary>
    public DocumentoDAO Guardar(Documento documento)
    {
        var documentoDAO = DocumentoDAO.Parse(documento);
        InsertOrUpdate(documentoDAO);
        documento.IdApp = documentoDAO.IdApp;
        return documentoDAO;
    }

    /// <summary>
    /// Overwrites both path and referencia on the row chosen by id, or by idApp when id is null.
    /// </summary>
    public async Task ActualizarPathYReferencia(long? id, long? idApp, string path, string referencia)
    {
        var builder = new StringBuilder();
        builder.Append("UPDATE documento");
        builder.Append(" SET path = " + UtilidadesPersistencia.StringQuery(path) + ", ");
        builder.Append("referencia = " + UtilidadesPersistencia.StringQuery(referencia));
        if (id != null)
        {
            builder.Append(" WHERE id = " + UtilidadesPersistencia.LongQuery(id));
        }
        else
        {
            builder.Append(" WHERE id_app = " + UtilidadesPersistencia.LongQuery(idApp));
        }
        await EjecutarQueryAsync(builder.ToString());
    }

    /// <summary>
    /// Steps run in order: delete the row, null IdApp, then delete the file. If the row delete
    /// throws, the file is left on disk. A blank or whitespace Path skips the file step.
    /// </summary>
    public async Task EliminarAsync(Documento documento)
    {
        var documentoDAO = DocumentoDAO.Parse(documento);
        await DeleteAsync(documentoDAO);
        documento.IdApp = null;
        if (!String.IsNullOrWhiteSpace(documento.Path))
        {
            File.Delete(documento.Path);
        }
    }
    /// <summary>
    /// Blocking counterpart of EliminarAsync, with the same order of steps.
    /// </summary>
    public void Eliminar(Documento documento)
    {
        var documentoDAO = DocumentoDAO.Parse(documento);
        Delete(documentoDAO);
        documento.IdApp = null;
        if (!String.IsNullOrWhiteSpace(documento.Path))
        {
            File.Delete(documento.Path);
        }
    }

    /// <summary>
    /// Each branch appends the closing parenthesis of EXISTS together with its WHERE clause. The
    /// test uses Id when set and falls back to IdApp.
    /// </summary>
    public bool Existe(Documento documento)
    {
        var builder = new StringBuilder();
        builder.Append("SELECT EXISTS(SELECT 1 FROM documento");

        if (documento.Id != null)
        {
            builder.Append(" WHERE id = " + UtilidadesPersistencia.LongQuery(documento.Id) + ")");
        }
        else
        {
            builder.Append(" WHERE id_app = " + UtilidadesPersistencia.LongQuery(documento.IdApp) + ")");
        }

        return EjecutarQueryEscalar<bool>(builder.ToString());        
    }

    public bool Existe(long? id)
    {
        var builder = new StringBuilder();
        builder.Append("SELECT EXISTS(SELECT 1 FROM documento");
        builder.Append(" WHERE id = " + UtilidadesPersistencia.LongQuery(id) + ")");

        return EjecutarQueryEscalar<bool>(builder.ToString());
    }

    /// <summary>
    /// Tests for any row whose referencia equals the given text.
    /// </summary>
    public bool Existe(string referencia)
    {
        var builder = new StringBuilder();
        builder.Append("SELECT EXISTS(SELECT 1 FROM documento");
        builder.Append(" WHERE referencia = " + UtilidadesPersistencia.StringQuery(referencia) + ")");

        return EjecutarQueryEscalar<bool>(builder.ToString());
    }

    /// <summary>
    /// Tests for any row whose path equals the given text.
    /// </summary>
    public bool ExisteDocumentoConPath(string path)
    {
        var builder = new StringBuilder();
        builder.Append("SELECT EXISTS(SELECT 1 FROM documento");
        builder.Append(" WHERE path = " + UtilidadesPersistencia.StringQuery(path) + ")");

        return EjecutarQueryEscalar<bool>(builder.ToString());
    }

    /// <summary>
    /// Maps a server id to the id_app column of the matching row.
    /// </summary>
    public long? ObtenerIdApp(long? id)
    {
        var builder = new StringBuilder();
        builder.Append("SELECT id_app");
        builder.Append(" FROM documento");
        builder.Append(" WHERE id = " + UtilidadesPersistencia.LongQuery(id));

        return EjecutarQueryEscalar<long?>(builder.ToString());        
    }

    public long? ObtenerIdApp(string path)
    {
        var builder = new StringBuilder();
        builder.Append("SELECT id_app");
        builder.Append(" FROM documento");
        builder.Append(" WHERE path = " + UtilidadesPersistencia.StringQuery(path));

        return EjecutarQueryEscalar<long?>(builder.ToString());
    }

    /// <summary>
    /// Returns the stored path for a server id.
    /// </summary>
    public string ObtenerPath(long? id)
    {
        var builder = new StringBuilder();
        builder.Append("SELECT path");
        builder.Append(" FROM documento");
        builder.Append(" WHERE id = " + UtilidadesPersistencia.LongQuery(id));

        return EjecutarQueryEscalar<string>(builder.ToString());
    }

    /// <summary>
    /// Sets path to an empty string, not NULL, on every row that points at pathArchivo. The rows
    /// stay, but ExisteDocumentoConPath and ObtenerIdApp(path) no longer match them for that path.
    /// </summary>
    public void EliminarPathsDeDocumentos(string pathArchivo)
    {
        var builder = new StringBuilder();
        builder.Append("UPDATE documento");
        builder.Append(" SET path = '' ");
        builder.Append(" WHERE path = " + UtilidadesPersistencia.StringQuery(pathArchivo));

        EjecutarQuery(builder.ToString());
    }

}
