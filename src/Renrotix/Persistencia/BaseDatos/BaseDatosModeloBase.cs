/*
 * Wraps a sqlite-net connection with generic helpers for reading, writing, deleting, counting and
 * running raw queries, for use by data-access subclasses. Each helper is guarded by the
 * Ajustes.BDActivada switch. When the switch is off, reads yield null, zero or the type default,
 * and writes silently do nothing, so callers must treat null as either "no database" or "not
 * found". Each operation exists in a synchronous form over DataBase.Conexion and an asynchronous
 * form over DataBase.ConexionAsync. Query helpers funnel into the EjecutarQuery* methods, which
 * append pagination, log the failing SQL with the caller's file and member, and rethrow the
 * original exception.
 */
using Renrotix.Nucleo;
using Renrotix.Nucleo.Utilidades;
using Renrotix.Persistencia.ModeloDAO;
using SQLite;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;

namespace Renrotix.Persistencia.BaseDatos {
    /// <summary>
    /// Abstract base with no state of its own. Every member is protected, so only derived
    /// data-access classes can issue queries through it.
    /// </summary>
    public abstract class BaseDatosModeloBase {

        #region Métodos Públicos

        /// <summary>
        /// Looks up a row of T by primary key. sqlite-net's FindAsync yields null when no row has
        /// that key, which here cannot be told apart from the database being switched off. The
        /// compiler fills the caller-info parameters at the call site, so the log names the derived
        /// class's method rather than this one.
        /// </summary>
        protected async Task<T?> FindByIdAppAsync<T>(long idApp, [CallerFilePath] string sourceFilePath = "", [CallerMemberName] string memberName = "")
            where T : BaseModeloIdDAO, new() {
            try {
                if(Ajustes.BDActivada) {
                    return await DataBase.ConexionAsync.FindAsync<T>(idApp);
                }
                // Reached only when the database is disabled.
                return null;
            } catch(Exception) {
                Log.e("Ha ocurrdo un error al ejecutar FindByIdAppAsync con id = " + idApp + ".", sourceFilePath, memberName);
                // A bare throw keeps the original stack trace after logging, so callers see the
                // sqlite-net exception itself rather than a wrapper.
                throw;
            }
        }

        /// <summary>
        /// Blocking twin of FindByIdAppAsync on the synchronous connection, with the same meaning
        /// for null and the same log-and-rethrow behaviour.
        /// </summary>
        protected T? FindByIdApp<T>(long idApp, [CallerFilePath] string sourceFilePath = "", [CallerMemberName] string memberName = "")
            where T : BaseModeloIdDAO, new() {
            try {
                return Ajustes.BDActivada ? DataBase.Conexion.Find<T>(idApp) : null;
            } catch(Exception) {
                Log.e("Ha ocurrdo un error al ejecutar FindByIdApp con id = " + idApp + ".", sourceFilePath, memberName);
                throw;
            }
        }

        /// <summary>
        /// Runs a caller-written SELECT and expects at most one row. Zero rows or a disabled
        /// database give null, and two or more rows raise PersistenciaException. The caller-info
        /// values are forwarded explicitly so the inner query helper logs the original caller, not
        /// this method.
        /// </summary>
        protected async Task<T?> FindByQueryAsync<T>(string query, [CallerFilePath] string sourceFilePath = "", [CallerMemberName] string memberName = "")
            where T : BaseModeloDAO, new() {
            var lista = await EjecutarQueryTablaAsync<T>(query, null, null, sourceFilePath, memberName);
            // Every matching row is loaded into the list before the count is checked.
            if(lista != null && lista.Count > 1) {
                Log.e("Existe más de un elemento para la búsqueda.", sourceFilePath, memberName);
                // This throw sits outside any try, so it is logged once here and not again by the
                // query helper.
                throw new PersistenciaException("Existe más de un elemento para la búsqueda.");
            }
            return lista != null && lista.Count == 1 ? lista[0] : null;
        }

