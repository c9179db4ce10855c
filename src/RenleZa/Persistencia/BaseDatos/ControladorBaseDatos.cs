/*
 * Prepares the local database when Ajustes.BDActivada is set. InicializarBaseDatos reads the
 * stored version: 0 runs CreacionBaseDatos, which enables write-ahead logging and foreign keys,
 * and a negative value runs ActualizarBaseDatos, which steps the version up one commit at a time.
 * Inicializar starts this on a background task through Task.Run and returns without waiting for
 * it.
 */
using RenleZa.Nucleo;
using RenleZa.Nucleo.Elementos;
using RenleZa.Nucleo.Utilidades;
using RenleZa.Persistencia.ModeloDAO;
using RenleZa.Persistencia.ModeloDAO.AtributosLibres;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace RenleZa.Persistencia.BaseDatos
{
    public class ControladorBaseDatos
    {
        protected async Task InicializarBaseDatosAsync()
        {
            await Task.Run(InicializarBaseDatos);
        }

        public static void Inicializar()
        {
            ControladorBaseDatos cbd = new ControladorBaseDatos();
            cbd.InicializarBaseDatosAsync().ConfigureAwait(true);
        }

        /// <summary>
        /// Inicializa la BD.
        /// </summary>
        public void InicializarBaseDatos()
        {
            if (Ajustes.BDActivada)
            {
                try
                {
                    int versionActualBD = DataBase.GetVersionBaseDatos();

                    // Only 0 and negative versions lead to work; a positive version leaves the
                    // database unchanged.
                    if (versionActualBD == 0)
                    {
                        CreacionBaseDatos();
                    }
                    if (versionActualBD < 0)
                    {
                        ActualizarBaseDatos();
                    }
                } 
                catch (ElneTia)
                {
                    throw;
                }
                catch (Exception e)
                {
                    Log.e("Ha ocurrido un error al inicializar la base de datos.", e);
                    throw new PersistenciaException(e.Message);
                }
            }
        }

        private void ActualizarBaseDatos()
        {
            int versionBD = -1;
            try
            {
                versionBD = DataBase.GetVersionBaseDatos();
                // Each pass raises the version by one and commits it separately; starting from -2,
                // the loop commits -1, then 0, and stops.
                while (versionBD < 0)
                {
                    DataBase.Conexion.BeginTransaction();
                    versionBD++;

                    DataBase.SetVesionBaseDatos(versionBD);
                    Log.i("Base de Datos actualizada a la v" + versionBD + ".");
                    DataBase.Conexion.Commit();
                }
            }
            catch (Exception e)
            {
                // Only the step in progress is rolled back; earlier steps are already committed,
                // and versionBD in the message names the step that failed.
                DataBase.Conexion.Rollback();
                Log.e("Ha ocurrido un error al actualizar la base de datos a la versión " + versionBD + ", rollback.", e);
                throw new PersistenciaException(e.Message);
            }
        }

        private void CreacionBaseDatos()
        {
            DataBase.Conexion.EnableWriteAheadLogging();
            DataBase.Conexion.Execute("PRAGMA foreign_keys = ON");
        }

        public void ActualizarBaseDatosV1()
        {
            // Runs a SQL script located through this class's assembly by the given path.
            DataBase.EjecutarScript(typeof(ControladorBaseDatos).Assembly, "Persistencia/BaseDatos/Migracion/BaseDatosV1/v01/01.script_dll.sql");
        }

        /// <summary>
        /// Elimina el contenido de las tablas necesarias para volver a descargar los datos del login tras
        /// establecer una nueva conexión.
        /// </summary>
        public static void EliminarDatosBDLogin()
        {
            List<Type> listaModelo = new List<Type>();
            DataBase.VaciarContenidoTablas(listaModelo);
        }

    }
}
