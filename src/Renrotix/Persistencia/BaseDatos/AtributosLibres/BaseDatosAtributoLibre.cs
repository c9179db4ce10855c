using Akavache;
using Renrotix.Nucleo.Modelo.AtributosLibres;
using Renrotix.Nucleo.Utilidades;
using Renrotix.Persistencia.ModeloDAO.AtributosLibres;
using SQLite;
using System.Text;

namespace Renrotix.Persistencia.BaseDatos.AtributosLibres
{
	/// <summary>
	/// Acceso a base de datos local de la tabla atributo_libre.
	/// </summary>
	public class BaseDatosAtributoLibre : BaseDatosModeloBase
	{
		public BaseDatosAtributoLibre() : base() { }

		/// <summary>
		/// Obtiene el objeto AtributoLibre existente en BD con el idApp informado.
		/// </summary>
		/// <param name="idApp">Id de app del AtributoLibre a obtener.</param>
		/// <returns>Objeto AtributoLibre existente en BD o null si no existe.</returns>
		public async Task<AtributoLibre> ObtenerConIdAppAsync(long idApp)
		{
			return (await FindByIdAppAsync<AtributoLibreDAO>(idApp))?.ToObject();
		}

		/// <summary>
		/// Obtiene el objeto AtributoLibre existente en BD con el idLocal informado.
		/// </summary>
		/// <param name="idAtributoLibre">Id de bbdd del AtributoLibre a obtener.</param>
		/// <returns>Objeto AtributoLibre existente en BD o null si no existe.</returns>
		public async Task<AtributoLibre> ObtenerAsync(long idAtributoLibre)
		{
			StringBuilder sb = new();
			sb.Append("SELECT * FROM atributo_libre");
			sb.Append(" WHERE id = " + idAtributoLibre);
			return (await FindByQueryAsync<AtributoLibreDAO>(sb.ToString()))?.ToObject();
		}

		/// <summary>
		/// Guarda o actualiza el AtributoLibre informado
		/// </summary>
		/// <param name="atributoLibre">Objeto AtributoLibre a guardar o actualizar.</param>
		public void Guardar(AtributoLibre atributoLibre)
		{
			AtributoLibreDAO atributoLibreDAO = AtributoLibreDAO.Parse(atributoLibre);
			// After this call the DAO carries the app id, which is copied back so the caller's
			// model can later be found or deleted by it.
			InsertOrUpdate(atributoLibreDAO);
			atributoLibre.IdApp = atributoLibreDAO.IdApp;

			//Guardamos los datos de los hijos
			BaseDatosValorEnumeradoAtributoLibre persistenciaValorEnumerado = new();
			// Child values are only touched when there is a data type and at least one value; an
			// empty or null list leaves existing values of that type unchanged.
			if (atributoLibre.IdTipoDato != null && atributoLibre.ListaValoresEnumerado != null && atributoLibre.ListaValoresEnumerado.Count > 0)
			{
				// Values without an id are new and are left out, so the delete keeps only values
				// still present with an id and the new ones are inserted afterwards.
				List<long?> listaIds = atributoLibre.ListaValoresEnumerado?.Where(ve => ve.Id != null).Select(ve => ve.Id)?.ToList() ?? new List<long?>();
				// Stale values of this data type are removed before saving so the stored set ends
				// up matching the list.
				persistenciaValorEnumerado.EliminarPorIdTipoDato(atributoLibre.IdTipoDato.GetValueOrDefault(), listaIds);
				atributoLibre.ListaValoresEnumerado.ForEach(persistenciaValorEnumerado.Guardar);
			}
		}

		/// <summary>
		/// Elimina de BD el AtributoLibre informado.
		/// </summary>
		/// <param name="atributoLibre">Objeto AtributoLibre a eliminar.</param>
		public async Task EliminarAsync(AtributoLibre atributoLibre)
		{
			BaseDatosValorEnumeradoAtributoLibre persistenciaValorEnumerado = new();
			var atributoLibreDAO = AtributoLibreDAO.Parse(atributoLibre);
			// Deletion needs the app id, so an unsaved attribute is rejected with an exception.
			if (atributoLibreDAO.IdApp == null)
			{
				throw new PersistenciaException("El objeto no tiene un idApp informado.");
			}

			//Elminamos los datos de los hijos
			if (atributoLibre.IdTipoDato != null && CountPorTipoDato(atributoLibre.IdTipoDato.Value) == 1)
			{
				// Blocks until every value delete has finished before the attribute row is
				// deleted.
				Task.WaitAll(atributoLibre.ListaValoresEnumerado.Select(persistenciaValorEnumerado.EliminarAsync).ToArray());
			}
			await DeleteAsync(atributoLibreDAO);
			// Clearing the app id marks the model as no longer stored, so a second delete of it
			// throws.
			atributoLibre.IdApp = null;
		}

