using RenleZa.Nucleo.Modelo;
using RenleZa.Nucleo.Utilidades;
using RenleZa.Persistencia.ModeloDAO;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace RenleZa.Persistencia.BaseDatos
{
    /// <summary>
    /// Stores data-type values in the valor_tipo_dato table; it has no paged search, only lookups
    /// by id and bulk operations.
    /// </summary>
    public class BaseDatosValorTipoDato : BaseDatosModeloBase
    {
        public BaseDatosValorTipoDato() : base()
        {
        }

        /// <summary>
        /// Looks up by the local id; returns null when no row matches.
        /// </summary>
        public async Task<ValorTipoDato> ObtenerConIdAppAsync(long idApp)
        {
            ValorTipoDatoDAO dao = await FindByIdAppAsync<ValorTipoDatoDAO>(idApp);
            return dao?.ToObject();
        }

        /// <summary>
        /// Método para obtener un ValorTipoDato por su id
        /// </summary>
        /// <param name="idValorTipoDato">Id del ValorTipoDato a buscar</param>
        /// <returns>ValorTipoDato ValorTipoDato con los datos</returns>
        public async Task<ValorTipoDato> ObtenerAsync(long idValorTipoDato)
        {
            StringBuilder query = new StringBuilder();
            query.Append("SELECT * FROM valor_tipo_dato");
            query.Append(" WHERE id = " + idValorTipoDato.ToString());
            ValorTipoDatoDAO dao = await FindByQueryAsync<ValorTipoDatoDAO>(query.ToString());
            return dao?.ToObject();
        }

        /// <summary>
        /// Método síncrono para obtener un ValorTipoDato por su id
        /// </summary>
        /// <param name="idValorTipoDato">Id del ValorTipoDato a buscar</param>
        /// <returns>ValorTipoDato ValorTipoDato con los datos</returns>
        public ValorTipoDato Obtener(long? idValorTipoDato)
        {
            StringBuilder query = new StringBuilder();
            query.Append("SELECT * FROM valor_tipo_dato");
            // The id is nullable here; LongQuery formats it, so a null id still gives a
            // complete WHERE clause.
            query.Append(" WHERE id = " + UtilidadesPersistencia.LongQuery(idValorTipoDato));
            ValorTipoDatoDAO dao = FindByQuery<ValorTipoDatoDAO>(query.ToString());
            return dao?.ToObject();
        }

        /// <summary>
        /// Método para obtener todos los valores ValorTipoDato
        /// </summary>
        /// <returns>La lista con todos los valores ValorTipoDato</returns>
        public async Task<List<ValorTipoDato>> ObtenerTodoAsync()
        {
            return (await GetAllAsync<ValorTipoDatoDAO>()).Select(dao => dao.ToObject()).ToList();
        }

        public async Task<ValorTipoDatoDAO> GuardarAsync(ValorTipoDato valorTipoDato)
        {
            // The local id produced by the save is copied back to the model after the write.
            ValorTipoDatoDAO valorTipoDatoDAO = ValorTipoDatoDAO.Parse(valorTipoDato);
            await InsertOrUpdateAsync(valorTipoDatoDAO);
            valorTipoDato.IdApp = valorTipoDatoDAO.IdApp;
            return valorTipoDatoDAO;
        }

        public ValorTipoDatoDAO Guardar(ValorTipoDato valorTipoDato)
        {
            ValorTipoDatoDAO valorTipoDatoDAO = ValorTipoDatoDAO.Parse(valorTipoDato);
            InsertOrUpdate(valorTipoDatoDAO);
            valorTipoDato.IdApp = valorTipoDatoDAO.IdApp;
            return valorTipoDatoDAO;
        }

        /// <summary>
        /// Método para guardar todos los valores de la lista
        /// </summary>
        /// <param name="listaValoresTipoDato">Lista de ValorTipoDato</param>
        public void GuardarTodo(List<ValorTipoDato> listaValoresTipoDato)
        {
            // A single transaction covers the loop, so a failure leaves none of the list saved and
            // rethrows.
            DataBase.Conexion.BeginTransaction();
            try
            {
                foreach (ValorTipoDato valorTipoDato in listaValoresTipoDato)
                {
                    Guardar(valorTipoDato);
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

        public async Task GuardarTodoAsync(List<ValorTipoDato> listaValorTipoDatos)
        {
            // Insert-only bulk path; the local ids are not copied back, unlike the single-item
            // save.
            List<ValorTipoDatoDAO> listDAO = listaValorTipoDatos == null ? null : listaValorTipoDatos.Select(ValorTipoDato => ValorTipoDatoDAO.Parse(ValorTipoDato)).ToList();
            await DataBase.ConexionAsync.InsertAllAsync(listDAO, runInTransaction: true);
        }

        public async Task EliminarAsync(ValorTipoDato valorTipoDato)
        {
            ValorTipoDatoDAO dao = ValorTipoDatoDAO.Parse(valorTipoDato);
            await DeleteAsync(dao);
            // The local id is cleared so a later save inserts a fresh row.
            valorTipoDato.IdApp = null;
        }

        /// <summary>
        /// Método para eliminar todos los valores ValorTipoDato
        /// </summary>
        public void EliminarTodo()
        {
            // The delete is wrapped in a transaction; on error it rolls back and rethrows.
            DataBase.Conexion.BeginTransaction();
            try
            {
                DeleteAll<ValorTipoDatoDAO>();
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
            await DeleteAllAsync<ValorTipoDatoDAO>();
        }

        public long? ObtenerIdApp(long? id)
        {
            StringBuilder query = new StringBuilder();
            query.Append("SELECT id_app");
            query.Append(" FROM valor_tipo_dato");
            // LongQuery formats the nullable id; the result is null when no row matches.
            query.Append(" WHERE id = " + UtilidadesPersistencia.LongQuery(id));
            return EjecutarQueryEscalar<long?>(query.ToString());
        }
    }
}
