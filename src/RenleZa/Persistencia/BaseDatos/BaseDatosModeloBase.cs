/*
 * Gives derived data-access classes generic read, write, delete, count and raw-query helpers over
 * the shared connections `DataBase.Conexion` and `DataBase.ConexionAsync`, with each operation
 * offered as a blocking and an awaitable twin. Every helper first checks `Ajustes.BDActivada`;
 * when it is off, reads return null, 0 or `default`, and writes and deletes do nothing. Failures
 * are logged with the caller's file and member name and then thrown again. The single-row and list
 * finders pass through `EjecutarQueryTabla`/`EjecutarQueryTablaAsync`, which route through
 * `Paginacion`. The property finders build parameterised SQL instead, and the existence checks go
 * through the scalar helpers.
 */
using RenleZa.Nucleo;
using RenleZa.Nucleo.Utilidades;
using RenleZa.Persistencia.ModeloDAO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;

namespace RenleZa.Persistencia.BaseDatos
{
    /// <summary>
    /// Methods that address a row by key (`FindByIdApp`, `Delete`, `DeleteByIdApp`,
    /// `ExistsByIdApp`) require `BaseModeloIdDAO`; the rest accept any `BaseModeloDAO`, and the
    /// scalar and raw helpers take no model type at all.
    /// </summary>
    public abstract class BaseDatosModeloBase
    {
        /// <summary>
        /// Looks up one row of T's table by its key through the async connection's `FindAsync`.
        /// Callers normally omit the last two arguments, because the compiler fills them with the
        /// calling file and member so the log points at the real call site.
        /// </summary>
        protected async Task<T> FindByIdAppAsync<T> (long idApp,
            [CallerFilePath] string sourceFilePath = "",
            [CallerMemberName] string memberName = "") where T : BaseModeloIdDAO, new()
        {
            try
            {
                // The flag is read on every call, so toggling it at runtime takes effect on the
                // next operation without rebuilding anything.
                if (Ajustes.BDActivada)
                    return await DataBase.ConexionAsync.FindAsync<T>(idApp);
                return null;
            }
            catch (Exception e)
            {
                Log.e("Ha ocurrdo un error al ejecutar FindByIdAppAsync con id = " + idApp + ".",
                    sourceFilePath, memberName);
                // Rethrowing after logging means callers still see the failure; the log entry only
                // adds the id and call site.
                throw e;
            }
        }

        /// <summary>
        /// Blocking twin of `FindByIdAppAsync`, using `DataBase.Conexion` instead of the async
        /// connection.
        /// </summary>
        protected T FindByIdApp<T> (long idApp,
            [CallerFilePath] string sourceFilePath = "",
            [CallerMemberName] string memberName = "") where T : BaseModeloIdDAO, new()
        {
            try
            {
                if (Ajustes.BDActivada)
                    return DataBase.Conexion.Find<T>(idApp);
                return null;
            }
            catch (Exception e)
            {
                Log.e("Ha ocurrdo un error al ejecutar FindByIdApp con id = " + idApp + ".",
                    sourceFilePath, memberName);
                throw e;
            }
        }

