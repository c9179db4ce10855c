/*
 * Data holder for a task realization entry with id, name, reference, description and a Correcto
 * flag. EnLocal is true when IdApp is set.
 */
namespace RenleZa.Nucleo.Modelo.ot2;

public class TareaRealizacion
{

    public long? Id { get; set; }
    public string Nombre { get; set; }
    public string Referencia { get; set; }
    public string Descripcion { get; set; }
    public bool Correcto { get; set; }
    public long? IdApp { get; set; }

    public bool EnLocal { get { return IdApp != null; } }
}
