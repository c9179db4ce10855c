using RenleZa.Nucleo;
using RenleZa.Nucleo.Utilidades;
using RenleZa.Recursos.Diccionario;
using SQLite;
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Reflection;

namespace RenleZa.Persistencia
{
    /// <summary>
    /// Clase que se utiliza para el manejo de la base de datos. Soloporta una conexión a la base de datos.
    /// Si se necesita que soporte mas de una, simplemente hacer un "yield" de la conexión a la que se desee acceder.
    /// La base de datos de carga una única vez cuando se accede por primera vez a ella. 
    /// </summary>
    public static class DataBase
    {
        /// <summary>
        /// Última version de la base de datos registrada.
        /// </summary>
        public const int ULTIMA_VERSION_BASE_DATOS = 0;

        /// <summary>
        /// Opciones de apertura de la base de datos.
        /// </summary>
        private const SQLiteOpenFlags _Flags = SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create | SQLiteOpenFlags.SharedCache;

        /// <summary>
        /// Carpeta de la BD.
        /// </summary>
        static System.Lazy<string> _Path = new System.Lazy<string>(() =>
        {
            // The file name is the application name passed through EliminarCaracteresEspacio plus
            // ".db". The file is kept in PathAppInterno.
            var bdName = $"{UtilidadesTexto.EliminarCaracteresEspacio(Ajustes.NombreAplicacion)}.db";
            return Path.Combine(UtilidadesArchivos.PathAppInterno, bdName);
        });

        /// <summary>
        /// Indica si la BD se ha inicializado.
        /// </summary>
        public static bool _inicializada = false;

        #region Atributos Asíncronos
        /// <summary>
        /// Objeto responsable de bloquear el acceso concurrente.
        /// </summary>
        static readonly object ConexionAsyncLock = new object();

        /// <summary>
        /// Para inicializar la base de datos.
        /// </summary>
        private static readonly System.Lazy<SQLiteAsyncConnection> _lazyInitializerAsync = Ajustes.BDActivada ? new System.Lazy<SQLiteAsyncConnection>(() =>
        {
            // Null when BDActivada is false at type initialization, so the getters check the flag
            // before touching it. Lazy builds each connection at most once. Both connections open
            // the same file with SharedCache.
            return new SQLiteAsyncConnection(_Path.Value, _Flags);
        })
          :
          null
        ;
        #endregion

        #region Atributos Síncronos
        /// <summary>
        /// Objeto responsable de bloquear el acceso concurrente.
        /// </summary>
        static readonly object ConexionLock = new object();



        /// <summary>
        /// Para inicializar la base de datos.
        /// </summary>
        private static readonly System.Lazy<SQLiteConnection> _lazyInitializer = Ajustes.BDActivada ? new System.Lazy<SQLiteConnection>(() =>
        {
            return new SQLiteConnection(_Path.Value, _Flags);
        })
        :
        null
      ;
        #endregion

        /// <summary>
        /// Inicizat la versión de la base de datos.
        /// </summary>
        /// <param name="version"></param>
        public static void SetVesionBaseDatos(int version)
        {
            // The version is written into the SQL text. Being an int, only digits and a minus sign
            // can reach the statement. user_version lives in the file header, so it survives
            // reopening.
            var sql = "PRAGMA user_version = " + version;
            Conexion.Execute(sql);
        }

        /// <summary>
        /// Devuelve la versión de la base de datos.
        /// </summary>
        /// <returns></returns>
        public static int GetVersionBaseDatos()
        {
            // A file that was never versioned returns 0, the same as ULTIMA_VERSION_BASE_DATOS.
            var sql = "PRAGMA user_version";
            return Conexion.ExecuteScalar<int>(sql);
        }

        #region Métodos Asíncronos
        /// <summary>
        /// Conexión con la base de datos de forma asíncrona.
        /// </summary>
        public static SQLiteAsyncConnection ConexionAsync
        {
            get
            {
                // Checked on every access, so a disabled database raises BaseDatosException
                // instead of reaching the null Lazy field.
                if (!Ajustes.BDActivada)
                    throw new BaseDatosException(Traductor.Traducir("baseDatos.error.baseDatosNoActivada"));

                lock (ConexionAsyncLock)
                {
                    return _lazyInitializerAsync.Value;
                }
            }
        }
        #endregion

