/*
 * Brings the local SQLite database up to schema version 12 at startup when Ajustes.BDActivada is
 * set, and can empty the data tables on request. Inicializar starts InicializarBaseDatos on a pool
 * thread. That method reads the stored version, applies the creation settings when the version is
 * 0, and calls ActualizarBaseDatos while the version is below 12. ActualizarBaseDatos runs one
 * numbered step at a time: each step executes embedded SQL scripts in a fixed order inside its own
 * transaction and records the new version before committing. All access goes through the static
 * DataBase helper and its shared Conexion.
 */
using Renrotix.Nucleo;
using Renrotix.Nucleo.Elementos;
using Renrotix.Nucleo.Utilidades;
using Renrotix.Persistencia.ModeloDAO;
using Renrotix.Persistencia.ModeloDAO.AtributosLibres;
using Renrotix.Persistencia.ModeloDAO.ot2;
using System;
using System.Reflection;
using System.Threading.Tasks;

namespace Renrotix.Persistencia.BaseDatos{
    /// <summary>
    /// Holds no state; steps V2 to V12 are virtual, so a subclass can replace individual steps,
    /// while V1 is not.
    /// </summary>
    public class ControladorBaseDatos {
        public static void Inicializar() {
            ControladorBaseDatos controladorBaseDatos = new ControladorBaseDatos();
#pragma warning disable CS4014
            controladorBaseDatos.InicializarBaseDatosAsync().ConfigureAwait(true);
#pragma warning restore CS4014
        }
        /// <summary>
        /// Moves the synchronous InicializarBaseDatos onto a thread-pool thread through Task.Run.
        /// </summary>
        protected async Task InicializarBaseDatosAsync() {
            await Task.Run(InicializarBaseDatos);
        }
        /// <summary>
        /// Does nothing when the database is disabled in Ajustes. A fresh database at version 0
        /// first gets the creation settings; since 0 is also below 12, it then goes through every
        /// step from V1 to V12. A database already at 12 or higher is left as it is.
        /// </summary>
        public void InicializarBaseDatos() {
            if (Ajustes.BDActivada) {
                try {
                    int version = DataBase.GetVersionBaseDatos();
                    if (version == 0) {
                        //Crear la estructura de la base de datos
                        CreacionBaseDatos();
                    }
                    if (version < 12) {
                        ActualizarBaseDatos();
                    }
                } catch (ElneTia) { throw; } catch (Exception e) {
                    // Exceptions of type ElneTia pass through unchanged; any other failure is
                    // logged and rethrown as a PersistenciaException that carries only the
                    // original message.
                    Log.e("Ha ocurrido un error al inicializar la base de datos.", e);
                    throw new PersistenciaException(e.Message);
                }
            }
        }
        /// <summary>
        /// Rereads the stored version and advances one step per pass of the loop. For a stored
        /// version of 9 it runs V10, V11 and V12, each between its own BeginTransaction and Commit,
        /// so steps that already committed stay applied if a later one fails.
        /// </summary>
        private void ActualizarBaseDatos() {
            // Starts at -1 so that the error message still has a value if reading the version
            // itself throws.
            int versionBaseDatos = -1;
            try {
                versionBaseDatos = DataBase.GetVersionBaseDatos();
                while (versionBaseDatos < 12) {
                    //Comenzar la transaccion
                    DataBase.Conexion.BeginTransaction();

                    //Proxima versión
                    versionBaseDatos++;

                    // Each pass dispatches to the single step method whose number was just reached
                    // by the increment.
                    switch (versionBaseDatos) {
                        case 1:
                            ActualizarBaseDatosV1();
                            break;
                        case 2:
                            ActualizarBaseDatosV2();
                            break;
                        case 3:
                            ActualizarBaseDatosV3();
                            break;
                        case 4:
                            ActualizarBaseDatosV4();
                            break;
                        case 5:
                            ActualizarBaseDatosV5();
                            break;
                        case 6:
                            ActualizarBaseDatosV6();
                            break;
                        case 7:
                            ActualizarBaseDatosV7();
                            break;
                        case 8:
                            ActualizarBaseDatosV8();
                            break;
                        case 9:
                            ActualizarBaseDatosV9();
                            break;
                        case 10:
                            ActualizarBaseDatosV10();
                            break;
                        case 11:
                            ActualizarBaseDatosV11();
                            break;
                        case 12:
                            ActualizarBaseDatosV12();
                            break;
                    }

                    // The version is recorded only after the step's scripts ran without throwing,
                    // so a failing script never advances the stored number.
                    DataBase.SetVesionBaseDatos(versionBaseDatos);
                    Log.i("Base de Datos actualizada a la v" + versionBaseDatos + ".");

                    //Finalizar la transaccion
                    DataBase.Conexion.Commit();
                }
            } catch (Exception e) {
                //Hacer rollback de la transaccion
                DataBase.Conexion.Rollback();
                // The logged number is the step that failed, because it was incremented before its
                // scripts ran; rethrowing stops the loop at the first failure.
                Log.e("Ha ocurrido un error al actualizar la base de datos a la versión " + versionBaseDatos + ", rollback.", e);
                throw new PersistenciaException(e.Message);
            }
        }

