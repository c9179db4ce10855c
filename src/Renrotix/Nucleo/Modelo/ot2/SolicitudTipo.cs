/*
 * Data holder for a request type with its request category id and name. EnLocal is true when IdApp
 * is set.
 */
namespace RenleZa.Nucleo.Modelo.ot2;

public class SolicitudTipo
{
    public long? Id { get; set; }
    public string Nombre { get; set; }
    public string Descripcion { get; set; }

    public long? IdCategoriaSolicitudOT { get; set; }
    public string NombreCategoriaSolicitudOT { get; set; }

    public long? IdApp { get; set; }

    public bool EnLocal { get { return IdApp != null; } }
}
