/*
 * Data holder for an OT substate. The two-argument constructor sets only Id and Nombre, so IdApp
 * stays null and EnLocal is false.
 */
namespace RenleZa.Nucleo.Modelo.ot2;

public class OTSubestado
{
    public long? Id { get; set; }
    public string Nombre { get; set; }
    public long? IdApp { get; set; }

    public bool EnLocal { get { return IdApp != null; } }

    public OTSubestado() { }
    public OTSubestado(long id, string nombre)
    {
        Id = id;
        Nombre = nombre;
    }

}