        private void CreacionBaseDatos() {
            DataBase.Conexion.EnableWriteAheadLogging();
            DataBase.Conexion.Execute("PRAGMA foreign_keys = ON");
        }

        /// <summary>
        /// Scripts are resources of this assembly, found by path and run in the listed order inside
        /// the calling step's transaction: the general script first, then the two ot2 scripts.
        /// </summary>
        public void ActualizarBaseDatosV1() {
            DataBase.EjecutarScript(typeof(ControladorBaseDatos).Assembly, "Persistencia/BaseDatos/Migracion/BaseDatosV1/v01/01.script_dll.sql");
            DataBase.EjecutarScript(typeof(ControladorBaseDatos).Assembly, "Persistencia/BaseDatos/Migracion/ot2/BaseDatosV1/v01/01.script_dll.sql");
            DataBase.EjecutarScript(typeof(ControladorBaseDatos).Assembly, "Persistencia/BaseDatos/Migracion/ot2/BaseDatosV1/v01/02.script_actualizacion.sql");
        }

        /// <summary>
        /// Same pattern, with an extra ot2 sub-step v02 run after v01.
        /// </summary>
        public virtual void ActualizarBaseDatosV2() {
            DataBase.EjecutarScript(typeof(ControladorBaseDatos).Assembly, "Persistencia/BaseDatos/Migracion/BaseDatosV2/v01/01.script_dll.sql");
            DataBase.EjecutarScript(typeof(ControladorBaseDatos).Assembly, "Persistencia/BaseDatos/Migracion/ot2/BaseDatosV2/v01/01.script_dll.sql");
            DataBase.EjecutarScript(typeof(ControladorBaseDatos).Assembly, "Persistencia/BaseDatos/Migracion/ot2/BaseDatosV2/v01/02.script_actualizacion.sql");
            DataBase.EjecutarScript(typeof(ControladorBaseDatos).Assembly, "Persistencia/BaseDatos/Migracion/ot2/BaseDatosV2/v02/01.script_dll.sql");
        }

        /// <summary>
        /// Runs sub-step v01 and then v02; each sub-step runs its general script followed by its
        /// ot2 scripts.
        /// </summary>
        public virtual void ActualizarBaseDatosV3() {
            DataBase.EjecutarScript(typeof(ControladorBaseDatos).Assembly, "Persistencia/BaseDatos/Migracion/BaseDatosV3/v01/01.script_dll.sql");
            DataBase.EjecutarScript(typeof(ControladorBaseDatos).Assembly, "Persistencia/BaseDatos/Migracion/ot2/BaseDatosV3/v01/01.script_dll.sql");
            DataBase.EjecutarScript(typeof(ControladorBaseDatos).Assembly, "Persistencia/BaseDatos/Migracion/ot2/BaseDatosV3/v01/02.script_actualizacion.sql");
            DataBase.EjecutarScript(typeof(ControladorBaseDatos).Assembly, "Persistencia/BaseDatos/Migracion/BaseDatosV3/v02/01.script_dll.sql");
            DataBase.EjecutarScript(typeof(ControladorBaseDatos).Assembly, "Persistencia/BaseDatos/Migracion/ot2/BaseDatosV3/v02/01.script_dll.sql");
            DataBase.EjecutarScript(typeof(ControladorBaseDatos).Assembly, "Persistencia/BaseDatos/Migracion/ot2/BaseDatosV3/v02/02.script_actualizacion.sql");
        }

