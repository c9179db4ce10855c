/*
 * Data holder for a technician, with linked user and technician group data. Siglas builds a short
 * label from the user fields.
 */
using RenleZa.Recursos.Diccionario;

namespace RenleZa.Nucleo.Modelo.ot2;

public class Operario
{
    public long? Id { get; set; }
    public string Nombre { get; set; }

    public long? IdUsuario { get; set; }
    public string NombreUsuario { get; set; }
    public string SiglasUsuario { get; set; }
    public string Comentarios { get; set; }

    public long? IdGrupoTecnicos { get; set; }
    public string NombreGrupoTecnicos { get; set; }
    public DateTime? FechaBaja { get; set; }

    /// <summary>
    /// When Ajustes.VersionRenrotix is at least VERSION_RENROTIX_12_6, a blank user name gives the
    /// translated operario.sinUsuario text in angle brackets. Otherwise it returns the user
    /// initials when they are not blank, else the user name. Older versions get null.
    /// </summary>
    public string Siglas
    {
        get
        {
            if (Utilidades.UtilidadesSeguridad.ComprobarVersionRenrotixMayorIgual(Ajustes.VersionRenrotix, Constantes.VERSION_RENROTIX_12_6))
            {
                if (string.IsNullOrWhiteSpace(NombreUsuario)) return "<" + Traductor.Traducir("operario.sinUsuario") + ">";
                if (!string.IsNullOrWhiteSpace(SiglasUsuario)) return SiglasUsuario;
                return NombreUsuario;
            }
            else
            {
                return null;
            }
        }
    }

    public long? IdApp { get; set; }

    public bool EnLocal { get { return IdApp != null; } }

    public Operario()
    {
    }

    public Operario(long id, string nombre)
    {
        Id = id;
        Nombre = nombre;
    }
}
