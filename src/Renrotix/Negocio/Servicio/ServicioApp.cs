/*
 * Defines ServicioApp, a service deriving from ServicioWebBase that exposes the asynchronous
 * operation LanzarAvisoActualizarApp for callers to await.
 */
using Renrotix.Nucleo.Componentes;
using Renrotix.Nucleo.Modelo;
using Renrotix.Nucleo.Red.ot2;
using Renrotix.Persistencia.BaseDatos.General;
using Renrotix.ServicioWeb.Servicio;
using System.Net.Http.Json;
using System.Threading.Tasks;

namespace Renrotix.Negocio.Servicio
{
    public class ServicioApp : ServicioWebBase
    {
        public async Task LanzarAvisoActualizarApp()
        {
        }
    }
}
