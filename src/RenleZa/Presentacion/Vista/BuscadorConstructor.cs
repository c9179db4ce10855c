using System.Reflection;

namespace RenleZa.Presentacion.Vista;

/// <summary>
/// Finds the view model constructor for the arguments a page or popup passes on. Looking it up by
/// the arguments' runtime types misses a null argument and a value given to a nullable parameter
/// (a long for a long?), so each parameter is checked against its argument instead.
/// </summary>
internal static class BuscadorConstructor
{
    /// <summary>
    /// The first public constructor with as many parameters as arguments that accepts each of them,
    /// or null when there is none.
    /// </summary>
    public static ConstructorInfo Buscar(Type tipo, object[] parametros)
    {
        parametros ??= new object[] { null };
        return tipo.GetConstructors().FirstOrDefault(constructor =>
        {
            ParameterInfo[] parametrosConstructor = constructor.GetParameters();
            return parametrosConstructor.Length == parametros.Length
                && parametrosConstructor.Select((p, i) => Admite(p.ParameterType, parametros[i])).All(admite => admite);
        });
    }

    /// <summary>
    /// Null fits any reference or nullable parameter; any other value fits a parameter of its type,
    /// a base type or an interface it implements, or the nullable form of its type.
    /// </summary>
    private static bool Admite(Type tipoParametro, object valor)
    {
        if (valor == null)
        {
            return !tipoParametro.IsValueType || Nullable.GetUnderlyingType(tipoParametro) != null;
        }

        Type tipoDestino = Nullable.GetUnderlyingType(tipoParametro) ?? tipoParametro;
        return tipoDestino.IsInstanceOfType(valor);
    }
}
