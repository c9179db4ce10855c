using Renrotix.Nucleo.Modelo;
using Renrotix.Nucleo.Utilidades;
using Renrotix.Persistencia.ModeloDAO;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace Renrotix.Persistencia.BaseDatos
{
    /// <summary>
    /// Stores document types in the documento_tipo table; reads go by server id or by local id, and
    /// bulk writes run inside one transaction on the shared connection.
    /// </summary>
    public class BaseDatosTipoDocumento : BaseDatosModeloBase
    {
        public BaseDatosTipoDocumento() : base()
        {
        }

        /// <summary>
        /// Looks up by the local id assigned on save; returns null when no row matches.
        /// </summary>
        public async Task<TipoDocumento> ObtenerConIdAppAsync(long idApp)
        {
            TipoDocumentoDAO dao = await FindByIdAppAsync<TipoDocumentoDAO>(idApp);
            return dao?.ToObject();
        }

        /// <summary>
        /// Método para obtener un tipo de documento por su id
        /// </summary>
        /// <param name="idTipoDocumento">Id del tipo de documento a buscar</param>
        /// <returns>Objeto tipo documento con los datos</returns>
        public async Task<TipoDocumento> ObtenerAsync(long idTipoDocumento)
        {
            StringBuilder query = new StringBuilder();
            query.Append("SELECT * FROM documento_tipo");
            // The id is a long, so its text form can only be digits and a sign; a missing row
            // gives null rather than an exception.
            query.Append(" WHERE id = " + idTipoDocumento.ToString());
            TipoDocumentoDAO dao = await FindByQueryAsync<TipoDocumentoDAO>(query.ToString());
            return dao?.ToObject();
        }

        /// <summary>
        /// Método síncrono para obtener un tipo de documento por su id
        /// </summary>
        /// <param name="idTipoDocumento">Id del tipo de documento a buscar</param>
        /// <returns>Objeto tipo documento con los datos</returns>
        public TipoDocumento Obtener(long idTipoDocumento)
        {
            StringBuilder query = new StringBuilder();
            query.Append("SELECT * FROM documento_tipo");
            query.Append(" WHERE id = " + idTipoDocumento.ToString());
            TipoDocumentoDAO dao = FindByQuery<TipoDocumentoDAO>(query.ToString());
            return dao?.ToObject();
        }

        /// <summary>
        /// Método para buscar los tipos de documento
        /// </summary>
        /// <param name="pagina">Número de página (primera página es 0)</param>
        /// <param name="numeroElementosPorPagina">Número de elementos que tendrá la página</param>
        /// <param name="nombreBusqueda">Texto a buscar</param>
        public async Task<List<TipoDocumento>> ObtenerAsync(int? pagina, int? numeroElementosPorPagina, string nombreBusqueda)
        {
            // Se busca por su nombre recursivo en el árbol
            StringBuilder query = new StringBuilder();
            query.Append("SELECT * FROM documento_tipo");
            // Paging applies only when there is no search text, so a search scans the whole table
            // and filters in memory; with a null page size or page number no LIMIT or OFFSET
            // is written and every row is read.
            if ((nombreBusqueda == null || nombreBusqueda.Trim().Count() == 0) && pagina.HasValue && numeroElementosPorPagina.HasValue)
            {
                query.Append(" LIMIT " + numeroElementosPorPagina);
                // Pages start at 0: page 2 with 20 per page gives OFFSET 40.
                query.Append(" OFFSET " + (pagina * numeroElementosPorPagina).ToString());
            }

            List<TipoDocumentoDAO> listaDAO = await FindByQueryListAsync<TipoDocumentoDAO>(query.ToString());
            // Rows with an empty recursive name are always dropped, even when no search text is
            // given.
            return listaDAO.Where(dao => !string.IsNullOrWhiteSpace(dao.NombreRecursivo) && UtilidadesPersistencia.CompararCadenas(dao.NombreRecursivo, nombreBusqueda)).Select(dao => dao.ToObject()).ToList();
        }

        /// <summary>
        /// Método para obtener todos los tipos de documento
        /// </summary>
        /// <returns>La lista con todos los tipos de documento</returns>
        public async Task<List<TipoDocumento>> ObtenerTodoAsync()
        {
            return (await GetAllAsync<TipoDocumentoDAO>()).Select(dao => dao.ToObject()).ToList();
        }

        /// <summary>
        /// Copies the local id chosen by the save back onto the model, so a later save updates the
        /// same row.
        /// </summary>
        public async Task<TipoDocumentoDAO> GuardarAsync(TipoDocumento tipoDocumento)
        {
            TipoDocumentoDAO dao = TipoDocumentoDAO.Parse(tipoDocumento);
            await InsertOrUpdateAsync(dao);
            tipoDocumento.IdApp = dao.IdApp;
            return dao;
        }

        public TipoDocumentoDAO Guardar(TipoDocumento tipoDocumento)
        {
            TipoDocumentoDAO dao = TipoDocumentoDAO.Parse(tipoDocumento);
            InsertOrUpdate(dao);
            tipoDocumento.IdApp = dao.IdApp;
            return dao;
        }

        /// <summary>
        /// Método para guardar todos los tipos de documento
        /// </summary>
        /// <param name="listaTiposDocumento">Lista de tipos de documento</param>
        public void GuardarTodo(List<TipoDocumento> listaTiposDocumento)
        {
            // One transaction for the whole list: if any item fails, every save in the list is
            // rolled back and the exception is rethrown.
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
                DataBase.Conexion.Rollback();
                throw;
            }
        }

        public async Task GuardarTodoAsync(List<TipoDocumento> listaTipoDocumentos)
        {
            // Inserts only, with no update and no local id copied back to the models, so calling
            // it with rows already stored may clash with them or duplicate them.
            List<TipoDocumentoDAO> listDAO = listaTipoDocumentos == null ? null : listaTipoDocumentos.Select(TipoDocumento => TipoDocumentoDAO.Parse(TipoDocumento)).ToList();
            await DataBase.ConexionAsync.InsertAllAsync(listDAO, runInTransaction: true);
        }

        public async Task EliminarAsync(TipoDocumento tipoDocumento)
        {
            TipoDocumentoDAO dao = TipoDocumentoDAO.Parse(tipoDocumento);
            await DeleteAsync(dao);
            // The local id is cleared so that saving the same model again inserts a fresh row.
            tipoDocumento.IdApp = null;
        }

        /// <summary>
        /// Método para eliminar todos los tipos de documentos
        /// </summary>
        public void EliminarTodo()
        {
            // The delete runs inside an explicit transaction so that a failure rolls back and
            // rethrows.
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
                throw;
            }
        }

        public async Task EliminarTodoAsync()
        {
            await DeleteAllAsync<TipoDocumentoDAO>();
        }

        public long? ObtenerIdApp(long? id)
        {
            StringBuilder query = new StringBuilder();
            query.Append("SELECT id_app");
            query.Append(" FROM documento_tipo");
            // A null id goes through LongQuery; the result is null when no row matches.
            query.Append(" WHERE id = " + UtilidadesPersistencia.LongQuery(id));
            return EjecutarQueryEscalar<long?>(query.ToString());
        }
    }
}
