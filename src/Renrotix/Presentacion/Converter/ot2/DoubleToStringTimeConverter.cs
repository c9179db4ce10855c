using System;
using System.Globalization;
using Microsoft.Maui.Controls;

namespace RenleZa.Presentacion.Converter.ot2;

/// <summary>
/// A number of minutes shown as hours and minutes, "hh:mm": 75 gives "01:15" and 1500 gives
/// "25:00", since the hours are not folded into days. Null gives an empty text.
/// </summary>
public class DoubleToStringTimeConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value == null)
            return string.Empty;

        double minutos = System.Convert.ToDouble(value, CultureInfo.InvariantCulture);
        long totalMinutos = (long)Math.Round(minutos);
        string signo = totalMinutos < 0 ? "-" : "";
        totalMinutos = Math.Abs(totalMinutos);

        return $"{signo}{totalMinutos / 60:00}:{totalMinutos % 60:00}";
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
