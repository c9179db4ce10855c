/*
 * Passes a DateTime binding through unchanged. On the way back it rebuilds a DateTime from the
 * chosen day plus a time of day, taken from a TimePicker passed as the parameter or else from the
 * current time.
 */
using Renrotix.Nucleo.Utilidades;
using Microsoft.Maui.Controls;
using System;
using System.Globalization;

namespace Renrotix.Presentacion.Converter
{
    public class DateTimeToDateTimeOffConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null && value is DateTime)
            {
                DateTime dateTime = (DateTime)value;
                return dateTime;
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null && value is DateTime)
            {
                DateTime dateTime = (DateTime)value;
                // The current time of day is the default, and a TimePicker parameter replaces it.
                // For example, a picker set to 14:30 yields the chosen day at 14:30, because Date
                // below drops the incoming time.
                TimeSpan timeSpan = UtilidadesFecha.ObtenerFechaActual().TimeOfDay;

                if (parameter != null && parameter is TimePicker timePicker)
                    timeSpan = timePicker.Time;

                return dateTime.Date.Add(timeSpan);
            }
            return null;
        }
    }
}
