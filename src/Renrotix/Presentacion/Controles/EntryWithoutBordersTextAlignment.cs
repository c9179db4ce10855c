/*
 * Text alignment for the borderless entry, with Start as the default zero.
 */
namespace Renrotix.Presentacion.Controles;

public enum EntryWithoutBordersTextAlignment
{
    Start,
    Center,
    End
}
