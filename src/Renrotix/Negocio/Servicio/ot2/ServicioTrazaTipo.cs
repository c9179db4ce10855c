/*
 * Looks up one trace type by id from local storage, with a new database helper on each call.
 */
using RenleZa.Nucleo.Modelo.ot2;
using RenleZa.Persistencia.BaseDatos.ot2;

namespace RenleZa.Negocio.Servicio.ot2;

public class ServicioTrazaTipo
{
    public async Task<TrazaTipo> ObtenerTrazaTipo(long idTrazaTipo)
    {
        BaseDatosTrazaTipo baseDatosTrazaTipo = new BaseDatosTrazaTipo();

        return await baseDatosTrazaTipo.ObtenerAsync(idTrazaTipo);
    }
}
