using RenleZa.Nucleo;
using RenleZa.Nucleo.Componentes;
using System;
using System.Linq;
using System.Runtime.CompilerServices;

namespace RenleZa.Nucleo.Utilidades
{
    /// <summary>
    /// Clase que administra los permisos del usuario.
    /// </summary>
    public class UtilidadesSeguridad
    {
        #region CONSTANTES
        /// <summary>
        /// Prefijo que ha de preceder al token de autorización para llamadas HTTP en renrotix.
        /// </summary>
        public static string PREFIJO_TOKEN_RENROTIX = "Renrotix ";
        #endregion
        #region SEGURIDAD USUARIO
        /// <summary>
        /// Obtiene el identificador de sesión contenido en el token.
        /// </summary>
        /// <param name="tokenSesion">JWT</param>
        /// <returns>Identificador de sesión.</returns>
        [Obsolete("No usar, se mantiene por retrocompatibilidad. La App no ha de conocer el contenido del token.")]
        public static string ObtenerIdSesionToken(string tokenSesion)
        {
            // The decrypted text is split on single spaces and the session id is the first field,
            // so text with no space comes back whole.
            Encriptador.Desencriptar(tokenSesion, out string valoresToken);
            string resultado = valoresToken.Split(' ')[0];

            return resultado;
        }

        /// <summary>
        /// Obtiene el identificador de usuario contenido en el token.
        /// </summary>
        /// <param name="tokenSesion">JWT</param>
        /// <returns>Identificador de usuario.</returns>
        [Obsolete("No usar, se mantiene por retrocompatibilidad. La App no ha de conocer el contenido del token.")]
        public static string ObtenerIdUsuarioToken(string tokenSesion)
        {
            Encriptador.Desencriptar(tokenSesion, out string valoresToken);
            // The user id is the second field, so decrypted text with fewer than two fields throws
            // IndexOutOfRangeException.
            string resultado = valoresToken.Split(' ')[1];

            return resultado;
        }

        #endregion
        #region PERMISOS USUARIO
        /// <summary>
        /// Obtiene si el usuario dispone de una acción contemplada en la aplicación (Variable global: AccionesUsuario)
        /// </summary>
        /// <returns>Booleano que indica si el usuario tiene permisos.</returns>
        public static bool UsuarioTieneAccion(string nombreAccion)
        {
            // This is an exact match on the names held in Ajustes.AccionesUsuario. Nothing is
            // trimmed or normalized first.
            return Ajustes.AccionesUsuario.Contains(nombreAccion);
        }

        /// <summary>
        /// Obtiene si el usuario dispone de una regla de permisos determinada (Variable global: ReglasUsuario).
        /// </summary>
        /// <returns>Booleano que indica si el usuario tiene permisos.</returns>
        public static bool UsuarioTieneRegla(string nombreRegla)
        {
            // This is an exact match on the names held in Ajustes.ReglasUsuario. Nothing is
            // trimmed or normalized first.
            return Ajustes.ReglasUsuario.Contains(nombreRegla);
        }
        #endregion
        #region VERSIONES
        /// <summary>
        /// Indica si la versión de Renrotix es igual o superior a una dada.
        /// </summary>
        /// <param name="versionActualStr">Versión de Renrotix.</param>
        /// <param name="versionMinimaFuncionalidadStr">Versión mínima necesaria.</param>
        /// <returns>Verdadero, la versión de Renrotix es igual o superior a la dada. Falso en caso contrario.</returns>
        public static bool ComprobarVersionRenrotixMayorIgual(string versionActualStr, string versionMinimaFuncionalidadStr)
        {
            // A blank current version never meets a minimum, so the feature stays off until a
            // version is known.
            if (string.IsNullOrWhiteSpace(versionActualStr))
            {
                return false;
            }

            // Each dot-separated part is compared as an integer, left to right, and missing parts
            // count as zero. For example, "4.2.1" is lower than "4.10.0". Non-digit text makes
            // Convert throw FormatException, and a null minimum throws before the conversion.
            long[] versionActualVersionMinimaFuncionalidad = versionActualStr.Split('.').Select(p => Convert.ToInt64(p)).ToArray();
            long[] versionMinimaFuncionalidad = versionMinimaFuncionalidadStr.Split('.').Select(p => Convert.ToInt64(p)).ToArray();

            for (int i = 0; i < Math.Max(versionActualVersionMinimaFuncionalidad.Length, versionMinimaFuncionalidad.Length); i++)
            {
                long parteActual = i < versionActualVersionMinimaFuncionalidad.Length ? versionActualVersionMinimaFuncionalidad[i] : 0;
                long parteMinima = i < versionMinimaFuncionalidad.Length ? versionMinimaFuncionalidad[i] : 0;
                if (parteActual != parteMinima)
                {
                    return parteActual > parteMinima;
                }
            }

            return true;
        }
        #endregion

        #region RENROTIX FUNCIONALIDADES

        /// <summary>
        /// Indica si el usuario tiene acceso a la funcionalidad de renrotix a la que se redirigirá.
        /// </summary>
        /// <param name="token">Token asociado a la funcionalidad.</param>
        /// <returns>Verdadero cuando el usuario dispone de un token en la lista de tokens disponibles, falso en caso contrario.</returns>
        public static bool UsuarioTieneTokenFuncionalidad(string token)
        {
            // The token must appear exactly as stored in Ajustes.ListaTokenFuncionalidad.
            return Ajustes.ListaTokenFuncionalidad.Contains(token);
        }
        #endregion
    }
}
