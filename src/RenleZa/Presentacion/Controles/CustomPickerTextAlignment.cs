/*
 * Text alignment options for a custom picker, numbered 0 to 2 in declared order.
 */
using System.Runtime.CompilerServices;

namespace RenleZa.Presentacion.Controles;

public enum CustomPickerTextAlignment
{
    Left,
    Center,
    Rigth
}
