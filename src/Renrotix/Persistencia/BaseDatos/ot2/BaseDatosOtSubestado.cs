/*
 * Manages the ot_subestado table of OT sub-states, converting OTSubestado models to OTSubestadoDAO
 * rows with Parse and back with ToObject. Single lookups go either by local key through
 * FindByIdAppAsync or by server id through SQL. A paged search filters names in memory after the
 * query. Single saves use InsertOrUpdate and copy IdApp back onto the model. The synchronous bulk
 * save and bulk delete run inside a transaction on DataBase.Conexion, committed on success and
 * rolled back on error.
 */
using System.Text;
using RenleZa.Nucleo.Modelo.ot2;
using RenleZa.Nucleo.Utilidades;
using RenleZa.Persistencia.ModeloDAO.ot2;

namespace RenleZa.Persistencia.BaseDatos.ot2
{
    public class BaseDatosOtSubestado : BaseDatosModeloBase
    {
        public BaseDatosOtSubestado() : base()
        {

        }

        /// <summary>
        /// Looks up by the local IdApp key, unlike Obtener and ObtenerAsync, which match the id
        /// column.
        /// </summary>
        public async Task<OTSubestado> ObtenerConIdAppAsync(long idApp)
        {
            var dao = await FindByIdAppAsync<OTSubestadoDAO>(idApp);
            return dao?.ToObject();
        }

        public OTSubestado Obtener(long idOTSubestado)
        {
            StringBuilder query = new StringBuilder();

            query.Append("SELECT * FROM ot_subestado");
            query.Append(" WHERE id = " + UtilidadesPersistencia.LongQuery(idOTSubestado));

            var dao = FindByQuery<OTSubestadoDAO>(query.ToString());

            return dao?.ToObject();
        }

        public async Task<OTSubestado> ObtenerAsync(long idOTSubestado)
        {
            StringBuilder query = new StringBuilder();

            query.Append("SELECT * FROM ot_subestado");
            query.Append(" WHERE id = " + UtilidadesPersistencia.LongQuery(idOTSubestado));

            var dao = await FindByQueryAsync<OTSubestadoDAO>(query.ToString());

            return dao?.ToObject();
        }

        /// <summary>
        /// Paging applies only when both arguments are given, with pagina counted from zero: pagina
        /// 2 with 10 per page gives LIMIT 10 OFFSET 20. Name matching through CompararCadenas runs
        /// after the page is read, so a page can hold fewer than numeroElementosPorPagina items.
        /// Rows with a blank Nombre are always dropped.
        /// </summary>
        public async Task<List<OTSubestado>> ObtenerAsync(int? pagina, int? numeroElementosPorPagina, string nombreBusqueda, Dictionary<string, object> filtros)
        {
            StringBuilder query = new StringBuilder();
            query.Append("SELECT * FROM ot_subestado o ");

            if (pagina.HasValue && numeroElementosPorPagina.HasValue)
            {
                query.Append(" LIMIT " + numeroElementosPorPagina);
                query.Append(" OFFSET " + (pagina * numeroElementosPorPagina));
            }

            var list = await FindByQueryListAsync<OTSubestadoDAO>(query.ToString());

            return list
                        .Where(dao =>
                        {
                            var existe = !string.IsNullOrWhiteSpace(dao.Nombre) && UtilidadesPersistencia.CompararCadenas(dao.Nombre, nombreBusqueda);
                            return existe;
                        })
                        .Select(dao => dao.ToObject())
                        .ToList();
        }

        public async Task<List<OTSubestado>> ObtenerTodoAsync()
        {
            var list = await GetAllAsync<OTSubestadoDAO>();
            return list.Select(dao => dao.ToObject()).ToList();
        }

        public OTSubestadoDAO Guardar(OTSubestado otSubestado)
        {
            var dao = OTSubestadoDAO.Parse(otSubestado);
            InsertOrUpdate(dao);
            otSubestado.IdApp = dao.IdApp;
            return dao;
        }

        public async Task<OTSubestadoDAO> GuardarAsync(OTSubestado otSubestado)
        {
            var dao = OTSubestadoDAO.Parse(otSubestado);
            await InsertOrUpdateAsync(dao);
            otSubestado.IdApp = dao.IdApp;
            return dao;
        }

        /// <summary>
        /// Once DeleteAsync finishes, the model's IdApp is cleared, so it no longer carries the
        /// removed row's local key.
        /// </summary>
        public async Task EliminarAsync(OTSubestado otSubestado)
        {
            var dao = OTSubestadoDAO.Parse(otSubestado);

            await DeleteAsync(dao);
            otSubestado.IdApp = null;
        }

        /// <summary>
        /// Saves each item through Guardar inside one transaction. If any save throws, the stack
        /// trace is printed, the whole batch is rolled back and the exception is rethrown with its
        /// original stack.
        /// </summary>
        public void GuardarTodo(List<OTSubestado> listaOTSubestados)
        {
            DataBase.Conexion.BeginTransaction();

            try
            {
                foreach (var otSubestado in listaOTSubestados)
                {
                    Guardar(otSubestado);
                }

                DataBase.Conexion.Commit();
            }
            catch (Exception e)
            {
                Console.WriteLine(e.StackTrace);
                DataBase.Conexion.Rollback();
                throw;
            }
        }

        /// <summary>
        /// Unlike GuardarTodo, this inserts with InsertAllAsync instead of InsertOrUpdate and does
        /// not copy IdApp back onto the models. The transaction comes from runInTransaction rather
        /// than explicit begin and commit calls.
        /// </summary>
        public async Task GuardarTodoAsync(List<OTSubestado> listaOTSubestados)
        {
            var listaOTSubestadosDAO = listaOTSubestados?.Select(otSubestado => OTSubestadoDAO.Parse(otSubestado)).ToList();
            await DataBase.ConexionAsync.InsertAllAsync(listaOTSubestadosDAO, runInTransaction: true);
        }

        public long? ObtenerIdApp(long? id)
        {
            StringBuilder query = new StringBuilder();

            query.Append("SELECT id_app");
            query.Append(" FROM ot_subestado");
            query.Append(" WHERE id = " + UtilidadesPersistencia.LongQuery(id));

            return EjecutarQueryEscalar<long?>(query.ToString());
        }

        /// <summary>
        /// Wraps DeleteAll in a transaction with the same print, roll back and rethrow handling as
        /// GuardarTodo.
        /// </summary>
        public void EliminarTodo()
        {
            DataBase.Conexion.BeginTransaction();
            try
            {
                DeleteAll<OTSubestadoDAO>();
                DataBase.Conexion.Commit();
            }
            catch (Exception e)
            {
                Console.WriteLine(e.StackTrace);
                DataBase.Conexion.Rollback();
                throw;
            }
        }

        /// <summary>
        /// Calls DeleteAllAsync with no explicit transaction around it.
        /// </summary>
        public async Task EliminarTodoAsync()
        {
            await DeleteAllAsync<OTSubestadoDAO>();
        }
    }
}
