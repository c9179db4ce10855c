using System;
using System.Globalization;
using RenleZa.Nucleo;
using Microsoft.Maui.Controls;

namespace RenleZa.Presentacion.Converter;

/// <summary>
/// Yes/no attributes are stored as the letters "S" and "N". Only "S" checks the box; any other
/// value, null included, leaves it unchecked. Going back, the box writes "S" or "N".
/// </summary>
public class TagSiNoToBoolConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return Constantes.VALOR_TAG_SI.Equals(value as string);
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return value is bool marcado && marcado ? Constantes.VALOR_TAG_SI : Constantes.VALOR_TAG_NO;
    }
}