        /// <summary>
        /// Synchronous form of FindByQueryAsync, with identical single-row rules.
        /// </summary>
        protected T? FindByQuery<T>(string query, [CallerFilePath] string sourceFilePath = "", [CallerMemberName] string memberName = "")
            where T : BaseModeloDAO, new() {
            var lista = EjecutarQueryTabla<T>(query, null, null, sourceFilePath, memberName);
            if(lista != null && lista.Count > 1) {
                Log.e("Existe más de un elemento para la búsqueda.", sourceFilePath, memberName);
                throw new PersistenciaException("Existe más de un elemento para la búsqueda.");
            }
            return lista != null && lista.Count == 1 ? lista[0] : null;
        }

        /// <summary>
        /// Returns all rows of the query without pagination, since limit and offset are passed as
        /// null. An empty list means no match; null means the database is off.
        /// </summary>
        protected async Task<List<T>?> FindByQueryListAsync<T>(string query, [CallerFilePath] string sourceFilePath = "", [CallerMemberName] string memberName = "")
            where T : BaseModeloDAO, new() {
            return await EjecutarQueryTablaAsync<T>(query, null, null, sourceFilePath, memberName);
        }

        protected List<T>? FindByQueryList<T>(string query, [CallerFilePath] string sourceFilePath = "", [CallerMemberName] string memberName = "")
            where T : BaseModeloDAO, new() {
            return EjecutarQueryTabla<T>(query, null, null, sourceFilePath, memberName);
        }

        /// <summary>
        /// Builds a parameterised equality filter from name/value pairs. For [("nombre", "a"),
        /// ("activo", true)] and table "t", the SQL is "SELECT * FROM t WHERE nombre = ? AND activo
        /// = ?" with args ["a", true], bound in list order. Only the values go through
        /// placeholders; table and column names are inserted as text.
        /// </summary>
        protected async Task<List<T>?> FindByPropertyAsync<T>(string tableName, List<(string, object?)> propertyNamesAndValues, [CallerFilePath] string sourceFilePath = "", [CallerMemberName] string memberName = "")
            where T : BaseModeloDAO, new() {
            var sb = new StringBuilder();
            sb.Append("SELECT * FROM " + tableName);
            // An empty list skips the WHERE clause, so the query returns every row of the table
            // with an empty args array.
            if(propertyNamesAndValues.Count > 0){
                sb.Append(" WHERE ");
                sb.Append(string.Join(" AND ", propertyNamesAndValues.Select(propertyNameAndValue => propertyNameAndValue.Item1 + " = ?")));
            }
            // Args are taken in the same order as the placeholders, so pair order decides binding.
            // A null value becomes a "col = NULL" comparison, which in SQL matches no row.
            var args = propertyNamesAndValues.Select(propertyNameAndValue => propertyNameAndValue.Item2).ToArray();
            return await EjecutarQueryTablaParametrizadaAsync<T>(sb.ToString(), args, sourceFilePath, memberName);
        }

        /// <summary>
        /// Synchronous counterpart of FindByPropertyAsync, with the same SQL shape and argument
        /// order.
        /// </summary>
        protected List<T>? FindByProperty<T>(string tableName, List<(string, object?)> propertyNamesAndValues, [CallerFilePath] string sourceFilePath = "", [CallerMemberName] string memberName = "")
            where T : BaseModeloDAO, new() {
            var sb = new StringBuilder();
            sb.Append("SELECT * FROM " + tableName);
            if(propertyNamesAndValues.Count > 0) {
                sb.Append(" WHERE ");
                sb.Append(string.Join(" AND ", propertyNamesAndValues.Select(propertyNameAndValue => propertyNameAndValue.Item1 + " = ?")));
            }
            var args = propertyNamesAndValues.Select(propertyNameAndValue => propertyNameAndValue.Item2).ToArray();
            return EjecutarQueryTablaParametrizada<T>(sb.ToString(), args, sourceFilePath, memberName);
        }

