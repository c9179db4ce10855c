using RenleZa.Nucleo;
using RenleZa.Nucleo.Modelo.AtributosLibres;
using RenleZa.Nucleo.Utilidades;
using RenleZa.Persistencia.ModeloDAO.AtributosLibres;
using System.Text;

namespace RenleZa.Persistencia.BaseDatos.AtributosLibres
{
    /// <summary>
    /// Data access for the valor_enumerado_atributo_libre table. Each read maps a DAO row to the
    /// model, and each write maps the model to a DAO first.
    /// </summary>
    public class BaseDatosValorEnumeradoAtributoLibre : BaseDatosModeloBase
    {
        public BaseDatosValorEnumeradoAtributoLibre() { }

        /// <summary>
        /// Obtiene el valor enumerado con el id para la aplicación pasado por parámetros.
        /// </summary>
        /// <param name="idApp">
        ///     identificador del valor enumerado a obtener.
        /// </param>
        /// <returns>
        ///     objeto de tipo ValorEnumeradoAtributoLibre.
        /// </returns>
        public async Task<ValorEnumeradoAtributoLibre> ObtenerConIdAppAsync(long idApp)
        {
            ValorEnumeradoAtributoLibreDAO valorEnumeradoAtributoLibreDAO =
                await FindByIdAppAsync<ValorEnumeradoAtributoLibreDAO>(idApp);
            // Returns null when no row has this app id, so callers must handle a missing value.
            return valorEnumeradoAtributoLibreDAO?.ToObject();
        }

        /// <summary>
        /// Obtiene el valor enumerado con el id pasado por parámetros.
        /// </summary>
        /// <param name="idValorEnumeradoAtributoLibre">
        ///     identificador del valor enumerado a obtener.
        /// </param>
        /// <returns>
        ///     objeto de tipo ValorEnumeradoAtributoLibre.
        /// </returns>
        public async Task<ValorEnumeradoAtributoLibre> ObtenerAsync(
            long idValorEnumeradoAtributoLibre)
        {
            StringBuilder query = new StringBuilder();
            query.Append("SELECT * FROM valor_enumerado_atributo_libre");
            // The id is a long and is concatenated directly into the SQL, so no quoting is needed.
            // A missing row gives null.
            query.Append(" WHERE id = " + idValorEnumeradoAtributoLibre);
            ValorEnumeradoAtributoLibreDAO valorEnumeradoAtributoLibreDAO =
                await FindByQueryAsync<ValorEnumeradoAtributoLibreDAO>(query.ToString());
            return valorEnumeradoAtributoLibreDAO?.ToObject();
        }

        /// <summary>
        /// Obtiene los ValorEnumeradoAtributoLibre que correspondan al idTipoDato pasado por parámetros.
        /// </summary>
        /// <param name="idTipoDato">
        ///     identificador del Tipo de dato
        /// </param>
        /// <returns>
        ///     lista de ValorEnumeradoAtributoLibre que correspondan al idTipoDato.
        /// </returns>
        public List<ValorEnumeradoAtributoLibre> ObtenerPorIdTipoDato(long idTipoDato)
        {
            StringBuilder query = new StringBuilder();
            query.Append("SELECT * FROM valor_enumerado_atributo_libre");
            // Filters only by data type. The returned order is whatever the database yields,
            // because the query has no ORDER BY.
            query.Append(" WHERE id_tipo_dato = " + idTipoDato);
            List<ValorEnumeradoAtributoLibreDAO> lista =
                FindByQueryList<ValorEnumeradoAtributoLibreDAO>(query.ToString());
            // A null list from the query stays null rather than becoming an empty list.
            return lista?.Select(atributoLibre => atributoLibre.ToObject()).ToList();
        }

        /// <summary>
        /// Guarda el valor enumerado atributo libre que se pasa por parámetros.
        /// </summary>
        /// <param name="valorEnumeradoAtributoLibre">
        ///     valor enumerado atributo libre que se desea guardar.
        /// </param>
        public async Task GuardarAsync(ValorEnumeradoAtributoLibre valorEnumeradoAtributoLibre)
        {
            ValorEnumeradoAtributoLibreDAO valorEnumeradoAtributoLibreDAO =
                ValorEnumeradoAtributoLibreDAO.Parse(valorEnumeradoAtributoLibre);
            // The insert or update sets IdApp on the DAO. It is copied back on the next line so
            // the caller's object knows its local key.
            await InsertOrUpdateAsync(valorEnumeradoAtributoLibreDAO);
            // Without this copy, a second save of the same object would carry no IdApp.
            valorEnumeradoAtributoLibre.IdApp = valorEnumeradoAtributoLibreDAO.IdApp;
        }

        /// <summary>
        /// Guarda el valor enumerado atributo libre que se pasa por parámetros.
        /// </summary>
        /// <param name="valorEnumeradoAtributoLibre">
        ///     valor enumerado atributo libre que se desea guardar.
        /// </param>
        public void Guardar(ValorEnumeradoAtributoLibre valorEnumeradoAtributoLibre)
        {
            ValorEnumeradoAtributoLibreDAO valorEnumeradoAtributoLibreDAO =
                ValorEnumeradoAtributoLibreDAO.Parse(valorEnumeradoAtributoLibre);
            // This is the synchronous twin of GuardarAsync and has the same copy-back rule for
            // IdApp.
            InsertOrUpdate(valorEnumeradoAtributoLibreDAO);
            valorEnumeradoAtributoLibre.IdApp = valorEnumeradoAtributoLibreDAO.IdApp;
        }

