using System;
using System.Globalization;
using Microsoft.Maui.Controls;

namespace RenleZa.Presentacion.Converter;

/// <summary>
/// True when the bound value is not null, whatever it holds; an empty string gives true.
/// </summary>
public class IsNotNullConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return value != null;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
