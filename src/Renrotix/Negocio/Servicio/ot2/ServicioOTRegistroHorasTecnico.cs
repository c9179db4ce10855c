/*
 * Business layer over the technician hours records of an OT. Each method builds its own
 * BaseDatosOTRegistrosHorasTecnicos, so calls share no state. The methods fetch the latest record
 * of an OT that has no end date, save a record, delete all records of an OT, and compute the
 * minutes between two clock times.
 */
using RenleZa.Nucleo.Modelo.ot2;
using RenleZa.Persistencia.BaseDatos.ot2;

namespace RenleZa.Negocio.Servicio.ot2;

public class ServicioOTRegistroHorasTecnico
{
    public async Task<OTRegistroHorasTecnico> ObtenerRegistroHorasSinFechaFinDeOT(long? idOt)
    {
        BaseDatosOTRegistrosHorasTecnicos baseDatosOTRegistrosHorasTecnicos = new BaseDatosOTRegistrosHorasTecnicos();
        return await baseDatosOTRegistrosHorasTecnicos.ObtenerUltimoRegistroHorasTecnicoDeOTSinFechaFin(idOt);
    }
    
    public long CalcularDiferenciaHorasEnMinutos(TimeSpan? horaInicio, TimeSpan? horaFin)
    {
        // Seconds are dropped before subtracting, so 08:15:50 to 09:00:10 counts as 09:00 minus
        // 08:15, which is 45 minutes. An end time earlier than the start gives a negative count,
        // and a null argument makes .Value throw.
        TimeSpan horaFinSinSegundos = new TimeSpan(horaFin.Value.Hours, horaFin.Value.Minutes, 0);
        TimeSpan horaInicioSinSegundos = new TimeSpan(horaInicio.Value.Hours, horaInicio.Value.Minutes, 0);
        return (long) horaFinSinSegundos.Subtract(horaInicioSinSegundos).TotalMinutes;
    }

    public async Task<OTRegistroHorasTecnico> GuardarAsync(OTRegistroHorasTecnico OTRegistroHorasTecnico)
    {
        BaseDatosOTRegistrosHorasTecnicos baseDatosOTRegistrosHorasTecnicos = new BaseDatosOTRegistrosHorasTecnicos();
        await baseDatosOTRegistrosHorasTecnicos.GuardarAsync(OTRegistroHorasTecnico);
        return OTRegistroHorasTecnico;
    }

    public async Task EliminarRegistrosDeOT(long idOt)
    {
        BaseDatosOTRegistrosHorasTecnicos baseDatosOTRegistrosHorasTecnicos =
            new BaseDatosOTRegistrosHorasTecnicos();
        await baseDatosOTRegistrosHorasTecnicos.EliminarAsync(idOt);

    }
}
