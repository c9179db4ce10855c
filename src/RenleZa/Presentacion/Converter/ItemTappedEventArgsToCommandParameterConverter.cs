using System;
using System.Globalization;
using Microsoft.Maui.Controls;

namespace RenleZa.Presentacion.Converter;

/// <summary>
/// Turns the arguments of a list's ItemTapped event into the tapped item, so the bound command
/// receives the row's object; anything else gives null.
/// </summary>
public class ItemTappedEventArgsToCommandParameterConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return (value as ItemTappedEventArgs)?.Item;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
