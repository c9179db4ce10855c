/*
 * Classification keys for an OT list, with implicit values from 0 (estado) to 11 (objeto).
 */
namespace RenleZa.Nucleo.Modelo.ot2;

public enum ClasificacionesMisOTS
{
    estado,
    edificioPlanta,
    fecha,
    prioridad,
    grupoTecnicos,
    gama,
    tipoServicio,
    SolicitudTipo,
    familia,
    tipoGama,
    categoriaSolicitud,
    objeto,
}
