/*
 * Works with the server's per-table timestamps to keep the local entity tables current.
 * ObtenerDatosTablas downloads a map of table name to server timestamp and logs how long the
 * download took, and SeTieneQueActualizar uses that map to decide whether one table needs
 * refreshing. The remaining methods hand timestamp clearing and full deletion to BaseDatosEntidad.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using RenleZa.Nucleo.Modelo;
using RenleZa.Nucleo.Utilidades;
using RenleZa.Persistencia.BaseDatos;
using RenleZa.Recursos.Diccionario;
using RenleZa.ServicioWeb.Servicio;
using Newtonsoft.Json.Linq;

namespace RenleZa.Negocio.Servicio
{
    public class ServicioEntidad
    {
        public async Task NulificarTimestamps()
        {
            BaseDatosEntidad baseDatosEntidad = new BaseDatosEntidad();
            await baseDatosEntidad.NulificarTimestamps();
        }
        
        public async Task<Dictionary<string, DateTime>> ObtenerDatosTablas()
        {
            Log.i(msg: "Inicio proceso de descarga de tablas de los catalogos.");

            Stopwatch timer = new Stopwatch();
            timer.Start();
            
            ServicioWebGenericos serviGenericos = new ServicioWebGenericos();
            Dictionary<string, DateTime> datos = await serviGenericos.ObtenerDatosTablas();
            
            timer.Stop();
            Log.i(msg: "El proceso de descarga de tablas de los catalogos ha terminado en " + (timer.Elapsed.TotalSeconds) + "s.");
            return datos;      
        }
        
        public async Task EliminarEntidadesDeLocal()
        {
            BaseDatosEntidad baseDatosEntidad = new BaseDatosEntidad();
            await baseDatosEntidad.EliminarTodoAsync();
        }

        /// <summary>
        /// A table missing from the server map counts as needing an update without consulting the
        /// database, and otherwise the local copy is compared against the server timestamp.
        /// </summary>
        public async Task<bool> SeTieneQueActualizar(string nombreEntidad, Dictionary<string, DateTime> datosTablas)
        {
            BaseDatosEntidad basDatosEntidad = new BaseDatosEntidad();
            bool seTieneQueActualizar = !datosTablas.ContainsKey(nombreEntidad);
            if (!seTieneQueActualizar)
            {
                seTieneQueActualizar = await basDatosEntidad.SeTieneQueActualizar(entidad: nombreEntidad, timestampServidor: datosTablas[nombreEntidad]);
            }

            return seTieneQueActualizar;
        }
    }
}
