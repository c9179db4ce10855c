/*
 * Start, center or end alignment for an entry's text, numbered 0 to 2.
 */
using Microsoft.Maui.Controls;

namespace RenleZa.Presentacion.Controles
{
    public enum EntryWithoutBordersTextAlignment
    {
        Start,
        Center,
        End
    };
}
