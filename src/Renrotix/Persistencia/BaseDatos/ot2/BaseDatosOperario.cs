/*
 * Reads and writes operario rows through the inherited base helpers, converting between Operario
 * and OperarioDAO with Parse and ToObject. Lookups by id build SQL text, while lookups by IdApp go
 * through FindByIdAppAsync. Saves copy the DAO's IdApp back onto the caller's Operario after
 * InsertOrUpdate, and deletion clears it. The synchronous bulk methods run inside a transaction on
 * Conexion and roll back and rethrow on failure; the async bulk methods call the base or
 * ConexionAsync helpers without opening a transaction here.
 */
using static RenleZa.Persistencia.DataBase;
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
    public class BaseDatosOperario : BaseDatosModeloBase
    {
        /// <summary>
        /// Key looked up in the filtros dictionary of the paged ObtenerAsync; its value must be a
        /// string or null, because it is cast to string.
        /// </summary>
        public const string filtro_id_grupo_tecnicos = "id_grupo_tecnicos";
        public BaseDatosOperario()
        {
        }

        public async Task<Operario?> ObtenerConIdAppAsync(long idApp)
        {
            var dao = await FindByIdAppAsync<OperarioDAO>(idApp);

            return dao?.ToObject();
        }

        public Operario? Obtener(long idOperario)
        {
            var query = new StringBuilder();

            query.Append(@"SELECT * FROM operario");
            // The id goes through LongQuery rather than being concatenated directly into the SQL
            // text.
            query.Append(@" WHERE id = " + UtilidadesPersistencia.LongQuery(idOperario));

            var dao = FindByQuery<OperarioDAO>(query.ToString());

            return dao?.ToObject();
        }

        public async Task<Operario?> ObtenerAsync(long idOperario)
        {
            var query = new StringBuilder();

            query.Append(@"SELECT * FROM operario");
            query.Append(@" WHERE id = " + UtilidadesPersistencia.LongQuery(idOperario));

            var dao = await FindByQueryAsync<OperarioDAO>(query.ToString());

            return dao?.ToObject();
        }

        /// <summary>
        /// Applies the group filter in SQL and the name search in memory after the page is fetched,
        /// so a page can hold fewer items than numeroElementosPorPagina. Pagination applies only
        /// when both pagina and numeroElementosPorPagina are given, and pages count from zero:
        /// pagina 2 with 10 per page gives LIMIT 10 OFFSET 20.
        /// </summary>
        public async Task<List<Operario>> ObtenerAsync(int? pagina, int? numeroElementosPorPagina, string? nombreBusqueda, Dictionary<string, object?> filtros)
        {
            var query = new StringBuilder();

            query.Append(@"SELECT * FROM operario o ");

            // Filtros
            object? objFiltroIdGrupoTecnicos;

            if (filtros.TryGetValue(filtro_id_grupo_tecnicos, out objFiltroIdGrupoTecnicos))
            {
                if (objFiltroIdGrupoTecnicos != null)
                {
                    // A non-string value under this key throws InvalidCastException here.
                    var filtroIdGrupoTecnicos = (string)objFiltroIdGrupoTecnicos;

                    if (!string.IsNullOrWhiteSpace(filtroIdGrupoTecnicos))
                    {
                        // Doubling each single quote keeps the value inside the SQL string
                        // literal.
                        query.Append(@" WHERE o.id_grupo_tecnicos = '" + filtroIdGrupoTecnicos.Replace("'", "''") + "'");
                    }
                }
            }

            // Paginación
            if (pagina != null && numeroElementosPorPagina != null)
            {
                // LIMIT
                // -1 significa NO limit
                query.Append(@" LIMIT " + numeroElementosPorPagina);

                // OFFSET
                query.Append(@" OFFSET " + ((pagina * numeroElementosPorPagina) ?? 0));
            }

            var daosList = await FindByQueryListAsync<OperarioDAO>(query.ToString());

            // Rows with a blank Nombre are dropped whatever nombreBusqueda holds.
            return daosList.Where(dao => !string.IsNullOrWhiteSpace(dao.Nombre) && UtilidadesPersistencia.CompararCadenas(dao.Nombre, nombreBusqueda)).Select(dao => dao.ToObject()).ToList();
        }

        public async Task<List<Operario>> ObtenerTodoAsync()
        {
            var daosList = await GetAllAsync<OperarioDAO>();

            return daosList.Select(dao => dao.ToObject()).ToList();
        }

        /// <summary>
        /// Inserta o modifica el objeto en la tabla.
        /// En caso de que el id del objeto esté vacío se inserta el objeto cómo nuevo, en caso contrario se modifica el objeto de acuerdo con ese id.
        /// </summary>
        /// <param name="operario">Objeto Operario que se quiere insertar/modiy en la base de datos.</param>
        /// <returns>Retorna el objeto con el id correspondiente en la base de datos.</returns>
        public OperarioDAO Guardar(Operario operario)
        {
            var operarioDao = OperarioDAO.Parse(operario);

            InsertOrUpdate(operarioDao);
            
            // Copies the IdApp from the DAO back so the caller's object carries the row key after
            // the save.
            operario.IdApp = operarioDao.IdApp;

            return operarioDao;
        }

        public async Task<OperarioDAO> GuardarAsync(Operario operario)
        {
            var operarioDao = OperarioDAO.Parse(operario);

            await InsertOrUpdateAsync(operarioDao);
            
            operario.IdApp = operarioDao.IdApp;

            return operarioDao;
        }

        public async Task EliminarAsync(Operario operario)
        {
            var operarioDao = OperarioDAO.Parse(operario);
            await DeleteAsync(operarioDao);
                
            // Clears the caller's IdApp once the row has been deleted.
            operario.IdApp = null;
        }
        
        /// <summary>
        /// Dada una lista de objetos Operario estos se guardan en la base de datos con Insert o Update.
        /// </summary>
        /// <param name="listaOperarios">Lista de objetos Operario que se quieren guardar en la base de datos.</param>
        public void GuardarTodo(List<Operario> listaOperarios)
        {
            Conexion.BeginTransaction();

            try
            {
                foreach (var operario in listaOperarios)
                {
                    // Every save runs in the same transaction, so a failure on any item rolls back
                    // the items saved before it.
                    Guardar(operario);
                }

                Conexion.Commit();
            }
            catch (Exception exception)
            {
                Console.WriteLine(exception.StackTrace);
                Conexion.Rollback();
                throw;
            }
        }

        public async Task GuardarTodoAsync(List<Operario> listaOperarios)
        {
            // A null list passes null on to InsertAllAsync, and unlike GuardarAsync no IdApp is
            // copied back onto the Operario objects.
            var listaOperariosDao = listaOperarios?.Select(operario => OperarioDAO.Parse(operario)).ToList();

            await ConexionAsync.InsertAllAsync(listaOperariosDao);
        }

        public long? ObtenerIdApp(long? id)
        {
            var query = new StringBuilder();

            query.Append(@"SELECT id_app");
            query.Append(@" FROM operario");
            // The id is nullable here and is passed to LongQuery as it is.
            query.Append(@" WHERE id = " + UtilidadesPersistencia.LongQuery(id));

            var idApp = EjecutarQueryEscalar<long?>(query.ToString());

            return idApp;
        }
        
        public void EliminarTodo()
        {
            Conexion.BeginTransaction();

            try
            {
                DeleteAll<OperarioDAO>();

                Conexion.Commit();
            }
            catch (Exception exception)
            {
                Console.WriteLine(exception.StackTrace);
                Conexion.Rollback();
                throw;
            }
        }

        public async Task EliminarTodoAsync()
        {
            // Unlike EliminarTodo, this variant opens no transaction of its own.
            await DeleteAllAsync<OperarioDAO>();
        }
    }
}