        /// <summary>
        /// Reads the whole table mapped to T into memory. Returns null when the database is
        /// disabled and an empty list when the table has no rows.
        /// </summary>
        protected async Task<List<T>?> GetAllAsync<T>([CallerFilePath] string sourceFilePath = "", [CallerMemberName] string memberName = "")
            where T : BaseModeloDAO, new() {
            try {
                return Ajustes.BDActivada ? await DataBase.ConexionAsync.Table<T>().ToListAsync() : null;
            } catch(Exception) {
                Log.e("Ha ocurrdo un error al ejecutar GetAllAsync.", sourceFilePath, memberName);
                throw;
            }
        }

        /// <summary>
        /// Blocking form of GetAllAsync.
        /// </summary>
        protected List<T>? GetAll<T>([CallerFilePath] string sourceFilePath = "", [CallerMemberName] string memberName = "")
            where T : BaseModeloDAO, new() {
            try {
                return Ajustes.BDActivada ? DataBase.Conexion.Table<T>().ToList() : null;
            } catch(Exception) {
                Log.e("Ha ocurrdo un error al ejecutar GetAll.", sourceFilePath, memberName);
                throw;
            }
        }

        /// <summary>
        /// Uses sqlite-net's InsertOrReplace: a row whose primary key already exists is replaced in
        /// full rather than updated column by column, and a new key is inserted.
        /// </summary>
        protected async Task InsertOrUpdateAsync<T>(T entity, [CallerFilePath] string sourceFilePath = "", [CallerMemberName] string memberName = "")
            where T : BaseModeloDAO, new() {
            try {
                if(Ajustes.BDActivada) {
                    await DataBase.ConexionAsync.InsertOrReplaceAsync(entity);
                }
            } catch(Exception) {
                Log.e("Ha ocurrdo un error al ejecutar InsertOrUpdate.", sourceFilePath, memberName);
                throw;
            }
        }

        /// <summary>
        /// Synchronous InsertOrUpdate. When the database is off, the entity is not stored and no
        /// error is raised.
        /// </summary>
        protected void InsertOrUpdate<T>(T entity, [CallerFilePath] string sourceFilePath = "", [CallerMemberName] string memberName = "")
            where T : BaseModeloDAO, new() {
            try {
                if(Ajustes.BDActivada) {
                    DataBase.Conexion.InsertOrReplace(entity);
                }
            } catch(Exception) {
                Log.e("Ha ocurrdo un error al ejecutar InsertOrUpdate.", sourceFilePath, memberName);
                throw;
            }
        }

        /// <summary>
        /// Deletes the row matching the entity's primary key and is restricted to BaseModeloIdDAO
        /// types. A key with no matching row removes nothing and raises no error.
        /// </summary>
        protected async Task DeleteAsync<T>(T entity, [CallerFilePath] string sourceFilePath = "", [CallerMemberName] string memberName = "")
            where T : BaseModeloIdDAO, new() {
            try {
                if(Ajustes.BDActivada) {
                    await DataBase.ConexionAsync.DeleteAsync(entity);
                }
            } catch(Exception) {
                Log.e("Ha ocurrdo un error al ejecutar DeleteAsync.", sourceFilePath, memberName);
                throw;
            }
        }

        /// <summary>
        /// Synchronous Delete on the blocking connection.
        /// </summary>
        protected void Delete<T>(T entity, [CallerFilePath] string sourceFilePath = "", [CallerMemberName] string memberName = "")
            where T : BaseModeloIdDAO, new() {
            try {
                if(Ajustes.BDActivada) {
                    DataBase.Conexion.Delete(entity);
                }
            } catch(Exception) {
                Log.e("Ha ocurrdo un error al ejecutar Delete.", sourceFilePath, memberName);
                throw;
            }
        }

        /// <summary>
        /// Deletes by primary key value alone, without needing a loaded entity.
        /// </summary>
        protected async Task DeleteByIdAppAsync<T>(long idApp, [CallerFilePath] string sourceFilePath = "", [CallerMemberName] string memberName = "")
            where T : BaseModeloIdDAO, new() {
            try {
                if(Ajustes.BDActivada) {
                    await DataBase.ConexionAsync.DeleteAsync<T>(idApp);
                }
            } catch(Exception) {
                Log.e("Ha ocurrdo un error al ejecutar DeleteByIdAppAsync.", sourceFilePath, memberName);
                throw;
            }
        }

