/*
 * Reads and writes EstadoOT objects in the estado_ot table through EstadoOTDAO, following the same
 * pattern as BaseDatosEstadoFinalizacionOT. Lookups by id build SQL with LongQuery and return null
 * when nothing is found. Saves and deletes act on a DAO parsed from the object and then update the
 * object's IdApp. Saving and deleting exist here only in their async forms.
 */
using RenleZa.Nucleo.Modelo.ot2;
using RenleZa.Nucleo.Utilidades;
using RenleZa.Persistencia.ModeloDAO.ot2;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace RenleZa.Persistencia.BaseDatos.ot2{
    public class BaseDatosEstadoOT : BaseDatosModeloBase {
        public BaseDatosEstadoOT() {
        }
        public async Task<EstadoOT> ObtenerConIdAppAsync(long idApp) {
            return (await FindByIdAppAsync<EstadoOTDAO>(idApp))?.ToObject();
        }
        public EstadoOT Obtener(long idEstadoOT) {
            StringBuilder sbQuery = new StringBuilder();
            sbQuery.Append("SELECT * FROM estado_ot");
            sbQuery.Append(" WHERE id = " + UtilidadesPersistencia.LongQuery(idEstadoOT));
            return FindByQuery<EstadoOTDAO>(sbQuery.ToString())?.ToObject();
        }
        public async Task<EstadoOT> ObtenerAsync(long idEstadoOT) {
            StringBuilder sbQuery = new StringBuilder();
            sbQuery.Append("SELECT * FROM estado_ot");
            sbQuery.Append(" WHERE id = " + UtilidadesPersistencia.LongQuery(idEstadoOT));
            return (await FindByQueryAsync<EstadoOTDAO>(sbQuery.ToString()))?.ToObject();
        }
        public async Task<System.Collections.Generic.List<EstadoOT>> ObtenerTodoAsync() {
            return (await GetAllAsync<EstadoOTDAO>()).Select(dao => dao.ToObject()).ToList();
        }
        /// <summary>
        /// After InsertOrUpdateAsync, the DAO's IdApp is copied back so the caller's object carries
        /// the stored row's key.
        /// </summary>
        public async Task<EstadoOTDAO> GuardarAsync(EstadoOT estadoOT) {
            EstadoOTDAO estadoOTDAO = EstadoOTDAO.Parse(estadoOT);
            await InsertOrUpdateAsync(estadoOTDAO);
            estadoOT.IdApp = estadoOTDAO.IdApp;
            return estadoOTDAO;
        }
        /// <summary>
        /// IdApp is set to null once the row is deleted, so the object no longer refers to it.
        /// </summary>
        public async Task EliminarAsync(EstadoOT estadoOT) {
            EstadoOTDAO EstadoOTDAO = EstadoOTDAO.Parse(estadoOT);
            await DeleteAsync(EstadoOTDAO);
            estadoOT.IdApp = null;
        }
        /// <summary>
        /// Returns the id_app stored for the given id through EjecutarQueryEscalar, with the id
        /// formatted by LongQuery.
        /// </summary>
        public long? ObtenerIdApp(long? id) {
            StringBuilder sbQuery = new StringBuilder();
            sbQuery.Append("SELECT id_app");
            sbQuery.Append(" FROM estado_ot");
            sbQuery.Append(" WHERE id = " + UtilidadesPersistencia.LongQuery(id));
            return EjecutarQueryEscalar<long?>(sbQuery.ToString());
        }
    }
}
