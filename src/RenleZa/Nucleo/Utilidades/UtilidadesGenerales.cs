/*
 * Helpers that derive a context or method name from reflection or a source path, find a manifest
 * resource by partial name, compare doubles within a tolerance and strip a server prefix from
 * URLs.
 */
using RenleZa.Persistencia;
using System;
using System.Linq;
using System.Reflection;

namespace RenleZa.Nucleo.Utilidades
{
    public class UtilidadesGenerales
    {
        public static string ObtenerContexto(MethodBase method)
        {
            // For a method reflected on a nested type, the enclosing type's name is returned
            // instead.
            if (method.ReflectedType.DeclaringType != null)
            {
                return method.ReflectedType.DeclaringType.Name;
            }
            else
            {
                return method.ReflectedType.Name;
            }
        }

        public static string ObtenerContexto(string sourceFilePath)
        {
            // Takes the last '/'-separated segment up to its first dot: "src/App/Pagina.xaml.cs"
            // gives "Pagina". Backslashes aren't split on, and null gives null.
            var arr = sourceFilePath?.Split('/');
            var arr2 = arr?[arr.Length - 1]?.Split('.');

            return arr2?[0];
        }

        public static string ObtenerMetodo(MethodBase method)
        {
            // When the reflected type is nested, its own name is parsed instead of the method's
            // name.
            string contexto = method.ReflectedType.DeclaringType == null ? method.Name : method.ReflectedType.Name;
            var ll = contexto.IndexOf("<");

            if (ll < 0)
            {
                return contexto;
            }

            // Returns the text between the first '<' and the last '>', so "<Cargar>d__5" gives
            // "Cargar".
            return contexto.Substring(ll + 1, contexto.LastIndexOf(">") - ll - 1);
        }

        public static string ObtenerResourceName(Assembly assembly, string nombreArchivo)
        {
            // Returns the first resource whose name contains the given text, or null if none does.
            var resourceName = assembly.GetManifestResourceNames().FirstOrDefault(resourceNames => resourceNames.Contains(nombreArchivo));

            return resourceName;
        }

        public static bool CompararDoubles(double? num1, double? num2, int precision = -3)
        {
            precision = -Math.Abs(precision);
            var resolucion = Math.Pow(10, precision);

            // Compares absolute values, with null taken as 0, so -2 and 2 match. With precision -3
            // (or 3) the tolerance is 0.001, so 1.0004 against 1.0 differs by 0.0004 and counts as
            // equal.
            var res = Math.Abs(Math.Abs(num1 ?? 0) - Math.Abs(num2 ?? 0)) <= resolucion;

            return res;
        }

        public static string ObtenerIdentificadorServidorDeUrl(string url)
        {
            // A URL without the fixed server prefix comes back unchanged. Otherwise every
            // occurrence of the prefix is removed.
            if (!url.Contains("https://servidor.example/"))
            {
                return url;
            }

            return url.Replace("https://servidor.example/", "");
        }


    }
}
