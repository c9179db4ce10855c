/*
 * Data holder for an OT priority, with a helper that maps Renrotix priority icon names to flag
 * icon names.
 */
namespace RenleZa.Nucleo.Modelo.ot2;

public class Prioridad
{
    public long? Id { get; set; }
    public string Nombre { get; set; }
    public string Referencia { get; set; }
    public string Descripcion { get; set; }
    public string Icono { get; set; }
    public long? IdApp { get; set; }

    public bool EnLocal { get { return IdApp != null; } }

    /// <summary>
    /// Matches the four names exactly and case-sensitively, for example prioridad_alta.png gives
    /// icono_bandera_roja.png. Any other name, or null, gives null.
    /// </summary>
    public static string IconoPrioridadDeIconoRenrotix(string nombreIconoRenrotix)
    {
        return nombreIconoRenrotix switch
        {
            "prioridad_alta.png" => "icono_bandera_roja.png",
            "prioridad_media.png" => "icono_bandera_amarilla.png",
            "prioridad_baja.png" => "icono_bandera_verde.png",
            "prioridad_admin.png" => "icono_bandera_azul.png",
            _ => null
        };
    }
}
