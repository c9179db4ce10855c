/*
 * Shows a DateTime's time of day in a time control. On the way back it joins the chosen TimeSpan
 * to a day taken from a DatePicker parameter, or to today.
 */
using RenleZa.Nucleo.Utilidades;
using Microsoft.Maui.Controls;
using System;
using System.Globalization;

namespace RenleZa.Presentacion.Converter
{
    public class DateTimeToTimeSpanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null && value is DateTime)
            {
                var dateTime = (DateTime)value;
                return dateTime.TimeOfDay; 
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null && value is TimeSpan)
            {
                TimeSpan timeSpan = (TimeSpan)value;
                DateTime dateTime = UtilidadesFecha.ObtenerFechaActual();

                // A DatePicker with no date falls back to the current date, so the time is always
                // attached to a real day.
                if (parameter != null && parameter is DatePicker datePicker)
                    dateTime = datePicker.Date ?? dateTime;

                return dateTime.Date.Add(timeSpan);
            }
            return null;
        }
    }
}
