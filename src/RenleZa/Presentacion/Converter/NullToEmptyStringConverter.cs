using System;
using System.Globalization;
using Microsoft.Maui.Controls;

namespace RenleZa.Presentacion.Converter;

/// <summary>
/// Shows a null value as an empty text; any other value as its ToString. Going back, an empty text
/// becomes null again.
/// </summary>
public class NullToEmptyStringConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return value?.ToString() ?? string.Empty;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return string.IsNullOrEmpty(value as string) ? null : value;
    }
}
