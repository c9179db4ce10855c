/*
 * Turns a string binding into a flag that is true only when it holds visible text; it cannot
 * convert back.
 */
using Microsoft.Maui.Controls;
using System;
using System.Globalization;

namespace RenleZa.Presentacion.Converter
{
    public class IsNotNullOrWhiteSpaceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null, empty and blank strings all give false.
            return !string.IsNullOrWhiteSpace((string)value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