        /// <summary>
        /// Runs a complete SQL text and expects at most one row. Zero rows, or a disabled database
        /// (null list), yields null; one row returns that row; two or more rows log and throw
        /// `PersistenciaException`, so a query such as "SELECT * FROM t WHERE nombre = 'x'" that
        /// matches two rows fails instead of picking one.
        /// </summary>
        protected async Task<T> FindByQueryAsync<T> (string query,
            [CallerFilePath] string sourceFilePath = "",
            [CallerMemberName] string memberName = "") where T : BaseModeloDAO, new()
        {
            // Limit and offset are passed as null so the text runs unpaginated, and the caller
            // info is forwarded explicitly; otherwise the attributes inside
            // `EjecutarQueryTablaAsync` would record this method instead of the original caller.
            List<T> list = await EjecutarQueryTablaAsync<T>(query, null, null, sourceFilePath, memberName);

            // The null check covers the disabled-database path, where `EjecutarQueryTablaAsync`
            // returns null rather than an empty list.
            if (list != null && list.Count > 1) {
                
                Log.e("Existe más de un elemento para la búsqueda.", sourceFilePath, memberName);
                throw new PersistenciaException("Existe más de un elemento para la búsqueda.");
            
            } else if (list != null && list.Count == 1) {
                
                return list[0];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Blocking twin of `FindByQueryAsync`, with the same zero, one and many-rows rules.
        /// </summary>
        protected T FindByQuery<T> (string query,
            [CallerFilePath] string sourceFilePath = "",
            [CallerMemberName] string memberName = "") where T : BaseModeloDAO, new()
        {

            List<T> list = EjecutarQueryTabla<T>(query, null, null, sourceFilePath, memberName);

            if (list != null && list.Count > 1)
            {

                Log.e("Existe más de un elemento para la búsqueda.", sourceFilePath, memberName);
                throw new PersistenciaException("Existe más de un elemento para la búsqueda.");

            }
            else if (list != null && list.Count == 1)
            {

                return list[0];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Returns every row the query yields, with no uniqueness check. When the database is
        /// disabled it returns null rather than an empty list, so callers must test for null before
        /// iterating.
        /// </summary>
        protected async Task<List<T>> FindByQueryListAsync<T> (string query,
            [CallerFilePath] string sourceFilePath = "",
            [CallerMemberName] string memberName = "") where T : BaseModeloDAO, new()
        {
            return await EjecutarQueryTablaAsync<T>(query, null, null, sourceFilePath, memberName);
        }

        /// <summary>
        /// Blocking twin of `FindByQueryListAsync`; the result is null when the database is
        /// disabled.
        /// </summary>
        protected List<T> FindByQueryList<T> (string query,
            [CallerFilePath] string sourceFilePath = "",
            [CallerMemberName] string memberName = "") where T : BaseModeloDAO, new()
        {
            return EjecutarQueryTabla<T>(query, null, null, sourceFilePath, memberName);
        }

        /// <summary>
        /// Builds an equality filter joined by AND. The values are bound as positional parameters,
        /// while the table and column names are pasted into the text as given. For example,
        /// [("nombre","Ana"),("edad",3)] on table T gives "SELECT * FROM T WHERE nombre = ? AND
        /// edad = ?" with args ["Ana",3]. An empty list gives plain "SELECT * FROM T" with no args,
        /// which returns the whole table. A null list throws here, before any logging.
        /// </summary>
        protected async Task<List<T>> FindByPropertyAsync<T> (string tableName, List<(string, object)> propertyNamesAndValues,
            [CallerFilePath] string sourceFilePath = "",
            [CallerMemberName] string memberName = "") where T : BaseModeloDAO, new()
        {
            StringBuilder sb = new StringBuilder();
            
            sb.Append("SELECT * FROM " + tableName);
            
            if (propertyNamesAndValues.Count > 0) {

                sb.Append(" WHERE ");
                sb.Append(string.Join(" AND ", propertyNamesAndValues.Select(propertyNameAndValue => propertyNameAndValue.Item1 + " = ?").ToArray()));

            }

            // Both projections walk the same list in the same order, which keeps each value
            // aligned with its "?" placeholder.
            object[] args = propertyNamesAndValues.Select(propertyNameAndValue => propertyNameAndValue.Item2).ToArray();

            return await EjecutarQueryTablaConArgumentosAsync<T>(sb.ToString(), args, sourceFilePath, memberName);
        }

        /// <summary>
        /// Runs a parameterised query without paging. It is private and takes caller info as
        /// ordinary parameters, so the log names whoever called `FindByPropertyAsync`.
        /// </summary>
        private async Task<List<T>> EjecutarQueryTablaConArgumentosAsync<T> (string query, object[] args,
            string sourceFilePath, string memberName) where T : BaseModeloDAO, new()
        {
            try
            {
                if (Ajustes.BDActivada)
                    return await DataBase.ConexionAsync.QueryAsync<T>(query, args);
                return null;
            }
            catch (Exception e)
            {
                Log.e("Ha ocurrido un error al ejecutar la QUERY: " + query,
                    sourceFilePath, memberName);
                throw e;
            }
        }

        /// <summary>
        /// Blocking counterpart of `EjecutarQueryTablaConArgumentosAsync`, used only by
        /// `FindByProperty`.
        /// </summary>
        private List<T> EjecutarQueryTablaConArgumentos<T> (string query, object[] args,
            string sourceFilePath, string memberName) where T : BaseModeloDAO, new()
        {
            try
            {
                if (Ajustes.BDActivada)
                    return DataBase.Conexion.Query<T>(query, args);
                return null;
            }
            catch (Exception e)
            {
                Log.e("Ha ocurrdo un error al ejecutar la QUERY: " + query,
                    sourceFilePath, memberName);
                throw e;
            }
        }

        /// <summary>
        /// Blocking twin of `FindByPropertyAsync`; it builds the SQL text and argument array the
        /// same way.
        /// </summary>
        protected List<T> FindByProperty<T> (string tableName, List<(string, object)> propertyNamesAndValues,
            [CallerFilePath] string sourceFilePath = "",
            [CallerMemberName] string memberName = "") where T : BaseModeloDAO, new()
        {
            StringBuilder sb = new StringBuilder();

            sb.Append("SELECT * FROM " + tableName);

            if (propertyNamesAndValues.Count > 0)
            {

                sb.Append(" WHERE ");
                sb.Append(string.Join(" AND ", propertyNamesAndValues.Select(propertyNameAndValue => propertyNameAndValue.Item1 + " = ?").ToArray()));

            }

            object[] args = propertyNamesAndValues.Select(propertyNameAndValue => propertyNameAndValue.Item2).ToArray();

            return EjecutarQueryTablaConArgumentos<T>(sb.ToString(), args, sourceFilePath, memberName);
        }

        /// <summary>
        /// Loads the entire table mapped to T into memory with no filter or paging; returns null
        /// when the database is disabled.
        /// </summary>
        protected async Task<List<T>> GetAllAsync<T> (
            [CallerFilePath] string sourceFilePath = "",
            [CallerMemberName] string memberName = "") where T : BaseModeloDAO, new()
        {
            try
            {
                if (Ajustes.BDActivada)
                    return await DataBase.ConexionAsync.Table<T>().ToListAsync();
                return null;
            }
            catch (Exception e)
            {
                Log.e("Ha ocurrdo un error al ejecutar GetAllAsync.",
                    sourceFilePath, memberName);
                throw e;
            }
        }

        /// <summary>
        /// Blocking twin of `GetAllAsync`.
        /// </summary>
        protected List<T> GetAll<T> (
            [CallerFilePath] string sourceFilePath = "",
            [CallerMemberName] string memberName = "") where T : BaseModeloDAO, new()
        {
            try
            {
                if (Ajustes.BDActivada)
                    return DataBase.Conexion.Table<T>().ToList();
                return null;
            }
            catch (Exception e)
            {
                Log.e("Ha ocurrdo un error al ejecutar GetAll.",
                    sourceFilePath, memberName);
                throw e;
            }
        }

        /// <summary>
        /// Hands the entity to the connection's `InsertOrReplaceAsync`, so one call covers both new
        /// and existing rows. When the database is disabled, the call silently does nothing and the
        /// caller gets no signal that nothing was stored.
        /// </summary>
        protected async Task InsertOrUpdateAsync<T> (T entity,
            [CallerFilePath] string sourceFilePath = "",
            [CallerMemberName] string memberName = "") where T : BaseModeloDAO, new()
        {
            try
            {
                if (Ajustes.BDActivada)
                    await DataBase.ConexionAsync.InsertOrReplaceAsync(entity);
            }
            catch (Exception e)
            {
                Log.e("Ha ocurrdo un error al ejecutar InsertOrUpdate.",
                    sourceFilePath, memberName);
                throw e;
            }
        }

        /// <summary>
        /// Blocking twin of `InsertOrUpdateAsync`; the log text is the same for both twins.
        /// </summary>
        protected void InsertOrUpdate<T> (T entity,
            [CallerFilePath] string sourceFilePath = "",
            [CallerMemberName] string memberName = "") where T : BaseModeloDAO, new()
        {
            try
            {
                if (Ajustes.BDActivada)
                    DataBase.Conexion.InsertOrReplace(entity);
            }
            catch (Exception e)
            {
                Log.e("Ha ocurrdo un error al ejecutar InsertOrUpdate.",
                    sourceFilePath, memberName);
                throw e;
            }
        }

        /// <summary>
        /// Passes the entity itself to the connection's delete, which determines the row from the
        /// object. The call is a no-op when the database is disabled.
        /// </summary>
        protected async Task DeleteAsync<T> (T entity,
            [CallerFilePath] string sourceFilePath = "",
            [CallerMemberName] string memberName = "") where T : BaseModeloIdDAO, new()
        {
            try
            {
                if (Ajustes.BDActivada)
                    await DataBase.ConexionAsync.DeleteAsync(entity);
            }
            catch (Exception e)
            {
                Log.e("Ha ocurrdo un error al ejecutar DeleteAsync.",
                    sourceFilePath, memberName);
                throw e;
            }
        }

        /// <summary>
        /// Blocking twin of `DeleteAsync`.
        /// </summary>
        protected void Delete<T> (T entity,
            [CallerFilePath] string sourceFilePath = "",
            [CallerMemberName] string memberName = "") where T : BaseModeloIdDAO, new()
        {
            try
            {
                if (Ajustes.BDActivada)
                    DataBase.Conexion.Delete(entity);
            }
            catch (Exception e)
            {
                Log.e("Ha ocurrdo un error al ejecutar Delete.",
                    sourceFilePath, memberName);
                throw e;
            }
        }

        /// <summary>
        /// Deletes by key value alone; T supplies the target table, so no entity instance needs to
        /// be loaded first.
        /// </summary>
        protected async Task DeleteByIdAppAsync<T> (long idApp,
            [CallerFilePath] string sourceFilePath = "",
            [CallerMemberName] string memberName = "") where T : BaseModeloIdDAO, new()
        {
            try
            {
                if (Ajustes.BDActivada)
                    await DataBase.ConexionAsync.DeleteAsync<T>(idApp);
            }
            catch (Exception e)
            {
                Log.e("Ha ocurrdo un error al ejecutar DeleteByIdAppAsync.",
                    sourceFilePath, memberName);
                throw e;
            }
        }

        /// <summary>
        /// Blocking twin of `DeleteByIdAppAsync`.
        /// </summary>
        protected void DeleteByIdApp<T> (long idApp,
            [CallerFilePath] string sourceFilePath = "",
            [CallerMemberName] string memberName = "") where T : BaseModeloIdDAO, new()
        {
            try
            {
                if (Ajustes.BDActivada)
                    DataBase.Conexion.Delete<T>(idApp);
            }
            catch (Exception e)
            {
                Log.e("Ha ocurrdo un error al ejecutar DeleteByIdApp.",
                    sourceFilePath, memberName);
                throw e;
            }
        }

        /// <summary>
        /// Empties the whole table mapped to T; it is a no-op when the database is disabled.
        /// </summary>
        protected async Task DeleteAllAsync<T> (
            [CallerFilePath] string sourceFilePath = "",
            [CallerMemberName] string memberName = "") where T : BaseModeloDAO, new()
        {
            try
            {
                if (Ajustes.BDActivada)
                    await DataBase.ConexionAsync.DeleteAllAsync<T>();
            }
            catch (Exception e)
            {
                Log.e("Ha ocurrdo un error al ejecutar DeleteAllAsync.",
                    sourceFilePath, memberName);
                throw e;
            }
        }

        /// <summary>
        /// Blocking twin of `DeleteAllAsync`.
        /// </summary>
        protected void DeleteAll<T> (
            [CallerFilePath] string sourceFilePath = "",
            [CallerMemberName] string memberName = "") where T : BaseModeloDAO, new()
        {
            try
            {
                if (Ajustes.BDActivada)
                    DataBase.Conexion.DeleteAll<T>();
            }
            catch (Exception e)
            {
                Log.e("Ha ocurrdo un error al ejecutar DeleteAll.",
                    sourceFilePath, memberName);
                throw e;
            }
        }

        /// <summary>
        /// Counts rows in T's table. A disabled database returns 0, which is indistinguishable from
        /// an empty table.
        /// </summary>
        protected async Task<int> CountAsync<T> (
            [CallerFilePath] string sourceFilePath = "",
            [CallerMemberName] string memberName = "") where T : BaseModeloDAO, new()
        {
            try
            {
                if (Ajustes.BDActivada)
                    return await DataBase.ConexionAsync.Table<T>().CountAsync();
                return 0;
            }
            catch (Exception e)
            {
                Log.e("Ha ocurrdo un error al ejecutar CountAsync.",
                    sourceFilePath, memberName);
                throw e;
            }
        }

        /// <summary>
        /// Blocking twin of `CountAsync`, with the same 0 result when the database is disabled.
        /// </summary>
        protected int Count<T> (
            [CallerFilePath] string sourceFilePath = "",
            [CallerMemberName] string memberName = "") where T : BaseModeloDAO, new()
        {
            try
            {
                if (Ajustes.BDActivada)
                    return DataBase.Conexion.Table<T>().Count();
                return 0;
            }
            catch (Exception e)
            {
                Log.e("Ha ocurrdo un error al ejecutar Count.",
                    sourceFilePath, memberName);
                throw e;
            }
        }

        /// <summary>
        /// Reads the table name from T's public static field `NOMBRE_TABLA`. `GetRawConstantValue`
        /// needs that field to be a `const` string. If T has no such field, `GetField` returns null
        /// and the call throws before the scalar helper's logging try block. This reflection runs
        /// even when the database is disabled.
        /// </summary>
        protected async Task<bool> ExistsByIdAppAsync<T> (long idApp,
            [CallerFilePath] string sourceFilePath = "",
            [CallerMemberName] string memberName = "") where T : BaseModeloIdDAO, new()
        {
            string tableName = (string)typeof(T).GetField("NOMBRE_TABLA", BindingFlags.Static | BindingFlags.Public).GetRawConstantValue();
            // With tableName "T" and idApp 42, this gives "SELECT EXISTS(SELECT 1 FROM T WHERE
            // id_app = 42)". The 0/1 result is read as bool, and a disabled database gives
            // `default(bool)`, which is false.
            string query = "SELECT EXISTS(SELECT 1 FROM " + tableName + " WHERE id_app = " + idApp + ")";
            
            return await EjecutarQueryEscalarAsync<bool>(query, sourceFilePath, memberName);
        }

        /// <summary>
        /// Blocking twin of `ExistsByIdAppAsync`, with the same reflection and query text.
        /// </summary>
        protected bool ExistsByIdApp<T> (long idApp,
            [CallerFilePath] string sourceFilePath = "",
            [CallerMemberName] string memberName = "") where T : BaseModeloIdDAO, new()
        {
            string tableName = (string)typeof(T).GetField("NOMBRE_TABLA", BindingFlags.Static | BindingFlags.Public).GetRawConstantValue();
            string query = "SELECT EXISTS(SELECT 1 FROM " + tableName + " WHERE id_app = " + idApp + ")";

            return EjecutarQueryEscalar<bool>(query, sourceFilePath, memberName);
        }

        /// <summary>
        /// Appends paging clauses to the end of the text, so the query must not already end in
        /// LIMIT, OFFSET or a semicolon. With limit 10 only, it appends " LIMIT 10"; with both 10
        /// and 20, " LIMIT 10 OFFSET 20"; with neither, the text is returned unchanged.
        /// </summary>
        private string Paginacion(string query, int? limit = null, int? offset = null)
        {
            if (limit != null)
            {

                query += " LIMIT " + limit;

            }
            if (offset != null)
            {

                // OFFSET is only valid after a LIMIT, so an offset-only request gets LIMIT -1,
                // meaning no row cap. Offset 20 alone therefore produces " LIMIT -1  OFFSET 20".
                if (limit == null)
                {

                    query += " LIMIT -1 ";

                }

                query += " OFFSET " + offset;
            }

            return query;
        }

        /// <summary>
        /// This is the protected entry point for list queries that need paging; pass limit and
        /// offset by name when also relying on the caller-info defaults.
        /// </summary>
        protected async Task<List<T>> EjecutarQueryTablaAsync<T> (string query, int? limit = null, int? offset = null,
            [CallerFilePath] string sourceFilePath = "",
            [CallerMemberName] string memberName = "") where T : BaseModeloDAO, new()
        {
            try
            {
                // Paging is applied inside the try and written back into `query`, so the catch
                // block logs the exact text that was sent, paging included.
                query = Paginacion(query, limit, offset);

                if (Ajustes.BDActivada)
                    return await DataBase.ConexionAsync.QueryAsync<T>(query);
                return null;
            }
            catch (Exception e)
            {
                Log.e("Ha ocurrido un error al ejecutar la QUERY: " + query,
                    sourceFilePath, memberName);
                throw e;
            }
        }

        /// <summary>
        /// Blocking twin of `EjecutarQueryTablaAsync`, with the same paging and null result when
        /// the database is disabled.
        /// </summary>
        protected List<T> EjecutarQueryTabla<T> (string query, int? limit = null, int? offset = null,
            [CallerFilePath] string sourceFilePath = "",
            [CallerMemberName] string memberName = "") where T : BaseModeloDAO, new()
        {
            try
            {
                query = Paginacion(query, limit, offset);

                if (Ajustes.BDActivada)
                    return DataBase.Conexion.Query<T>(query);
                return null;
            }
            catch (Exception e)
            {
                Log.e("Ha ocurrdo un error al ejecutar la QUERY: " + query,
                    sourceFilePath, memberName);
                throw e;
            }
        }

        /// <summary>
        /// Executes a query for a single scalar and converts it to U; typical uses are counts and
        /// existence checks. No paging is applied, and a disabled database yields `default(U)`,
        /// which is 0, false or null depending on U.
        /// </summary>
        protected async Task<U> EjecutarQueryEscalarAsync<U> (string query,
            [CallerFilePath] string sourceFilePath = "",
            [CallerMemberName] string memberName = "")
        {
            try
            {
                if (Ajustes.BDActivada)
                    return await DataBase.ConexionAsync.ExecuteScalarAsync<U>(query);
                return default(U);
            }
            catch (Exception e)
            {
                Log.e("Ha ocurrdo un error al ejecutar la QUERY: " + query,
                    sourceFilePath, memberName);
                throw e;
            }
        }

        /// <summary>
        /// Blocking twin of `EjecutarQueryEscalarAsync`.
        /// </summary>
        protected U EjecutarQueryEscalar<U> (string query,
            [CallerFilePath] string sourceFilePath = "",
            [CallerMemberName] string memberName = "")
        {
            try
            {
                if (Ajustes.BDActivada)
                    return DataBase.Conexion.ExecuteScalar<U>(query);
                return default(U);
            }
            catch (Exception e)
            {
                Log.e("Ha ocurrdo un error al ejecutar la QUERY: " + query,
                    sourceFilePath, memberName);
                throw e;
            }
        }

        /// <summary>
        /// Returns one value of type U per result row via `QueryScalarsAsync`, after the same
        /// paging as the table queries. The result is null when the database is disabled.
        /// </summary>
        protected async Task<List<U>> EjecutarQueryEscalarListaAsync<U> (string query, int? limit = null, int? offset = null,
            [CallerFilePath] string sourceFilePath = "",
            [CallerMemberName] string memberName = "")
        {
            try
            {
                query = Paginacion(query, limit, offset);

                if (Ajustes.BDActivada)
                    return await DataBase.ConexionAsync.QueryScalarsAsync<U>(query);
                return null;
            }
            catch (Exception e)
            {
                Log.e("Ha ocurrdo un error al ejecutar la QUERY: " + query,
                    sourceFilePath, memberName);
                throw e;
            }
        }

        /// <summary>
        /// Blocking twin of `EjecutarQueryEscalarListaAsync`.
        /// </summary>
        protected List<U> EjecutarQueryEscalarLista<U> (string query, int? limit = null, int? offset = null,
            [CallerFilePath] string sourceFilePath = "",
            [CallerMemberName] string memberName = "")
        {
            try
            {
                query = Paginacion(query, limit, offset);

                if (Ajustes.BDActivada)
                    return DataBase.Conexion.QueryScalars<U>(query);
                return null;
            }
            catch (Exception e)
            {
                Log.e("Ha ocurrdo un error al ejecutar la QUERY: " + query,
                    sourceFilePath, memberName);
                throw e;
            }
        }

        /// <summary>
        /// Runs a statement that returns no rows, such as an UPDATE or CREATE. Whatever
        /// `ExecuteAsync` returns is discarded, so callers cannot learn how many rows changed.
        /// </summary>
        protected async Task EjecutarQueryAsync (string query,
            [CallerFilePath] string sourceFilePath = "",
            [CallerMemberName] string memberName = "")
        {
            try
            {
                if (Ajustes.BDActivada)
                    await DataBase.ConexionAsync.ExecuteAsync(query);
            }
            catch (Exception e)
            {
                Log.e("Ha ocurrdo un error al ejecutar la QUERY: " + query,
                    sourceFilePath, memberName);
                throw e;
            }
        }

        /// <summary>
        /// Blocking twin of `EjecutarQueryAsync`; it likewise does nothing when the database is
        /// disabled.
        /// </summary>
        protected void EjecutarQuery (string query,
            [CallerFilePath] string sourceFilePath = "",
            [CallerMemberName] string memberName = "")
        {
            try
            {
                if (Ajustes.BDActivada)
                    DataBase.Conexion.Execute(query);
            }
            catch (Exception e)
            {
                Log.e("Ha ocurrdo un error al ejecutar la QUERY: " + query,
                    sourceFilePath, memberName);
                throw e;
            }
        }
    }
}
