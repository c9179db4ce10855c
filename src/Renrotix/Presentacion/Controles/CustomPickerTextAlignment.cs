/*
 * Horizontal text alignment options for a custom picker, with Left as the default zero.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using ObservableObject = CommunityToolkit.Mvvm.ComponentModel.ObservableObject;

namespace Renrotix.Presentacion.Controles;

public enum CustomPickerTextAlignment
{
    Left,
    Center,
    Rigth
}
