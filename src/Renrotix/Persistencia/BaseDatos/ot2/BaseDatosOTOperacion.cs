using Akavache;
using RenleZa.Nucleo.Modelo.ot2;
using RenleZa.Nucleo.Utilidades;
using RenleZa.Persistencia.ModeloDAO.ot2;
using SQLite;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace RenleZa.Persistencia.BaseDatos.ot2
{
	/// <summary>
	/// Acceso a base de datos local de la tabla ot_operacion.
	/// </summary>
	public class BaseDatosOTOperacion : BaseDatosModeloBase
    {
        public BaseDatosOTOperacion() : base() { }

        /// <summary>
        /// Obtiene el objeto OTOperacion existente en BD con el id solicitado.
        /// </summary>
        /// <param name="idOT">Id de la OT.</param>
        /// <param name="idOTOperacion">Id de la OTOperacion.</param>
        /// <returns>Objeto OTOperacion existente en BD o null si no existe.</returns>
        public async Task<OTOperacion> ObtenerAsync(long idOT, long idOTOperacion)
        {
            StringBuilder consulta = new();
            consulta.Append("SELECT * FROM ot_operacion");
            // The row is identified by the pair of operation id and work order id, so the same
            // operation id can exist under other work orders without matching here.
            consulta.Append(" WHERE id_operacion = " + idOTOperacion);
            consulta.Append(" AND id_ot = " + idOT);
            // Returns null when no row matches, because the lookup result is only converted when
            // present.
            return (await FindByQueryAsync<OTOperacionDAO>(consulta.ToString()))?.ToObject();
        }

        /// <summary>
        /// Guarda o actualiza la operacion informada
        /// </summary>
        /// <param name="otOperacion">Objeto con la operacion a guardar o actualizar.</param>
        public async Task<OTOperacionDAO> GuardarAsync(OTOperacion otOperacion)
        {
            // The DAO is built before the existence check so that both branches write the same
            // converted values and the same object is returned.
            OTOperacionDAO operacionDAO = OTOperacionDAO.Parse(otOperacion);
            // An existing row is changed with an explicit UPDATE of the descriptive columns only,
            // so the key columns and any column not listed keep their stored values.
            if (await ExisteAsync(otOperacion))
            {
                StringBuilder sb = new();
                sb.Append("UPDATE ot_operacion");
                sb.Append(" SET ");
                sb.Append("id_espacio = " + UtilidadesPersistencia.LongQuery(operacionDAO.IdEspacio) + ", ");
                sb.Append("nombre_identificador_espacio = " + UtilidadesPersistencia.StringQuery(operacionDAO.NombreIdentificadorEspacio) + ", ");
                sb.Append("nombre_zona = " + UtilidadesPersistencia.StringQuery(operacionDAO.NombreZona) + ", ");
                sb.Append("id_objeto = " + UtilidadesPersistencia.LongQuery(operacionDAO.IdObjeto) + ", ");
                sb.Append("nombre_objeto = " + UtilidadesPersistencia.StringQuery(operacionDAO.NombreObjeto) + ", ");
                sb.Append("nombre_catalogo = " + UtilidadesPersistencia.StringQuery(operacionDAO.NombreCatalogo) + ", ");
                sb.Append("unidades = " + UtilidadesPersistencia.LongQuery(operacionDAO.Unidades) + ", ");
                sb.Append("id_familia = " + UtilidadesPersistencia.LongQuery(operacionDAO.IdFamilia) + ", ");
                sb.Append("nombre_familia = " + UtilidadesPersistencia.StringQuery(operacionDAO.NombreFamilia) + ", ");
                sb.Append("id_dependencia_funcional = " + UtilidadesPersistencia.LongQuery(operacionDAO.IdDependenciaFuncional) + ", ");
                sb.Append("nombre_dependencia_funcional = " + UtilidadesPersistencia.StringQuery(operacionDAO.NombreDependenciaFuncional));
                // The filter uses the ids of the model rather than the DAO, so both must agree for
                // the update to reach the row that was checked.
                sb.Append(" WHERE id_operacion = " + otOperacion.IdOperacion);
                sb.Append(" AND id_ot = " + otOperacion.IdOt);
                await EjecutarQueryAsync(sb.ToString());
            }
            else
            {
                // Only reached when no row has this operation and work order pair.
                await InsertOrUpdateAsync(operacionDAO);
            }
            return operacionDAO;
        }
        public OTOperacionDAO Guardar(OTOperacion otOperacion)
        {
            // Synchronous twin of GuardarAsync; both must be kept with the same column list so
            // either path stores the same data.
            OTOperacionDAO operacionDAO = OTOperacionDAO.Parse(otOperacion);
            if (Existe(otOperacion))
            {
                StringBuilder sb = new();
                sb.Append("UPDATE ot_operacion");
                sb.Append(" SET ");
                sb.Append("id_espacio = " + UtilidadesPersistencia.LongQuery(operacionDAO.IdEspacio) + ", ");
                sb.Append("nombre_identificador_espacio = " + UtilidadesPersistencia.StringQuery(operacionDAO.NombreIdentificadorEspacio) + ", ");
                sb.Append("nombre_zona = " + UtilidadesPersistencia.StringQuery(operacionDAO.NombreZona) + ", ");
                sb.Append("id_objeto = " + UtilidadesPersistencia.LongQuery(operacionDAO.IdObjeto) + ", ");
                sb.Append("nombre_objeto = " + UtilidadesPersistencia.StringQuery(operacionDAO.NombreObjeto) + ", ");
                sb.Append("nombre_catalogo = " + UtilidadesPersistencia.StringQuery(operacionDAO.NombreCatalogo) + ", ");
                sb.Append("unidades = " + UtilidadesPersistencia.LongQuery(operacionDAO.Unidades) + ", ");
                sb.Append("id_familia = " + UtilidadesPersistencia.LongQuery(operacionDAO.IdFamilia) + ", ");
                sb.Append("nombre_familia = " + UtilidadesPersistencia.StringQuery(operacionDAO.NombreFamilia) + ", ");
                sb.Append("id_dependencia_funcional = " + UtilidadesPersistencia.LongQuery(operacionDAO.IdDependenciaFuncional) + ", ");
                // Last assignment has no trailing comma because the WHERE clause follows directly.
                sb.Append("nombre_dependencia_funcional = " + UtilidadesPersistencia.StringQuery(operacionDAO.NombreDependenciaFuncional));
                sb.Append(" WHERE id_operacion = " + otOperacion.IdOperacion);
                sb.Append(" AND id_ot = " + otOperacion.IdOt);
                EjecutarQuery(sb.ToString());
            }
            else
                InsertOrUpdate(operacionDAO);
            return operacionDAO;
        }

        /// <summary>
        /// Elimina de BD la operacion informada.
        /// </summary>
        /// <param name="idOT">Id de la OT.</param>
        /// <param name="idOTOperacion">Id de la operacion a eliminar.</param>
        public async Task EliminarAsync(long idOT, long idOTOperacion)
        {
            StringBuilder sb = new();
            sb.Append("DELETE FROM ot_operacion");
            // Deleting a missing pair affects no rows and raises nothing from this method.
            sb.Append(" WHERE id_operacion = " + idOTOperacion);
            sb.Append(" AND id_ot = " + idOT);
            await EjecutarQueryAsync(sb.ToString());
        }

        /// <summary>
        /// Elimina de BD la operacion informada.
        /// </summary>
        /// <param name="idOT">Id de la OT.</param>
        /// <param name="idOTOperacion">Id de la operacion a eliminar.</param>
        public void Eliminar(long idOT, long idOTOperacion)
        {
            StringBuilder sb = new();
            sb.Append("DELETE FROM ot_operacion");
            sb.Append(" WHERE id_operacion = " + idOTOperacion);
            sb.Append(" AND id_ot = " + idOT);
            EjecutarQuery(sb.ToString());
        }

        /// <summary>
        /// Elimina de BD todas las operaciones con el id de OT informado.
        /// </summary>
        /// <param name="idOT">Id de la OT seleccionada para eliminar.</param>
        /// <param name="idsNoEliminar">Lista de ids de operaciones que no se deben eliminar.</param>
        public void EliminarDeOT(long idOT, List<long> idsNoEliminar = null)
        {
            // Null or empty exclusion lists both leave this null or blank, which drops the NOT IN
            // filter and deletes every operation of the work order.
            string noEliminar = null;
            if (idsNoEliminar != null)
            {
                // Example: ids 4, 7 and 9 become "4,7,9", which keeps those three operations and
                // deletes the rest of the work order.
                noEliminar = string.Join(",", idsNoEliminar);
            }

            StringBuilder sb = new();
            sb.Append("DELETE FROM ot_operacion");
            sb.Append(" WHERE id_ot = " + idOT);
            // An empty list must not produce "NOT IN ()", which is why the filter is appended only
            // for non-blank text.
            if (!string.IsNullOrWhiteSpace(noEliminar))
            {
                sb.Append(" AND id_operacion NOT IN (" + noEliminar + ")");
            }
            EjecutarQuery(sb.ToString());
        }

        /// <summary>
        /// Comprueba si existe la operacion informada en la BD.
        /// </summary>
        /// <param name="operacion">Objeto con la operacion</param>
        /// <returns>Retorna si existe la operacion en la BD.</returns>
        public async Task<bool> ExisteAsync(OTOperacion operacion)
        {
            StringBuilder sb = new();
            sb.Append("SELECT EXISTS(SELECT 1 FROM ot_operacion");
            sb.Append(" WHERE id_operacion = " + operacion.IdOperacion);
            sb.Append(" AND id_ot = " + operacion.IdOt + ")");
            // EXISTS yields 0 or 1, which is read back as a boolean.
            return await EjecutarQueryEscalarAsync<bool>(sb.ToString());
        }

        /// <summary>
        /// Comprueba si existe la operacion informada en la BD.
        /// </summary>
        /// <param name="operacion">Objeto con la operacion</param>
        /// <returns>Retorna si existe la operacion en la BD.</returns>
        public bool Existe(OTOperacion operacion)
        {
            StringBuilder sb = new();
            sb.Append("SELECT EXISTS(SELECT 1 FROM ot_operacion");
            sb.Append(" WHERE id_operacion = " + operacion.IdOperacion);
            sb.Append(" AND id_ot = " + operacion.IdOt + ")");
            return EjecutarQueryEscalar<bool>(sb.ToString());
        }

        /// <summary>
        /// Obtiene las operaciones asociadas a una OT concreta.
        /// </summary>
        /// <param name="idOT">Id de la OT.</param>
        /// <returns>Listado de operaciones.</returns>
        public List<OTOperacionDAO> ObtenerOperacionesDAO(long? idOT)
        {
	        // Loads the whole table and filters in memory; a null id only matches rows whose work
	        // order id is null.
	        var result = GetAll<OTOperacionDAO>();
	        // Returns null rather than an empty list when the table read itself gives null.
	        return result?.FindAll(operacionDAO => operacionDAO.IdOt == idOT);
        }

        /// <summary>
        /// Obtiene las operaciones asociadas a una OT concreta.
        /// </summary>
        /// <param name="idOT">Id de la OT.</param>
        /// <returns>Listado de operaciones.</returns>
        public List<OTOperacion> ObtenerOperacionesDeOT(long idOT)
        {
            StringBuilder sb = new();
            sb.Append("SELECT * FROM ot_operacion");
            sb.Append(" WHERE id_ot = " + UtilidadesPersistencia.LongQuery(idOT));
            // An empty result gives an empty list, never null.
            return FindByQueryList<OTOperacionDAO>(sb.ToString()).Select(dao => dao.ToObject()).ToList();
        }
    }
}