        /// <summary>
        /// Steps 4 and 6 run only general scripts, while steps 7, 8, 9, 11 and 12 run only ot2
        /// scripts.
        /// </summary>
        public virtual void ActualizarBaseDatosV4() {
            DataBase.EjecutarScript(typeof(ControladorBaseDatos).Assembly, "Persistencia/BaseDatos/Migracion/BaseDatosV4/v01/01.script_dll.sql");
        }

        public virtual void ActualizarBaseDatosV5() {
            DataBase.EjecutarScript(typeof(ControladorBaseDatos).Assembly, "Persistencia/BaseDatos/Migracion/BaseDatosV5/v01/01.script_dll.sql");
            DataBase.EjecutarScript(typeof(ControladorBaseDatos).Assembly, "Persistencia/BaseDatos/Migracion/ot2/BaseDatosV5/v01/01.script_dll.sql");
        }

        public virtual void ActualizarBaseDatosV6() {
            DataBase.EjecutarScript(typeof(ControladorBaseDatos).Assembly, "Persistencia/BaseDatos/Migracion/BaseDatosV6/v01/01.script_dll.sql");
        }

        public virtual void ActualizarBaseDatosV7() {
            DataBase.EjecutarScript(typeof(ControladorBaseDatos).Assembly, "Persistencia/BaseDatos/Migracion/ot2/BaseDatosV7/v01/01.script_dll.sql");
        }

        public virtual void ActualizarBaseDatosV8() {
            DataBase.EjecutarScript(typeof(ControladorBaseDatos).Assembly, "Persistencia/BaseDatos/Migracion/ot2/BaseDatosV8/v01/01.script_dll.sql");
        }

        public virtual void ActualizarBaseDatosV9() {
            DataBase.EjecutarScript(typeof(ControladorBaseDatos).Assembly, "Persistencia/BaseDatos/Migracion/ot2/BaseDatosV9/v01/01.script_dll.sql");
            DataBase.EjecutarScript(typeof(ControladorBaseDatos).Assembly, "Persistencia/BaseDatos/Migracion/ot2/BaseDatosV9/v01/02.script_actualizacion.sql");
        }

        public virtual void ActualizarBaseDatosV10() {
            DataBase.EjecutarScript(typeof(ControladorBaseDatos).Assembly, "Persistencia/BaseDatos/Migracion/BaseDatosV10/v01/01.script_dll.sql");
            DataBase.EjecutarScript(typeof(ControladorBaseDatos).Assembly, "Persistencia/BaseDatos/Migracion/ot2/BaseDatosV10/v01/01.script_dll.sql");
        }

        public virtual void ActualizarBaseDatosV11() {
            DataBase.EjecutarScript(typeof(ControladorBaseDatos).Assembly, "Persistencia/BaseDatos/Migracion/ot2/BaseDatosV11/v01/01.script_dll.sql");
        }

        /// <summary>
        /// This is the last step; going past 12 needs a new step method, a new case in the switch,
        /// and both comparisons against 12 raised.
        /// </summary>
        public virtual void ActualizarBaseDatosV12() {
            DataBase.EjecutarScript(typeof(ControladorBaseDatos).Assembly, "Persistencia/BaseDatos/Migracion/ot2/BaseDatosV12/v01/01.script_dll.sql");
        }

        /// <summary>
        /// Empties the tables of the 22 listed DAO types through VaciarContenidoTablas; tables for
        /// types not listed here, such as EstadoOTDAO, keep their rows.
        /// </summary>
        public static void EliminarDatosBDLogin() {
            DataBase.VaciarContenidoTablas(new System.Collections.Generic.List<Type> {
                typeof(NotificacionDAO),
                typeof(RegistroLogDAO),
                typeof(TipoDocumentoDAO),
                typeof(AtributoLibreDAO),
                typeof(DocumentoDAO),
                typeof(EntidadDAO),
                typeof(TipoHoraDAO),
                typeof(ValorEnumeradoAtributoLibreDAO),
                typeof(OTDAO),
                typeof(OTTareaDAO),
                typeof(OTTrazaDAO),
                typeof(PrioridadDAO),
                typeof(SolicitudTipoDAO),
                typeof(TareaRealizacionDAO),
                typeof(OTDocumentoDAO),
                typeof(OTDocumentoGamaDAO),
                typeof(OTObjetoDAO),
                typeof(OTOperacionDAO),
                typeof(OTRegistroHorasTecnicoDAO),
                typeof(OTMaterialDAO),
                typeof(EstadoFinalizacionOTDAO),
                typeof(OperarioDAO),
            });
        }
    }
}