		/// <summary>
		/// Elimina de BD el AtributoLibre informado.
		/// </summary>
		/// <param name="atributoLibre">Objeto AtributoLibre a eliminar.</param>
		public void Eliminar(AtributoLibre atributoLibre)
		{
			BaseDatosValorEnumeradoAtributoLibre persistenciaValorEnumerado = new();
			AtributoLibreDAO atributoLibreDAO = AtributoLibreDAO.Parse(atributoLibre);
			if (atributoLibreDAO.IdApp == null)
				throw new PersistenciaException("El objeto no tiene un idApp informado.");

			//Elminamos los datos de los hijos
			if (atributoLibre.IdTipoDato != null && CountPorTipoDato(atributoLibre.IdTipoDato.Value) == 1)
				atributoLibre.ListaValoresEnumerado.ForEach(persistenciaValorEnumerado.Eliminar);
			Delete(atributoLibreDAO);
			atributoLibre.IdApp = null;
		}

		/// <summary>
		/// Elimina de BD todos los AtributoLibre con el id de OT informado.
		/// </summary>
		/// <param name="idOT">Id de la OT seleccionada para eliminar.</param>
		/// <param name="idsAppNoEliminar">Lista de ids de app de atributos libres que no se deben eliminar.</param>
		public void EliminarDeOT(long idOT, List<long> idsAppNoEliminar = null)
        {
			// Requires every stored attribute of the work order to have an app id, because the
			// exclusion check reads IdApp.Value. A null list deletes all attributes linked to the
			// work order.
			ObtenerIdAppPorEntidadYRegistro(idOT, "OT").Where(al => idsAppNoEliminar == null || !idsAppNoEliminar.Contains(al.IdApp.Value)).ToList().ForEach(Eliminar);
        }

		/// <summary>
		/// Comprueba si existe el AtributoLibre informado en la BD.
		/// </summary>
		/// <param name="atributoLibre">Objeto AtributoLibre a comprobar.</param>
		/// <returns>Retorna si existe el AtributoLibre en la BD.</returns>
		public bool Existe(AtributoLibre atributoLibre)
		{
			StringBuilder sb = new();
			sb.Append("SELECT EXISTS(SELECT 1 FROM atributo_libre");

            // The database id takes precedence; the app id is only used for records not yet given
            // one.
            if (atributoLibre.Id != null)
            {
				sb.Append(" WHERE id = " + UtilidadesPersistencia.LongQuery(atributoLibre.Id) + ")");
			}
            else
            {
				sb.Append(" WHERE id_app = " + UtilidadesPersistencia.LongQuery(atributoLibre.IdApp) + ")");
			}
			return EjecutarQueryEscalar<bool>(sb.ToString());
		}

		/// <summary>
		/// Comprueba si existe el AtributoLibre informado en la BD.
		/// </summary>
		/// <param name="id">Id del AtributoLibre a comprobar.</param>
		/// <returns>Retorna si existe el AtributoLibre en la BD.</returns>
		public bool Existe(long? id)
		{
			StringBuilder sb = new();
			sb.Append("SELECT EXISTS(SELECT 1 FROM atributo_libre");
			sb.Append(" WHERE id = " + UtilidadesPersistencia.LongQuery(id) + ")");
			return EjecutarQueryEscalar<bool>(sb.ToString());
		}

		/// <summary>
		/// Cuenta los números de apariciones del tipo de dato indicado en la tabla de atributo libre.
		/// </summary>
		/// <param name="idTipoDato">Id del tipo de dato a contar.</param>
		internal int CountPorTipoDato(long idTipoDato)
        {
            StringBuilder sb = new();
            sb.Append("SELECT COUNT(1) FROM atributo_libre");
            sb.Append(" WHERE id_tipo_dato = " + UtilidadesPersistencia.LongQuery(idTipoDato));
            // Counts rows including the one currently being processed, so a value of 1 means only
            // that attribute uses the type.
            return EjecutarQueryEscalar<int>(sb.ToString());
        }

		/// <summary>
		/// Obtiene el id de app asociado al id de atributo libre.
		/// </summary>
		/// <param name="id">Id del atributo libre.</param>
		public long? ObtenerIdApp(long? id)
        {
			StringBuilder sb = new();
			sb.Append("SELECT id_app");
			sb.Append(" FROM atributo_libre");
			sb.Append(" WHERE id = " + UtilidadesPersistencia.LongQuery(id));
			// Null when no attribute has this id.
			return EjecutarQueryEscalar<long?>(sb.ToString());
		}

		/// <summary>
		/// Obtiene la lista de id de app de Atributos Libre asociada a la entidad y registro indicados.
		/// </summary>
		/// <param name="idRegistro">Id del registro al que está asociada la entidad.</param>
		/// <param name="nombreEntidad">El nombre de la entidad a la que pertenece.</param>
		public List<AtributoLibre> ObtenerIdAppPorEntidadYRegistro(long idRegistro, string nombreEntidad)
        {
			StringBuilder sb = new();
			sb.Append("SELECT * FROM atributo_libre");
			sb.Append(" WHERE id_registro = " + UtilidadesPersistencia.LongQuery(idRegistro));
			sb.Append(" AND nombre_entidad = " + UtilidadesPersistencia.StringQuery(nombreEntidad));
			// The entity name must match exactly as stored, for example "OT" for work orders.
			return FindByQueryList<AtributoLibreDAO>(sb.ToString()).Select(dao => dao.ToObject()).ToList();
		}
	}
}
