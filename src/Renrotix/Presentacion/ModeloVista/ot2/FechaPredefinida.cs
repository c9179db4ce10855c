/*
 * Builds a fixed list of predefined date options, each pairing an integer Id from the constants
 * below with a translated display name.
 */
using RenleZa.Recursos.Diccionario;

namespace RenleZa.Presentacion.ModeloVista.ot2;

public class FechaPredefinida
{
    /// <summary>
    /// Built once, when the type is first used, so each name is translated at that moment; the
    /// defecto entry has a single-space name as a blank choice, and the entries keep Id order 0 to
    /// 4.
    /// </summary>
    public static List<FechaPredefinida> ListaOpcionesFechasPredefinidas = new List<FechaPredefinida>
    {
             new FechaPredefinida
             {
                 Id = defecto,
                 Nombre =" "
             },
             new FechaPredefinida
             {
                 Id = anterior_hoy,
                 Nombre = Traductor.Traducir("opcionesFechasPredefinidas.anteriorHoy")
             },
            new FechaPredefinida
             {
                 Id = hoy,
                 Nombre = Traductor.Traducir("opcionesFechasPredefinidas.hoy")
             },
              new FechaPredefinida
             {
                 Id = semana_actual,
                 Nombre = Traductor.Traducir("opcionesFechasPredefinidas.semanaActual")
             },
              new FechaPredefinida
             {
                 Id = mes_actual,
                 Nombre = Traductor.Traducir("opcionesFechasPredefinidas.mesActual")
             },

    };

    public FechaPredefinida()
    {
    }

    public int Id { get; set; }
    public string Nombre { get; set; }
    public const int defecto = 0;
    public const int anterior_hoy = 1;
    public const int hoy = 2;
    public const int semana_actual = 3;
    public const int mes_actual = 4;
}
