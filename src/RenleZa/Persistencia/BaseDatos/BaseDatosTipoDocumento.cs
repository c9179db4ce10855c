/*
 * Handles document types in the documento_tipo table, converting between TipoDocumento and
 * TipoDocumentoDAO. Most operations come in two forms: a synchronous one on DataBase.Conexion and
 * an asynchronous one on the inherited async helpers. The synchronous batch save and the
 * synchronous delete-all each run inside an explicit transaction. Single saves write the resulting
 * IdApp back onto the model, and the list query combines SQL paging with in-memory name filtering.
 */
using RenleZa.Nucleo.Modelo;
using RenleZa.Nucleo.Utilidades;
using RenleZa.Persistencia.ModeloDAO;
using System.Text;

namespace RenleZa.Persistencia.BaseDatos
{
    public class BaseDatosTipoDocumento : BaseDatosModeloBase
    {
        public BaseDatosTipoDocumento() : base() { }
        public async Task<TipoDocumento> ObtenerConIdAppAsync(long idApp)
        {
            var daoToObject = await FindByIdAppAsync<TipoDocumentoDAO>(idApp);
            return daoToObject?.ToObject();
        }
        public async Task<TipoDocumento> ObtenerAsync(long idTipoDocumento)
        {
            StringBuilder sql = new StringBuilder();
            sql.Append($"SELECT * FROM documento_tipo");
            sql.Append($" WHERE id = {idTipoDocumento}");
            var daoToObject = await FindByQueryAsync<TipoDocumentoDAO>(sql.ToString());
            return daoToObject?.ToObject();
        }
        /// <summary>
        /// Synchronous counterpart of ObtenerAsync(long); it calls FindByQuery instead of
        /// FindByQueryAsync.
        /// </summary>
        public TipoDocumento Obtener(long idTipoDocumento)
        {
            StringBuilder sql = new StringBuilder();
            sql.Append($"SELECT * FROM documento_tipo");
            sql.Append($" WHERE id = {idTipoDocumento}");
            var daoToObject = FindByQuery<TipoDocumentoDAO>(sql.ToString());
            return daoToObject?.ToObject();
        }

        public async Task<List<TipoDocumento>> ObtenerAsync(int? pagina, int? numeroElementosPorPagina, string? nombreBusqueda)
        {
            StringBuilder sql = new StringBuilder();
            sql.Append($"SELECT * FROM documento_tipo");

            // SQL paging applies only when there is no search text and both paging values are set.
            // Pages start at 0, so pagina 2 with 20 per page gives LIMIT 20 OFFSET 40, which is
            // rows 41 to 60. When there is search text, the whole table is read and the result is
            // not paged.
            if ((nombreBusqueda == null || nombreBusqueda.Trim().Count() == 0) && pagina.HasValue && numeroElementosPorPagina.HasValue)
            {
                sql.Append($" LIMIT {numeroElementosPorPagina}");
                sql.Append($" OFFSET {pagina * numeroElementosPorPagina}");
            }
            var lista = await FindByQueryListAsync<TipoDocumentoDAO>(sql.ToString());
            // Rows with a blank NombreRecursivo are dropped in every case; the remaining rows must
            // also pass CompararCadenas against the search text.
            var listaFiltrada = lista.Where(dao => (!string.IsNullOrWhiteSpace(dao.NombreRecursivo)) && UtilidadesPersistencia.CompararCadenas(dao.NombreRecursivo,nombreBusqueda));
            return listaFiltrada.Select(dao => dao.ToObject()).ToList();
        }

        public async Task<List<TipoDocumento>> ObtenerTodoAsync()
        {
            var lista = await GetAllAsync<TipoDocumentoDAO>();
            return lista.Select(dao => dao.ToObject()).ToList();
        }

        public async Task<TipoDocumentoDAO> GuardarAsync(TipoDocumento tipoDocumento)
        {
            TipoDocumentoDAO tipoDocumentoDAO = TipoDocumentoDAO.Parse(tipoDocumento);
            await InsertOrUpdateAsync(tipoDocumentoDAO);
            tipoDocumento.IdApp = tipoDocumentoDAO.IdApp;
            return tipoDocumentoDAO;
        }

        public TipoDocumentoDAO Guardar(TipoDocumento tipoDocumento)
        {
            TipoDocumentoDAO tipoDocumentoDAO = TipoDocumentoDAO.Parse(tipoDocumento);
            InsertOrUpdate(tipoDocumentoDAO);
            tipoDocumento.IdApp = tipoDocumentoDAO.IdApp;
            return tipoDocumentoDAO;
        }

        public void GuardarTodo(List<TipoDocumento> listaTiposDocumento)
        {
            // One transaction wraps every Guardar call, so a failure on any item rolls back the
            // items this batch already saved.
            DataBase.Conexion.BeginTransaction();
            try
            {
                foreach (TipoDocumento tipoDocumento in listaTiposDocumento)
                {
                    Guardar(tipoDocumento);
                }
                DataBase.Conexion.Commit();

            }
            catch (Exception e)
            {
                Console.WriteLine(e.StackTrace);

                // Rolls back before rethrowing, so the connection does not stay inside the open
                // transaction.
                DataBase.Conexion.Rollback();
                throw e;
            }
        }

        public async Task GuardarTodoAsync(List<TipoDocumento> listaTipoDocumentos)
        {
            // Inserts all the DAOs in one InsertAllAsync call with no explicit transaction here,
            // and does not update the models' IdApp.
            List<TipoDocumentoDAO> lista = listaTipoDocumentos?.Select(TipoDocumento => TipoDocumentoDAO.Parse(TipoDocumento)).ToList();
            await DataBase.ConexionAsync.InsertAllAsync(lista);

        }

        public async Task EliminarAsync(TipoDocumento tipoDocumento)
        {
            TipoDocumentoDAO tipoDocumentoDAO = TipoDocumentoDAO.Parse(tipoDocumento);
            await DeleteAsync(tipoDocumentoDAO);
            tipoDocumento.IdApp = null;
        }

        /// <summary>
        /// Deletes every row inside a transaction; on failure the delete is rolled back and the
        /// exception is rethrown.
        /// </summary>
        public void EliminarTodo()
        {
            DataBase.Conexion.BeginTransaction();
            try
            {
                DeleteAll<TipoDocumentoDAO>();
                DataBase.Conexion.Commit();

            }
            catch (Exception e)
            {
                Console.WriteLine(e.StackTrace);
                DataBase.Conexion.Rollback();
                throw e;
            }
        }

        public async Task EliminarTodoAsync()
        {
            await DeleteAllAsync<TipoDocumentoDAO>();
        }

        public long? ObtenerIdApp(long? id)
        {
            StringBuilder sql = new StringBuilder();
            sql.Append($"SELECT id_app");
            sql.Append($" FROM documento_tipo");
            sql.Append($" WHERE id = {UtilidadesPersistencia.LongQuery(id)}");
            // Maps an id column value to its id_app, with the id formatted through LongQuery.
            return EjecutarQueryEscalar<long?>(sql.ToString());
        }
    }
}
