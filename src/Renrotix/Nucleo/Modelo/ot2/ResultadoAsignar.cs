/*
 * Holds a timestamp and the responsible technician's id and name, plus that technician's user id,
 * user name and initials.
 */
namespace RenleZa.Nucleo.Modelo.ot2;

public class ResultadoAsignar
{
    public DateTime? Timestamp { get; set; }
    public long? IdTecnicoResponsable { get; set; }
    public string NombreTecnicoResponsable { get; set; }
    public long? IdUsuarioTecnicoResponsable { get; set; }
    public string NombreUsuarioTecnicoResponsable { get; set; }
    public string SiglasUsuarioTecnicoResponsable { get; set; }
}