        /// <summary>
        /// Synchronous DeleteByIdAppAsync.
        /// </summary>
        protected void DeleteByIdApp<T>(long idApp, [CallerFilePath] string sourceFilePath = "", [CallerMemberName] string memberName = "")
            where T : BaseModeloIdDAO, new() {
            try {
                if(Ajustes.BDActivada) {
                    DataBase.Conexion.Delete<T>(idApp);
                }
            } catch(Exception) {
                Log.e("Ha ocurrdo un error al ejecutar DeleteByIdApp.", sourceFilePath, memberName);
                throw;
            }
        }

        /// <summary>
        /// Removes every row of T's table; the table itself remains.
        /// </summary>
        protected async Task DeleteAllAsync<T>([CallerFilePath] string sourceFilePath = "", [CallerMemberName] string memberName = "")
            where T : BaseModeloDAO, new() {
            try {
                if(Ajustes.BDActivada) {
                    await DataBase.ConexionAsync.DeleteAllAsync<T>();
                }
            } catch(Exception) {
                Log.e("Ha ocurrdo un error al ejecutar DeleteAllAsync.", sourceFilePath, memberName);
                throw;
            }
        }

        /// <summary>
        /// Synchronous DeleteAllAsync.
        /// </summary>
        protected void DeleteAll<T>([CallerFilePath] string sourceFilePath = "", [CallerMemberName] string memberName = "")
            where T : BaseModeloDAO, new() {
            try {
                if(Ajustes.BDActivada) {
                    DataBase.Conexion.DeleteAll<T>();
                }
            } catch(Exception) {
                Log.e("Ha ocurrdo un error al ejecutar DeleteAll.", sourceFilePath, memberName);
                throw;
            }
        }

        /// <summary>
        /// Counts rows in the database through Table&lt;T&gt;().CountAsync. A disabled database
        /// reports 0, the same as an empty table.
        /// </summary>
        protected async Task<int> CountAsync<T>([CallerFilePath] string sourceFilePath = "", [CallerMemberName] string memberName = "")
            where T : BaseModeloDAO, new() {
            try {
                return Ajustes.BDActivada ? await DataBase.ConexionAsync.Table<T>().CountAsync() : 0;
            } catch(Exception) {
                Log.e("Ha ocurrdo un error al ejecutar CountAsync.", sourceFilePath, memberName);
                throw;
            }
        }

        /// <summary>
        /// Synchronous Count.
        /// </summary>
        protected int Count<T>([CallerFilePath] string sourceFilePath = "", [CallerMemberName] string memberName = "")
            where T : BaseModeloDAO, new() {
            try {
                return Ajustes.BDActivada ? DataBase.Conexion.Table<T>().Count() : 0;
            } catch(Exception) {
                Log.e("Ha ocurrdo un error al ejecutar Count.", sourceFilePath, memberName);
                throw;
            }
        }

        protected async Task<bool> ExistsByIdAppAsync<T>(long idApp, [CallerFilePath] string sourceFilePath = "", [CallerMemberName] string memberName = "")
            where T : BaseModeloIdDAO, new() {
            // T must declare a public const string named NOMBRE_TABLA, because GetRawConstantValue
            // only reads compile-time constants. If the field is missing, GetField returns null
            // and the call fails with NullReferenceException before any logging, since this line
            // sits outside a try.
            var nombreTabla = (string?)typeof(T).GetField("NOMBRE_TABLA", BindingFlags.Public | BindingFlags.Static)!.GetRawConstantValue();
            // SELECT EXISTS yields 0 or 1, which the scalar helper converts to false or true, and
            // the table must have an id_app column. For idApp 7 the SQL ends with "WHERE id_app =
            // 7)". When the database is off, the result is default(bool), which is false.
            var query = "SELECT EXISTS(SELECT 1 FROM " + nombreTabla + " WHERE id_app = " + idApp + ")";
            return await EjecutarQueryEscalarAsync<bool>(query, sourceFilePath, memberName);
        }

