/*
 * Adds an awaitable app-update notice entry point to a class derived from ServicioWebBase; the
 * call completes at once without further work.
 */
using System.Threading.Tasks;
using RenleZa.Nucleo.Utilidades;
using RenleZa.Recursos.Diccionario;
using RenleZa.ServicioWeb.Servicio;

namespace RenleZa.Negocio.Servicio
{
    public class ServicioApp : ServicioWebBase
    {
        #region AVISOS
        public async Task LanzarAvisoActualizarApp()
        {
        }
        #endregion
    }
}
