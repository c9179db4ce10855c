/*
 * Turns C# values into SQL literals for the local database. Dates and time spans are written as
 * tick counts, which TicksToStringDate turns back into readable dates inside SQLite queries. It
 * also loads embedded SQL scripts and strips their comments while leaving string literals intact.
 * Text helpers compare strings ignoring case and accents, and two date methods shift values
 * between the time zones held in Ajustes.
 */
using RenleZa.Persistencia;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;

namespace RenleZa.Nucleo.Utilidades
{
    public static class UtilidadesPersistencia
    {
        /// <summary>
        /// These patterns are joined into one alternation in EliminarComentariosScript, so text
        /// inside a string literal is matched as a string and never taken for a comment.
        /// </summary>
        private static readonly string blockComments = @"/\*(.*?)\*/";
        private static readonly string lineComments = @"//(.*?)\r?\n";
        private static readonly string strings = @"""((\\[^\n]|[^""\n])*)""";
        private static readonly string verbatimStrings = @"@(""[^""]*"")+";

    public static bool CompararCadenas(string cadena1, string cadena2)
        {
            // Both sides are lowered, trimmed and stripped of accents before the containment test,
            // so Canción against cancion gives true; a null second argument becomes empty and
            // always matches.
            return EscaparAcentos(cadena1?.ToLower()?.Trim()).Contains(EscaparAcentos(cadena2?.ToLower()?.Trim()));
        }

        public static string EscaparAcentos(this string text)
        {
            // FormD splits ó into o plus a combining accent, a NonSpacingMark that the loop drops;
            // null input returns an empty string.
            var normalizedString = text?.Normalize(NormalizationForm.FormD);

            var stringBuilder = new StringBuilder();

            if (normalizedString != null)
            {
                foreach (var c in normalizedString)
                {
                    if (CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark)
                        stringBuilder.Append(c);
                }
            }

            return stringBuilder.ToString();
        }

        public static string TicksToStringDate(string s1, string format = "%Y-%m-%d %H:%M:%S")
        {
            // s1 is inserted as raw SQL, normally a tick column. Dividing by 10^7 gives seconds
            // since year 1, and subtracting 62135596800 moves the origin to 1970, so
            // 621355968000000000 renders as 1970-01-01 00:00:00.
            return "STRFTIME('" + format + "', " + s1 + " / 10000000 - 62135596800, 'unixepoch')";
        }

        public static DateTime? NormalizarFecha(DateTime? fecha)
        {
            // Returns the date untouched when it is null or no server time zone is set;
            // ObtenerFechaLocal makes the same call with the two zones swapped.
            if (fecha != null && Ajustes.TimeZoneServidor != null)
            {
                return UtilidadesFecha.ConvertirFecha((DateTime)fecha, Ajustes.TimeZone, Ajustes.TimeZoneServidor);
            }
            else
            {
                return fecha;
            }
        }

        public static DateTime? ObtenerFechaLocal(DateTime? fecha)
        {
            if (fecha != null && Ajustes.TimeZoneServidor != null)
            {
                return UtilidadesFecha.ConvertirFecha((DateTime)fecha, Ajustes.TimeZoneServidor, Ajustes.TimeZone);
            }
            else
            {
                return fecha;
            }
        }

        public static string ParseListaStringToString(this List<string> listaString)
        {
            return JsonConvert.SerializeObject(listaString);
        }

        public static List<string> ParseStringToListString(this string listaStringStr)
        {
            return JsonConvert.DeserializeObject<List<string>>(listaStringStr);
        }

        public static string StringQuery(string valor)
        {
            if (valor == null)
            {
                return "NULL";
            }
            // Single quotes are doubled, so it's becomes 'it''s', while null yields the unquoted
            // NULL keyword.
            return "'" + valor.Replace("'", "''") + "'";
        }

        public static string LongQuery(long? valor)
        {
            if (valor != null)
            {
                return valor.ToString();
            }
            return "NULL";
        }

        public static string DoubleQuery(double? valor)
        {
            if (valor != null)
            {
                // ToString follows the current culture, so a comma decimal separator is turned
                // into a dot: 1,5 becomes 1.5.
                return valor.ToString().Replace(",", ".");
            }
            return "NULL";
        }

        public static string BoolQuery(bool? valor)
        {
            if (valor != null)
            {
                if (valor == false)
                {
                    return "0";
                }
                return "1";
            }
            return "NULL";
        }

        public static string DateTimeQuery(DateTime? valor)
        {
            if (valor != null)
            {
                // Stored as ticks, the form TicksToStringDate expects; DateTimeKind is not kept.
                return valor.Value.Ticks.ToString();
            }
            return "NULL";
        }

        public static string TimeSpanQuery(TimeSpan? valor)
        {
            if (valor != null)
            {
                return valor.Value.Ticks.ToString();
            }
            return "NULL";
        }

        public static string ObtenerScriptLocal(Assembly assembly, string nombreScript)
        {
            string script = null;

            // Slashes become dots to match embedded resource naming, so sql/crear.sql is looked up
            // as sql.crear.sql.
            var resourceName = UtilidadesGenerales.ObtenerResourceName(assembly, nombreScript.Replace("/", "."));

            if (resourceName == null)
            {
                throw new PersistenciaException("No se ha encontrado el script: " + nombreScript);
            }

            using (var stream = new System.IO.StreamReader(assembly.GetManifestResourceStream(resourceName)))
            {
                script = stream.ReadToEnd();
                script = script.Replace("\r\n", "\n");
            }

            return script;
        }

        public static string EliminarComentariosScript(string script)
        {
            return Regex.Replace(script, blockComments + "|" + lineComments + "|" + strings + "|" + verbatimStrings, me =>
               {
                   // A line comment is replaced by a newline so the statements on either side stay
                   // on separate lines, and block comments vanish. Singleline lets a block comment
                   // span several lines.
                   if (me.Value.StartsWith("/*") || me.Value.StartsWith("//"))
                       return me.Value.StartsWith("//") ? Environment.NewLine : "";
                   // Keep the literal strings
                   return me.Value;
               }, RegexOptions.Singleline);
        }
    }
}