        #region Métodos Síncronos
        /// <summary>
        /// Conexión con la base de datos.
        /// </summary>
        public static SQLiteConnection Conexion
        {
            get
            {
                if (!Ajustes.BDActivada)
                    throw new BaseDatosException(Traductor.Traducir("baseDatos.error.baseDatosNoActivada"));

                // lock is thread safe
                lock (ConexionLock)
                {
                    return _lazyInitializer.Value;
                }
            }
        }

        /// <summary>
        /// Vacía el contenido de las tablas correspondientes a las clases de acceso a datos DAO.
        /// </summary>
        /// <param name="tiposTablasDAO">List con los tipos de las clases DAO.</param>
        /// <exception name="BaseDatosException">Bse de datos en modo OFFLINE.</exception>
        /// <exception name="BaseDatosException">Error sql.</exception>
        public static void VaciarContenidoTablas(List<Type> tiposTablasDAO)
        {
            // Does nothing when the database is disabled or the list is null or empty.
            if (Ajustes.BDActivada && tiposTablasDAO != null)
            {
                // Tables are emptied one by one with no transaction. A failure leaves the earlier
                // tables already empty.
                foreach (var tipo in tiposTablasDAO)
                {
                    // Each DAO type needs a public const string NOMBRE_TABLA. A missing field
                    // gives null and a BaseDatosException. A static readonly field makes
                    // GetRawConstantValue throw instead.
                    string nombreTabla = (string)tipo.GetField("NOMBRE_TABLA", BindingFlags.Static | BindingFlags.Public)?.GetRawConstantValue();

                    if (string.IsNullOrWhiteSpace(nombreTabla))
                    {
                        Log.e("Ha ocurrido un error al obtener la información de la tabla " + nombreTabla + " en la base de datos.");
                        throw new BaseDatosException("No se ha encontrado el atributo \"NOMBRE_TABLA\" para el tipo " + tipo.Name);
                    }

                    try
                    {
                        // The table name goes into the SQL as is, so it must come from the DAO
                        // constant.
                        Conexion.Execute("DELETE FROM " + nombreTabla);
                    }
                    catch (Exception ex)
                    {
                        Log.e("Ha ocurrido un error al vaciar los datos de la tabla " + nombreTabla + " en la base de datos.", ex);
                        throw new BaseDatosException(ex.Message);
                    }
                }
            }
        }

        /// <summary>
        /// Ejecuta un script que se encuentra en local (carpeta recursos).
        /// </summary>
        /// <param name="assembly">Ensamblado que contiene el script.</param>
        /// <param name="nombreScript">Ruta del script dentro del ensamblado.</param>
        /// <exception name="BaseDatosException">Error al ejecutar el script.</exception>
        public static void EjecutarScript(System.Reflection.Assembly assembly, string nombreScript)
        {
            if (Ajustes.BDActivada)
            {
                // Statements are split only on ';' followed directly by '\n'. A statement ending
                // in ";\r\n" or "; \n" stays joined to the next one.
                var lineas = UtilidadesPersistencia.EliminarComentariosScript(
                    UtilidadesPersistencia.ObtenerScriptLocal(assembly, nombreScript)).Split(new[] { ";\n" },
                    StringSplitOptions.None).Where(s => !string.IsNullOrWhiteSpace(s)).ToArray().Select(instruccion =>
                {

                    // Lines are joined and runs of spaces collapsed, e.g. "CREATE TABLE t\n  (id
                    // INT)" becomes "CREATE TABLE t (id INT)". Spaces inside string literals
                    // collapse too.
                    instruccion = string.Join(" ", instruccion.Split('\n').Where(s => !string.IsNullOrWhiteSpace(s)));
                    instruccion = string.Join(" ", instruccion.Split(' ').Where(s => !string.IsNullOrWhiteSpace(s)));
                    // The split removed the ';', so it is added back. The last statement may
                    // already end with one.
                    if (!instruccion.EndsWith(";")) instruccion += ";";
                    return instruccion.Trim();
                }).ToArray();
                foreach (var instruccion in lineas)
                {
                    if (!string.IsNullOrWhiteSpace(instruccion)) Conexion.Execute(instruccion);
                }
            }
        }
        #endregion
    }
}
