/*
 * Builds OT trace entries and stores them locally. GenerarTraza looks up the trace type and the OT
 * state by id through their services and returns an OTTraza that is not yet saved. A caller then
 * hands it to AltaOTTrazaEnLocal to persist it.
 */
using RenleZa.Nucleo.Modelo.ot2;
using RenleZa.Persistencia.BaseDatos.ot2;

namespace RenleZa.Negocio.Servicio.ot2;

public class ServicioOTTraza
{
  public async Task<OTTraza> GenerarTraza(long idOt, long idTrazaTipo, long idEstadoOT, DateTime fechaMovimiento, string subtipo, string observaciones)
  {
    ServicioTrazaTipo servicioTrazaTipo = new ServicioTrazaTipo();
    ServicioEstadoOT servicioEstadoOT = new ServicioEstadoOT();
    TrazaTipo trazaTipo= await servicioTrazaTipo.ObtenerTrazaTipo(idTrazaTipo);
    EstadoOT estadoOT = await servicioEstadoOT.ObtenerEstadoOT(idEstadoOT);
    
    OTTraza traza = new OTTraza()
    {
      IdOT = idOt,
      TrazaTipo = trazaTipo,
      EstadoOT = estadoOT,
      FechaMovimiento = fechaMovimiento,
      FechaEfecto = fechaMovimiento,
      Subtipo = subtipo,
      Observaciones = observaciones
    };

    return traza;
  }
  
  public async Task AltaOTTrazaEnLocal(OTTraza traza)
  {
    BaseDatosOTTraza baseDatosOTTraza = new BaseDatosOTTraza();
    
    await baseDatosOTTraza.GuardarAsync(traza);
  }
}