        /// <summary>
        /// Synchronous ExistsByIdAppAsync, with the same NOMBRE_TABLA requirement.
        /// </summary>
        protected bool ExistsByIdApp<T>(long idApp, [CallerFilePath] string sourceFilePath = "", [CallerMemberName] string memberName = "")
            where T : BaseModeloIdDAO, new() {
            var nombreTabla = (string?)typeof(T).GetField("NOMBRE_TABLA", BindingFlags.Public | BindingFlags.Static)!.GetRawConstantValue();
            var query = "SELECT EXISTS(SELECT 1 FROM " + nombreTabla + " WHERE id_app = " + idApp + ")";
            return EjecutarQueryEscalar<bool>(query, sourceFilePath, memberName);
        }

        #endregion Métodos Públicos

        #region Métodos Privados

        /// <summary>
        /// Appends LIMIT and OFFSET clauses to a query. limit 10 with offset null gives " LIMIT
        /// 10"; limit 10 with offset 20 gives " LIMIT 10 OFFSET 20".
        /// </summary>
        private string Paginacion(string query, int? limit = null, int? offset = null) {
            if(limit != null) {
                query += " LIMIT " + limit;
            }
            if(offset != null) {
                // SQLite accepts OFFSET only after a LIMIT, and LIMIT -1 means no upper bound, so
                // offset 20 alone gives " LIMIT -1  OFFSET 20".
                if(limit == null) {
                    query += " LIMIT -1 ";
                }
                query += " OFFSET " + offset;
            }
            return query;
        }

        /// <summary>
        /// Runs SQL with ? placeholders bound from args and is used only by FindByPropertyAsync.
        /// Unlike the other query helpers, it applies no pagination.
        /// </summary>
        private async Task<List<T>?> EjecutarQueryTablaParametrizadaAsync<T>(string query, object?[] args, string sourceFilePath, string memberName)
            where T : BaseModeloDAO, new() {
            try {
                // The ! only silences the nullability mismatch between object?[] and the library's
                // parameter type; null elements are still bound as SQL NULL.
                return Ajustes.BDActivada ? await DataBase.ConexionAsync.QueryAsync<T>(query, args!) : null;
            } catch(Exception) {
                Log.e("Ha ocurrido un error al ejecutar la QUERY: " + query, sourceFilePath, memberName);
                throw;
            }
        }

        /// <summary>
        /// Synchronous counterpart used by FindByProperty.
        /// </summary>
        private List<T>? EjecutarQueryTablaParametrizada<T>(string query, object?[] args, string sourceFilePath, string memberName)
            where T : BaseModeloDAO, new() {
            try {
                return Ajustes.BDActivada ? DataBase.Conexion.Query<T>(query, args!) : null;
            } catch(Exception) {
                Log.e("Ha ocurrdo un error al ejecutar la QUERY: " + query, sourceFilePath, memberName);
                throw;
            }
        }

        /// <summary>
        /// Central path for unparameterised row queries. Pagination is appended first, and because
        /// query is reassigned before the call, the log message shows the query including those
        /// clauses.
        /// </summary>
        protected async Task<List<T>?> EjecutarQueryTablaAsync<T>(string query, int? limit = null, int? offset = null, [CallerFilePath] string sourceFilePath = "", [CallerMemberName] string memberName = "")
            where T : BaseModeloDAO, new() {
            try {
                // Paginacion runs even when the database is off, since it only edits the string.
                query = Paginacion(query, limit, offset);
                return Ajustes.BDActivada ? await DataBase.ConexionAsync.QueryAsync<T>(query) : null;
            } catch(Exception) {
                Log.e("Ha ocurrido un error al ejecutar la QUERY: " + query, sourceFilePath, memberName);
                throw;
            }
        }

        /// <summary>
        /// Synchronous version of EjecutarQueryTablaAsync, used by FindByQuery and FindByQueryList.
        /// </summary>
        protected List<T>? EjecutarQueryTabla<T>(string query, int? limit = null, int? offset = null, [CallerFilePath] string sourceFilePath = "", [CallerMemberName] string memberName = "")
            where T : BaseModeloDAO, new() {
            try {
                query = Paginacion(query, limit, offset);
                return Ajustes.BDActivada ? DataBase.Conexion.Query<T>(query) : null;
            } catch(Exception) {
                Log.e("Ha ocurrdo un error al ejecutar la QUERY: " + query, sourceFilePath, memberName);
                throw;
            }
        }

