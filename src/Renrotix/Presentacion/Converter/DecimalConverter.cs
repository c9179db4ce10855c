using Microsoft.Maui.Controls;
using System;
using System.Globalization;

namespace RenleZa.Presentacion.Converter
{
    public class DecimalConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return null;

            // Formats with the current thread culture, not the binding's culture.
            return ((double?)value).ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return null;

            // Rewrites the dot as the current culture's decimal separator. The parse uses the current culture, and on success the
            // rewritten string is returned, not the number.
            var strValue = value as string;
            strValue = strValue.Replace(".", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
            if (double.TryParse(strValue, out double resultado))
                return strValue;

            return null;
        }
    }
}
