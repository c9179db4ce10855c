/*
 * A two-way binding converter that passes a DateTime through unchanged on the way to the view. On
 * the way back it keeps only the date and attaches a time of day. Any value that is not a DateTime
 * becomes null.
 */
using System;
using System.Globalization;
using RenleZa.Nucleo.Utilidades;
using Microsoft.Maui.Controls;

namespace RenleZa.Presentacion.Converter;

public class DateTimeToDateTimeOffConverter : IValueConverter {
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {

        if (value != null && value is DateTime) {
            DateTime dv = (DateTime)value;
            return dv;
        }
        return null;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {

        if (value != null && value is DateTime) {
            DateTime dv = (DateTime)value;

            TimeSpan timeSpan = UtilidadesFecha.ObtenerFechaActual().TimeOfDay;
            if (parameter != null) {

                if (parameter is TimePicker timePicker)
                    timeSpan = timePicker.Time ?? timeSpan;
            }

            // The time of day comes from a TimePicker passed as the converter parameter. If the
            // picker's Time is null or there is no picker, the current time is used. For example,
            // a picked day with a picker at 14:30 yields that day at 14:30.
            return dv.Date.Add(timeSpan);
        }
        return null;
    }
}