        /// <summary>
        /// Returns the first column of the first row converted to U. A disabled database returns
        /// default(U), such as 0 or false, which cannot be told apart from a real value.
        /// </summary>
        protected async Task<U?> EjecutarQueryEscalarAsync<U>(string query, [CallerFilePath] string sourceFilePath = "", [CallerMemberName] string memberName = "") {
            try {
                return Ajustes.BDActivada ? await DataBase.ConexionAsync.ExecuteScalarAsync<U>(query) : default;
            } catch(Exception) {
                Log.e("Ha ocurrdo un error al ejecutar la QUERY: " + query, sourceFilePath, memberName);
                throw;
            }
        }

        /// <summary>
        /// Synchronous EjecutarQueryEscalarAsync, used by ExistsByIdApp.
        /// </summary>
        protected U? EjecutarQueryEscalar<U>(string query, [CallerFilePath] string sourceFilePath = "", [CallerMemberName] string memberName = "") {
            try {
                return Ajustes.BDActivada ? DataBase.Conexion.ExecuteScalar<U>(query) : default;
            } catch(Exception) {
                Log.e("Ha ocurrdo un error al ejecutar la QUERY: " + query, sourceFilePath, memberName);
                throw;
            }
        }

        /// <summary>
        /// Returns the first column of every row as a list of U, with the same optional pagination
        /// as row queries.
        /// </summary>
        protected async Task<List<U>?> EjecutarQueryEscalarListaAsync<U>(string query, int? limit = null, int? offset = null, [CallerFilePath] string sourceFilePath = "", [CallerMemberName] string memberName = "") {
            try {
                query = Paginacion(query, limit, offset);
                return Ajustes.BDActivada ? await DataBase.ConexionAsync.QueryScalarsAsync<U>(query) : null;
            } catch(Exception) {
                Log.e("Ha ocurrdo un error al ejecutar la QUERY: " + query, sourceFilePath, memberName);
                throw;
            }
        }

        /// <summary>
        /// Synchronous EjecutarQueryEscalarListaAsync.
        /// </summary>
        protected List<U>? EjecutarQueryEscalarLista<U>(string query, int? limit = null, int? offset = null, [CallerFilePath] string sourceFilePath = "", [CallerMemberName] string memberName = "") {
            try {
                query = Paginacion(query, limit, offset);
                return Ajustes.BDActivada ? DataBase.Conexion.QueryScalars<U>(query) : null;
            } catch(Exception) {
                Log.e("Ha ocurrdo un error al ejecutar la QUERY: " + query, sourceFilePath, memberName);
                throw;
            }
        }

        /// <summary>
        /// Runs a statement that returns no rows, such as UPDATE or DELETE, and discards the
        /// affected-row count from ExecuteAsync.
        /// </summary>
        protected async Task EjecutarQueryAsync(string query, [CallerFilePath] string sourceFilePath = "", [CallerMemberName] string memberName = "") {
            try {
                if(Ajustes.BDActivada){
                    await DataBase.ConexionAsync.ExecuteAsync(query);
                }
            } catch(Exception) {
                Log.e("Ha ocurrdo un error al ejecutar la QUERY: " + query, sourceFilePath, memberName);
                throw;
            }
        }

        /// <summary>
        /// Synchronous EjecutarQueryAsync, which is likewise a no-op when the database is off.
        /// </summary>
        protected void EjecutarQuery(string query, [CallerFilePath] string sourceFilePath = "", [CallerMemberName] string memberName = ""){
            try { 
                if(Ajustes.BDActivada) { 
                    DataBase.Conexion.Execute(query);
                }
            } catch(Exception) {
                Log.e("Ha ocurrdo un error al ejecutar la QUERY: " + query, sourceFilePath, memberName);
                throw;
            }
        }

        #endregion Métodos Privados
    }
}
