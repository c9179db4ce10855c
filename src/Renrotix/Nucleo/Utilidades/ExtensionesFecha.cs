namespace RenleZa.Nucleo.Utilidades
{
    /// <summary>
    /// The day, week and month bounds of UtilidadesFecha, callable on a DateTime value
    /// (DateTime.Today.InicioDelDia()).
    /// </summary>
    public static class ExtensionesFecha
    {
        public static DateTime InicioDelDia(this DateTime dateTime)
        {
            return UtilidadesFecha.InicioDelDia(dateTime);
        }

        public static DateTime FinDelDia(this DateTime dateTime)
        {
            return UtilidadesFecha.FinDelDia(dateTime);
        }

        public static DateTime InicioDeSemana(this DateTime dateTime)
        {
            return UtilidadesFecha.InicioDeSemana(dateTime);
        }

        public static DateTime FinDeSemana(this DateTime dateTime)
        {
            return UtilidadesFecha.FinDeSemana(dateTime);
        }

        public static DateTime InicioDeMes(this DateTime dateTime)
        {
            return UtilidadesFecha.InicioDeMes(dateTime);
        }

        public static DateTime FinDeMes(this DateTime dateTime)
        {
            return UtilidadesFecha.FinDeMes(dateTime);
        }
    }
}