        /// <summary>
        /// Elimina el valor enumerado atributo libre que se pasa por parámetros.
        /// </summary>
        /// <param name="valorEnumeradoAtributoLibre">
        ///     valor enumerado atributo libre que se desea eliminar.
        /// </param>
        public async Task EliminarAsync(ValorEnumeradoAtributoLibre valorEnumeradoAtributoLibre)
        {
            ValorEnumeradoAtributoLibreDAO valorEnumeradoAtributoLibreDAO =
                ValorEnumeradoAtributoLibreDAO.Parse(valorEnumeradoAtributoLibre);
            await DeleteAsync(valorEnumeradoAtributoLibreDAO);
            // Clearing IdApp marks the object as no longer stored, so a later save inserts a new
            // row instead of updating the deleted one.
            valorEnumeradoAtributoLibre.IdApp = null;
        }

        /// <summary>
        /// Elimina el valor enumerado atributo libre que se pasa por parámetros.
        /// </summary>
        /// <param name="valorEnumeradoAtributoLibre">
        ///     valor enumerado atributo libre que se desea eliminar.
        /// </param>
        public void Eliminar(ValorEnumeradoAtributoLibre valorEnumeradoAtributoLibre)
        {
            ValorEnumeradoAtributoLibreDAO valorEnumeradoAtributoLibreDAO =
                ValorEnumeradoAtributoLibreDAO.Parse(valorEnumeradoAtributoLibre);
            Delete(valorEnumeradoAtributoLibreDAO);
            // IdApp is cleared for the same reason as in EliminarAsync.
            valorEnumeradoAtributoLibre.IdApp = null;
        }

        /// <summary>
        /// Deletes every row of a data type except those whose id is in idsNoEliminar. A null or
        /// empty list deletes every row of that type. For example, ids {3, 7} produce "AND ((id IS
        /// NULL) OR (id NOT IN (3,7)))".
        /// </summary>
        internal void EliminarPorIdTipoDato(long idTipoDato,
            List<long?> idsNoEliminar)
        {
            string idsString = null;
            if (idsNoEliminar != null)
            {
                // Null entries are skipped, so {3, null} becomes "3".
                idsString = string.Join(",", idsNoEliminar.Where(id => id != null));
            }

            StringBuilder query = new StringBuilder();
            query.Append("DELETE FROM valor_enumerado_atributo_libre");
            query.Append(" WHERE id_tipo_dato = " + UtilidadesPersistencia.LongQuery(idTipoDato));
            if (!string.IsNullOrWhiteSpace(idsString))
            {
                // In SQL, NOT IN never matches a NULL id. This explicit test is what makes rows
                // with no server id get deleted as well.
                query.Append(" AND ((id IS NULL)");
                query.Append(" OR (id NOT IN (" + idsString + ")))");
            }

            EjecutarQuery(query.ToString());
        }

        /// <summary>
        /// Comprueba si el valor enumerado atributo libre existe en la base de datos.
        /// </summary>
        /// <param name="valorEnumeradoAtributoLibre">
        ///     valor enumerado atributo libre que se desea comprobar si existe en la base
        ///     de datos.
        /// </param>
        /// <returns>
        ///     tipo de dato booleano indicando si existe o no en la base de datos el valor
        ///     enumerado atributo libre pasado por parámetros.
        /// </returns>
        public bool Existe(ValorEnumeradoAtributoLibre valorEnumeradoAtributoLibre)
        {
            StringBuilder query = new StringBuilder();
            query.Append("SELECT EXISTS(SELECT 1 FROM valor_enumerado_atributo_libre");
            // The server id is preferred when it is set. Otherwise the local IdApp is used, and
            // the closing parenthesis of EXISTS is appended in each branch.
            if (valorEnumeradoAtributoLibre.Id != null)
            {
                query.Append(
                    " WHERE id = " + UtilidadesPersistencia.LongQuery(valorEnumeradoAtributoLibre.Id) + ")");
            }
            else
            {
                query.Append(" WHERE id_app = " +
                             UtilidadesPersistencia.LongQuery(valorEnumeradoAtributoLibre.IdApp) + ")");
            }

            // SELECT EXISTS returns 0 or 1, and that result is read as a bool.
            return EjecutarQueryEscalar<bool>(query.ToString());
        }

        /// <summary>
        /// Comprueba si el valor enumerado existe en la base de datos.
        /// </summary>
        /// <param name="id">
        ///     identificador del valor enumerado que se desea comprobar si existe en la base
        ///     de datos.
        /// </param>
        /// <returns>
        ///     tipo de dato booleano indicando si existe o no en la base de datos el valor
        ///     enumerado con el id pasado por parámetros.
        /// </returns>
        public bool Existe(long? id)
        {
            StringBuilder query = new StringBuilder();
            query.Append("SELECT EXISTS(SELECT 1 FROM valor_enumerado_atributo_libre");
            query.Append(" WHERE id = " + UtilidadesPersistencia.LongQuery(id) + ")");
            return EjecutarQueryEscalar<bool>(query.ToString());
        }

        /// <summary>
        /// Obtiene el id de la app del valor enumerado con el id indicado.
        /// </summary>
        /// <param name="id">
        ///     identificador del valor enumerado.
        /// </param>
        /// <returns>
        ///     tipo de dato entero con el id de la app del valor enumerado con el id
        ///     indicado.
        /// </returns>
        public long? ObtenerIdApp(long? id)
        {
            StringBuilder query = new StringBuilder();
            query.Append("SELECT id_app");
            query.Append(" FROM valor_enumerado_atributo_libre");
            query.Append(" WHERE id = " + UtilidadesPersistencia.LongQuery(id));
            // The result is null when no row has this id. If ids repeat, the first row returned is
            // used.
            return EjecutarQueryEscalar<long?>(query.ToString());
        }
    }
}
