/*
 * Date and time helpers: the current time in the configured zone, the start and end of a day, week
 * or month, day ranges, and string conversions with fixed default patterns.
 */
namespace RenleZa.Nucleo.Utilidades
{
    public static class UtilidadesFecha
    {
        public const string FormatoHoraTimeSpan = @"hh\:mm\:ss";
        public const string FormatoHora = "HH:mm:ss";
        public const string FormatoFechaRenrotix = "dd/MM/yyyy";
        public const string FormatoFechaHoraRenrotix = "dd/MM/yyyy HH:mm:ss";
        public const string FORMATO_FECHA_HORA_BBDD = "yyyy-MM-dd HH:mm:ss";

        public static DateTime ObtenerFechaActual()
        {
            // Converts UTC now into Ajustes.TimeZone rather than reading the device's local clock.
            var fechaUtc = DateTime.UtcNow;
            var tz = Ajustes.TimeZone;
            var fechaActualZona = TimeZoneInfo.ConvertTimeFromUtc(fechaUtc, tz);
            return fechaActualZona;
        }

        public static DateTime InicioDelDia(DateTime dateTime)
        {
            return dateTime.Date;
        }

        public static DateTime FinDelDia(DateTime dateTime)
        {
            // Returns the last tick of the day, 23:59:59.9999999, so inclusive range checks cover
            // the whole day.
            return dateTime.Date.AddDays(1).AddTicks(-1);
        }

        public static DateTime InicioDeSemana(DateTime dateTime)
        {
            // Weeks run Monday to Sunday. A Wednesday steps back two days, a Monday stays as it
            // is, and the time is then cut to midnight.
            for (; dateTime.DayOfWeek != DayOfWeek.Monday; dateTime = dateTime.AddDays(-1)) ;
            return InicioDelDia(dateTime);
        }

        public static DateTime FinDeSemana(DateTime dateTime)
        {
            for (; dateTime.DayOfWeek != DayOfWeek.Sunday; dateTime = dateTime.AddDays(1)) ;
            return FinDelDia(dateTime);
        }

        public static DateTime InicioDeMes(DateTime dateTime)
        {
            return InicioDelDia(new DateTime(dateTime.Date.Year, dateTime.Date.Month, 1));
        }

        public static DateTime FinDeMes(DateTime dateTime)
        {
            // The first of next month minus one tick lands on the month's last day, whatever the
            // month's length. InicioDelDia then cuts it to 00:00 on that day.
            return InicioDelDia(new DateTime(dateTime.Date.Year, dateTime.Date.Month, 1).AddMonths(1).AddTicks(-1));
        }

        public static IEnumerable<DateTime> DiasEntreFechas(DateTime desde, DateTime hasta)
        {
            // Inclusive at both ends with the times dropped, yielding each day at midnight. If
            // hasta is before desde, nothing is yielded. The sequence is evaluated lazily.
            for (var dia = desde.Date; dia.Date <= hasta.Date; dia = dia.AddDays(1))
            {
                yield return dia;
            }
        }

        public static string ConvertirHoraAString(DateTime dateTime, string dateFormat = "HH:mm:ss")
        {
            // The ToString helpers use the current culture, whose separators replace '/' and ':'
            // in the patterns. The parse helpers below use the invariant culture.
            string stringTime = dateTime.ToString(dateFormat);

            return stringTime;
        }

        public static string ConvertirTimeSpanAString(TimeSpan timeSpan, string timeFormat = @"hh\:mm\:ss")
        {
            // hh prints only the hours component, so whole days are dropped: a span of 1 day 2
            // hours prints as 02:00:00.
            string stringTime = timeSpan.ToString(timeFormat);

            return stringTime;
        }

        public static string ConvertirFechaAString(DateTime dateTime, string dateFormat = "dd/MM/yyyy")
        {
            string stringTime = dateTime.ToString(dateFormat);

            return stringTime;
        }

        public static string ConvertirFechaHoraAString(DateTime dateTime, string dateFormat = "dd/MM/yyyy HH:mm:ss")
        {
            string stringTime = dateTime.ToString(dateFormat);

            return stringTime;
        }

        public static DateTime ConvertirStringAHora(string timeSpanString, string dateFormat = "HH:mm:ss")
        {
            // With a time-only pattern, the parsed value carries the current date.
            DateTime time = DateTime.ParseExact(timeSpanString, dateFormat, System.Globalization.CultureInfo.InvariantCulture);

            return time;
        }

        public static TimeSpan ConvertirStringATimeSpan(string timeSpanString, string timeFormat = @"hh\:mm\:ss")
        {
            TimeSpan time = TimeSpan.ParseExact(timeSpanString, timeFormat, System.Globalization.CultureInfo.InvariantCulture);

            return time;
        }

        public static DateTime ConvertirStringAFecha(string dateTimeString, string dateFormat = "dd/MM/yyyy")
        {
            DateTime date = DateTime.ParseExact(dateTimeString, dateFormat, System.Globalization.CultureInfo.InvariantCulture);

            return date;
        }

        public static DateTime ConvertirStringAFechaHora(string dateTimeString, string dateFormat = "dd/MM/yyyy HH:mm:ss")
        {
            DateTime date = DateTime.ParseExact(dateTimeString, dateFormat, System.Globalization.CultureInfo.InvariantCulture);

            return date;
        }

        public static DateTime ConvertirFecha(DateTime fecha, TimeZoneInfo timeZoneOrigen, TimeZoneInfo timeZoneDestino)
        {
            var fechaConvertida = TimeZoneInfo.ConvertTime(fecha, timeZoneOrigen, timeZoneDestino);
            return fechaConvertida;
        }
    }
}
