using System;
using System.Globalization;
using RenleZa.Nucleo.Modelo;
using Microsoft.Maui.Controls;

namespace RenleZa.Presentacion.Converter;

/// <summary>
/// Heading of a level of the service menu: the full path of the parent service ("Limpieza/Oficinas"),
/// or its portal name when it has no path. No parent (the first level) gives an empty heading.
/// </summary>
public class NombreRecursivoServicioConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value is TipoServicio servicio)
        {
            return !string.IsNullOrWhiteSpace(servicio.NombreRecursivo)
                ? servicio.NombreRecursivo
                : servicio.NombrePortal ?? servicio.Nombre ?? string.Empty;
        }

        return string.Empty;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
