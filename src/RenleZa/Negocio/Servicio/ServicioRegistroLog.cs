/*
 * Records app log entries either in a local table or by sending them straight to the server,
 * depending on Ajustes. Both GuardarRegistroLog overloads give the local database priority. An
 * entry is sent directly only when the database is disabled and EnviarLog is true; otherwise it is
 * dropped. EnviarRegistroLogServidor later uploads everything stored locally and then empties the
 * table.
 */
using RenleZa.Nucleo;
using RenleZa.Nucleo.Elementos;
using RenleZa.Nucleo.Modelo;
using RenleZa.Nucleo.Utilidades;
using RenleZa.Persistencia.BaseDatos;
using RenleZa.ServicioWeb.Servicio;

namespace RenleZa.Negocio.Servicio;

public class ServicioRegistroLog
{
    /// <summary>
    /// Builds the entry from the current date plus the platform, OS and app version taken from the
    /// device and Ajustes.
    /// </summary>
    public async Task GuardarRegistroLog(string motivo, string observaciones, string error = null)
    {
        BaseDatosRegistroLog baseDatosRegistroLog = new BaseDatosRegistroLog();
        ServicioWebRegistroLog servicioWebRegistroLog = new ServicioWebRegistroLog();

        RegistroLog registroLog = new RegistroLog()
        {
            Fecha = UtilidadesFecha.ObtenerFechaActual(),
            Motivo = motivo,
            Observaciones = observaciones,
            Error = error,
            Plataforma = Device.RuntimePlatform,
            SO = Ajustes.VersionDispositivo,
            VersionApp = Ajustes.VersionApp
        };

        // EnviarLog is compared with true, so a null value counts as off; with BDActivada false
        // and EnviarLog null or false, the entry is neither stored nor sent.
        if (Ajustes.BDActivada)
        {
            await baseDatosRegistroLog.GuardarAsync(registroLog);
        }
        else if (Ajustes.EnviarLog == true)
        {
            await servicioWebRegistroLog.EnviarRegistroLog(registroLog).SafeFireAndForget(false);
        }
    }
    
    /// <summary>
    /// Uses the same routing as the other overload for an entry the caller has already built,
    /// storing or sending its fields unchanged.
    /// </summary>
    public async Task GuardarRegistroLog(RegistroLog registroLog)
    {
        BaseDatosRegistroLog baseDatosRegistroLog = new BaseDatosRegistroLog();
        ServicioWebRegistroLog servicioWebRegistroLog = new ServicioWebRegistroLog();
        
        if (Ajustes.BDActivada)
        {
            await baseDatosRegistroLog.GuardarAsync(registroLog);
        }
        else if (Ajustes.EnviarLog== true)
        {
            await servicioWebRegistroLog.EnviarRegistroLog(registroLog).SafeFireAndForget(false);
        }
    }

    public async Task<RegistroLog> ObtenerRegistroLog(long idApp)
    {
        BaseDatosRegistroLog baseDatosRegistroLog = new BaseDatosRegistroLog();
        return await baseDatosRegistroLog.ObtenerConIdAppAsync(idApp);
    }
    
    public async Task<List<RegistroLog>> ObtenerPaginaRegistroLogs(int pagina, int elementosPagina)
    {
        BaseDatosRegistroLog baseDatos = new();
        return await baseDatos.ObtenerListaAsync(pagina, elementosPagina);
    }

    public async Task<int> ObtenerNumeroRegistrosLogs()
    {
        BaseDatosRegistroLog baseDatos = new();
        return await baseDatos.Count();
    }

    public async Task EliminarAnteriores(DateTime fecha)
    {
        BaseDatosRegistroLog baseDatos = new();
        await baseDatos.EliminarAnterioresAsync(fecha);
    }
    
    public async Task EnviarRegistroLogServidor()
    {
        BaseDatosRegistroLog bdRegistroLog = new BaseDatosRegistroLog();
        ServicioWebRegistroLog servicioWebRegistroLog = new ServicioWebRegistroLog();
        
        List<RegistroLog> listaRegistroLog = await bdRegistroLog.ObtenerListaAsync(null, null);
        await servicioWebRegistroLog.EnviarRegistroLog(listaRegistroLog);
        
        // Deletion runs only after the upload completes; if the upload throws, the exception
        // propagates and the local entries are kept.
        await bdRegistroLog.EliminarTodoAsync();
    }
}
