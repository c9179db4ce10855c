using System;
using System.Globalization;
using RenleZa.Recursos.Diccionario;
using Microsoft.Maui.Controls;

namespace RenleZa.Presentacion.Converter;

/// <summary>
/// Translates a bound dictionary key, as the Traductor markup extension does for fixed keys. A key
/// with no translation is shown as it is; a null key gives an empty text.
/// </summary>
public class TraductorConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return Traductor.Traducir(value?.ToString());
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
