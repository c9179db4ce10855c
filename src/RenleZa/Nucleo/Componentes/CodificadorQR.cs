using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace RenleZa.Nucleo.Componentes
{
    public class CodificadorQR
    {
        // Patrón QR antiguo (v1.0): (INT,[ENTIDAD]=segun catálogo de entidades|[ID]=ID del elemento|[TOKEN]=iFirmado)
        // Hemos añadido parentesis entorno al = para después extraer lo que està contenido dentro de los parentesis.
        // Se crea un patrón de grupos para capturar ENTIDAD,ID,TOKEN y se considera CAMBIANTES en el futuro
        private const string PATRONQR = @"^\(\[([A-Z]+)\]=([0-9]{7})\|\[TOKEN\]=([A-Z0-9]+)\)";

        /// <summary>
        /// Returns [entity, id] from text shaped like "([ENTIDAD]=ID|...)"; the token is not
        /// extracted.
        /// </summary>
        public static List<string> ValidarYExtraerInformacionCodigoQR(string codigoQR)
        {
            List<string> info = new List<string>();
            // Removes every parenthesis, so index 0 is then the opening bracket of the entity.
            codigoQR = codigoQR.Replace("(", "");
            int i = 0; //mientras encontremos el aparentesis.
            for (; i < codigoQR.Length && codigoQR[i] != '='; i++);
            // Skips the leading bracket and takes everything up to '=', without the closing
            // bracket. Input without '=' or with '=' at index 0 makes Substring throw.
            string entidad = codigoQR.Substring(1, i - 1).TrimEnd(']');
            info.Add(entidad);
            i++; //saltar =
            int inicio = i;
            for (; i < codigoQR.Length && codigoQR[i] != '|'; i++);
            string usuHost = codigoQR.Substring(inicio, i - inicio);
            info.Add(usuHost);
            // Se esta obviando por ahora el TOKEN
            return info;
        }

        /// <summary>
        /// Matches only at the start of the string; any trailing text after the closing parenthesis
        /// is allowed.
        /// </summary>
        public static bool EsQRAntiguo(string codigo)
        {
            Regex r = new Regex(PATRONQR);
            return r.IsMatch(codigo);
        }

        /// <summary>
        /// Callers should check EsQRAntiguo first: on a non-matching code the Captures lookups
        /// throw.
        /// </summary>
        public static Dictionary<string, string> ObtenerQRAntiguo(string codigo)
        {
            Dictionary<string, string> dictionary = new();

            Regex r = new(PATRONQR);
            Match m = r.Match(codigo);
            dictionary.Add("ENTIDAD", m.Groups[1].Captures[0].ToString());
            dictionary.Add("ID", m.Groups[2].Captures[0].ToString());
            dictionary.Add("TOKEN", m.Groups[3].Captures[0].ToString());

            return dictionary;
        }
    }
}
