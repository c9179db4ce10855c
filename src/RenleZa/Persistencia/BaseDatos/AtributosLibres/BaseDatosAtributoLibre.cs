/*
 * Reads, saves and deletes free attributes (AtributoLibre) in the atributo_libre table by
 * converting them to and from AtributoLibreDAO, and keeps their enumerated values in step through
 * BaseDatosValorEnumeradoAtributoLibre. Saving writes the attribute row first, copies the
 * resulting IdApp back onto the model and then refreshes its enumerated values. Both delete paths
 * require an IdApp. They remove enumerated values only when CountPorTipoDato shows no other
 * attribute shares the data type, then delete the row and clear IdApp. EliminarDeOT loads an OT's
 * attributes through ObtenerIdAppPorEntidadYRegistro and passes each one to Eliminar.
 */
using RenleZa.Nucleo.Modelo.AtributosLibres;
using RenleZa.Nucleo.Utilidades;
using RenleZa.Persistencia.ModeloDAO.AtributosLibres;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace RenleZa.Persistencia.BaseDatos.AtributosLibres
{
    public class BaseDatosAtributoLibre : BaseDatosModeloBase
    {
        /// <summary>
        /// Looks the row up by its app-side key; a missing row yields a null DAO, so the method
        /// returns null instead of throwing.
        /// </summary>
        public async Task<AtributoLibre> ObtenerConIdAppAsync(long idApp)
        {
            AtributoLibreDAO dao = await FindByIdAppAsync<AtributoLibreDAO>(idApp);
            return dao?.ToObject();
        }

        /// <summary>
        /// Looks up by the id column rather than id_app; the number is concatenated into the text,
        /// so 7 gives WHERE id = 7.
        /// </summary>
        public async Task<AtributoLibre> ObtenerAsync(long idAtributoLibre)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("SELECT * FROM atributo_libre");
            sb.Append(" WHERE id = " + idAtributoLibre);

            AtributoLibreDAO dao = await FindByQueryAsync<AtributoLibreDAO>(sb.ToString());
            return dao?.ToObject();
        }

        public void Guardar(AtributoLibre atributoLibre)
        {
            AtributoLibreDAO dao = AtributoLibreDAO.Parse(atributoLibre);
            InsertOrUpdate(dao);

            // Copying back the IdApp left on the DAO by InsertOrUpdate lets the same model be
            // passed later to Eliminar, which rejects models without one.
            atributoLibre.IdApp = dao.IdApp;

            BaseDatosValorEnumeradoAtributoLibre bdVEAL = new BaseDatosValorEnumeradoAtributoLibre();
            // Enumerated values are touched only when there is a data type and a non-empty list;
            // with a null or empty list the stored values stay as they are.
            if (atributoLibre.IdTipoDato != null && atributoLibre.ListaValoresEnumerado != null && atributoLibre.ListaValoresEnumerado.Count > 0)
            {
                // Only values that already have an Id are collected, so new values are left out of
                // the list passed with the data type to EliminarPorIdTipoDato.
                var listaIdsActuales = atributoLibre.ListaValoresEnumerado?.Where(ve => ve.Id != null)?.Select(ve => ve.Id)?.ToList() ?? new List<long?>();
                bdVEAL.EliminarPorIdTipoDato((long)atributoLibre.IdTipoDato, listaIdsActuales);

                // Each value is saved individually, after the deletion call for the data type.
                atributoLibre.ListaValoresEnumerado.ForEach(bdVEAL.Guardar);
            }
        }

        public async Task EliminarAsync(AtributoLibre atributoLibre)
        {
            BaseDatosValorEnumeradoAtributoLibre bdVEAL = new BaseDatosValorEnumeradoAtributoLibre();
            AtributoLibreDAO dao = AtributoLibreDAO.Parse(atributoLibre);

            // Parse takes IdApp from the model, so an attribute that was never saved, or that was
            // already deleted (which clears IdApp), is rejected here.
            if (dao.IdApp == null)
            {
                throw new PersistenciaException("El objeto no tiene un idApp informado.");
            }

            // Enumerated values are only deleted when this attribute is the only one with this data type.
            // A null data type is counted as id 0.
            if (CountPorTipoDato(atributoLibre.IdTipoDato ?? 0) == 1)
            {
                // Blocks until every enumerated-value deletion task has finished, so they all
                // complete before the attribute row itself is deleted.
                Task.WaitAll(atributoLibre.ListaValoresEnumerado.Select(bdVEAL.EliminarAsync).ToArray());
            }
            await DeleteAsync(dao);

            // Clearing IdApp marks the model as no longer stored, so calling a delete method on it
            // again throws at the check above.
            atributoLibre.IdApp = null;
        }

        public void Eliminar(AtributoLibre atributoLibre)
        {
            BaseDatosValorEnumeradoAtributoLibre bdVEAL = new BaseDatosValorEnumeradoAtributoLibre();
            AtributoLibreDAO dao = AtributoLibreDAO.Parse(atributoLibre);

            if (dao.IdApp == null)
            {
                throw new PersistenciaException("El objeto no tiene un idApp informado.");
            }

            // The count includes this attribute itself, so 1 means no other attribute uses the
            // data type and its enumerated values can go.
            if (CountPorTipoDato(atributoLibre.IdTipoDato ?? 0) == 1)
            {
                atributoLibre.ListaValoresEnumerado.ForEach(bdVEAL.Eliminar);
            }
            Delete(dao);

            atributoLibre.IdApp = null;
        }

        /// <summary>
        /// Elimina los atributos libres asociados a la OT indicada, salvo los que tienen un idApp incluido en la lista.
        /// </summary>
        public void EliminarDeOT(long idOT, List<long> idsAppNoEliminar = null)
        {
            // An attribute survives only when the list exists and contains its IdApp; with a null
            // list Contains yields null, != true holds and every OT attribute is deleted. With
            // {5}, IdApp 5 is kept and 6 is deleted.
            ObtenerIdAppPorEntidadYRegistro(idOT, "OT")
                .Where(al => idsAppNoEliminar?.Contains((long)al.IdApp) != true)
                .ToList()
                .ForEach(Eliminar);
        }

        public bool Existe(AtributoLibre atributoLibre)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("SELECT EXISTS(SELECT 1 FROM atributo_libre");
            // Matches by Id when the attribute has one, and otherwise by IdApp.
            if (atributoLibre.Id != null)
            {
                sb.Append(" WHERE id = " + UtilidadesPersistencia.LongQuery(atributoLibre.Id));
            } else
            {
                sb.Append(" WHERE id_app = " + UtilidadesPersistencia.LongQuery(atributoLibre.IdApp));
            }
            sb.Append(")");
            return EjecutarQueryEscalar<bool>(sb.ToString());
        }

        public bool Existe(long? id)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("SELECT EXISTS(SELECT 1 FROM atributo_libre");
            sb.Append(" WHERE id = " + UtilidadesPersistencia.LongQuery(id) + ")");
            return EjecutarQueryEscalar<bool>(sb.ToString());
        }

        /// <summary>
        /// Indica cuantos atributos libres hay por Id de tipo de dato.
        /// Util para las búsquedas de tipos enumerados.
        /// </summary>
        internal int CountPorTipoDato(long idTipoDato)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("SELECT COUNT(1) FROM atributo_libre");
            sb.Append(" WHERE id_tipo_dato = " + UtilidadesPersistencia.LongQuery(idTipoDato));
            // The row being deleted is counted too, which is why both delete methods compare the
            // result with 1.
            return EjecutarQueryEscalar<int>(sb.ToString());
        }

        public long? ObtenerIdApp(long? id)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("SELECT id_app");
            sb.Append(" FROM atributo_libre");
            sb.Append(" WHERE id = " + UtilidadesPersistencia.LongQuery(id));

            return EjecutarQueryEscalar<long?>(sb.ToString());
        }

        /// <summary>
        /// Returns whole attributes (SELECT *), matching both id_registro and nombre_entidad.
        /// </summary>
        public List<AtributoLibre> ObtenerIdAppPorEntidadYRegistro(long idRegistro, string nombreEntidad)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("SELECT * FROM atributo_libre");
            sb.Append(" WHERE id_registro = " + UtilidadesPersistencia.LongQuery(idRegistro));
            sb.Append(" AND nombre_entidad = " + UtilidadesPersistencia.StringQuery(nombreEntidad));

            return FindByQueryList<AtributoLibreDAO>(sb.ToString()).Select(dao => dao.ToObject()).ToList();
        }
    }
}
