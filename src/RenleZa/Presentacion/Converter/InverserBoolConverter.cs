using System;
using System.Globalization;
using Microsoft.Maui.Controls;

namespace RenleZa.Presentacion.Converter;

/// <summary>
/// Gives the opposite of a bool, both ways. A null or non-bool value counts as false, so it gives
/// true.
/// </summary>
public class InverserBoolConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return !(value is bool valor && valor);
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return !(value is bool valor && valor);
    }
}
