using System;
using System.Globalization;
using Microsoft.Maui.Controls;
using RenleZa.Nucleo.Modelo.ot2;

namespace RenleZa.Presentacion.Converter.ot2;

/// <summary>
/// True when the bound classification is the one given as parameter, e.g. to tick the chosen
/// option of the classification list. The parameter is a ClasificacionesMisOTS or its name.
/// </summary>
public class ClasificacionMisOTsConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value is not ClasificacionesMisOTS clasificacion || parameter == null)
            return false;

        if (parameter is ClasificacionesMisOTS opcion)
            return clasificacion == opcion;

        return Enum.TryParse(parameter.ToString(), out ClasificacionesMisOTS opcionTexto) && clasificacion == opcionTexto;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
