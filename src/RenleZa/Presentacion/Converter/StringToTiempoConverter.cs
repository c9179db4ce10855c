using System;
using System.Globalization;
using Microsoft.Maui.Controls;
using RenleZa.Nucleo.Utilidades;

namespace RenleZa.Presentacion.Converter;

/// <summary>
/// Time attributes keep their value as "HH:mm" text; the time picker works with a TimeSpan. A
/// blank or unreadable text gives no time (null), and no time is written back as an empty text.
/// </summary>
public class StringToTiempoConverter : IValueConverter
{
    private const string FORMATO_HORA = "HH:mm";

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value is string valor && !string.IsNullOrWhiteSpace(valor))
        {
            // "HH:mm" is the stored form; "HH:mm:ss" is also read so a value with seconds is not
            // lost.
            if (DateTime.TryParseExact(valor.Trim(), new[] { FORMATO_HORA, UtilidadesFecha.FormatoHora }, CultureInfo.InvariantCulture,
                    DateTimeStyles.None, out DateTime hora))
            {
                return (TimeSpan?)hora.TimeOfDay;
            }
        }

        return null;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value is TimeSpan hora)
        {
            return DateTime.Today.Add(hora).ToString(FORMATO_HORA, CultureInfo.InvariantCulture);
        }

        return "";
    }
}
