/*
 * View-model actions for a work-order card: the comment length limits, the screen-state flags, the
 * bound commands and the lifecycle hooks. Most actions follow the same path. They check
 * preconditions such as mandatory free attributes, a server connection or the
 * one-order-in-execution user rule, then show a loading dialog. Next they read the order from the
 * card with ObtenerOTDeFicha, save pending changes, call ServicioOT, and reload the card and its
 * list row through CargarDatosFichaOTYCelda. The dialog is disposed in finally. When assigning or
 * unassigning fails, the card is reloaded from OldOT. On start and resume, the file paths of the
 * order's documents are rechecked in the background.
 */
using RenleZa.Negocio.Servicio;
using RenleZa.Negocio.Servicio.ot2;
using RenleZa.Nucleo;
using RenleZa.Nucleo.Elementos;
using Modelo = RenleZa.Nucleo.Modelo;
using RenleZa.Nucleo.Utilidades;
using RenleZa.Presentacion.Interfaz.ot2;
using RenleZa.Presentacion.Vista.ot2.FichaOT;
using RenleZa.Recursos.Diccionario;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using RenleZa.Presentacion.Interfaz;
using System.Net.WebSockets;
using Controls.UserDialogs.Maui;
using System.IO;
using RenleZa.Nucleo.Modelo.AtributosLibres;
using RenleZa.ServicioWeb;
using RenleZa.Presentacion.Vista.ot2;
using System.Reactive.Disposables;
using System.Web;
using System.Net.NetworkInformation;
using RenleZa.Nucleo.Modelo.ot2;
using Microsoft.Maui.Controls.Shapes;
using SkiaSharp;

namespace RenleZa.Presentacion.ModeloVista.ot2
{
    public partial class FichaOTModeloVista : BaseModeloVista
    {

        //Caracteres máximos
        public int MaximoCaracteresComentariosGestor { get; set; } = 2000;
        /// <summary>
        /// Each comment limit defaults to 2000 characters and can be changed through its setter.
        /// </summary>
        public int MaximoCaracteresComentariosResponsable { get; set; } = 2000;

        public int MaximoCaracteresComentarios { get; set; } = 2000;

        private bool _MostrarCargando = true;
        /// <summary>
        /// Nullable flags start as false rather than null.
        /// </summary>
        private bool? _MasDeUnObjeto = false;
        private bool? _MasDeUnMaterial = false;


        private bool _ActivarSeleccionableAsignarTecnicoOTBasico = true;


        private bool _ActivarSeleccionableAsignarTecnicoOTAvanzado = true;

        //---------- Lista de elementos OT -----//
        public IAsyncCommand<OTOperacion> CommandAbrirPopupOperacion => new AsyncCommand<OTOperacion>(AbrirPopupFichaOperacion);

        /// <summary>
        /// Expression-bodied command properties build a new command object every time they are
        /// read, so no command keeps state between reads.
        /// </summary>
        public IAsyncCommand CommandLeerQR => new AsyncCommand(LeerQR);





        /// <summary>
        /// Adding and viewing a material both go through AbrirPopupMaterial: adding passes no
        /// material, and viewing passes the InterfazMaterial from the command parameter.
        /// </summary>
        public ICommand CommandAbrirPopupAnadirMaterial => new Command(() => AbrirPopupMaterial());

        public ICommand CommandAbrirPopupMaterialVisualizacion => new Command<InterfazMaterial>((iMaterial) => AbrirPopupMaterial(iMaterial));

        public ICommand CommandMostrarMensajePendienteValidar => new Command(() => MensajePendienteValidar());

        public ICommand CommandMostrarMensajeValidacionIncorrecta => new Command(() => MostrarMensajeValidacionIncorrecta());


        //----------Ficheros-----------------//

        InterfazClasificacionDocumento ListaDocumentos = new InterfazClasificacionDocumento(Traductor.Traducir("fichaOT.documentos.documentos"), new List<InterfazDocumento>());

        /// <summary>
        /// The three order document groups split files into documents, images and other files, each
        /// titled with a translated label and starting with an empty list.
        /// </summary>
        InterfazClasificacionDocumento ListaImagenes = new InterfazClasificacionDocumento(Traductor.Traducir("fichaOT.documentos.imagenes"), new List<InterfazDocumento>());

        InterfazClasificacionDocumento ListaOtrosArchivos = new InterfazClasificacionDocumento(Traductor.Traducir("fichaOT.documentos.otros"), new List<InterfazDocumento>());

        /// <summary>
        /// Starts as true, matching the empty lists above.
        /// </summary>
        private bool _DocumentosVacio = true;

        /// <summary>
        /// The "Gama" groups reuse the same three translated titles but are separate lists, and
        /// ComprobarImagenesLocal does not walk them.
        /// </summary>
        InterfazClasificacionDocumento ListaDocumentosGama = new InterfazClasificacionDocumento(Traductor.Traducir("fichaOT.documentos.documentos"), new List<InterfazDocumento>());

        InterfazClasificacionDocumento ListaImagenesGama = new InterfazClasificacionDocumento(Traductor.Traducir("fichaOT.documentos.imagenes"), new List<InterfazDocumento>());

        InterfazClasificacionDocumento ListaOtrosArchivosGama = new InterfazClasificacionDocumento(Traductor.Traducir("fichaOT.documentos.otros"), new List<InterfazDocumento>());


        private bool _DocumentosGamaVacio = true; 

        //------FIN FICHEROS---------//

        //Eliminar cosas de la lista
        public ICommand CommandEliminarObjeto => new Command<Modelo.Objeto>((objeto) => EliminarObjeto(objeto));
        public ICommand CommandEliminarMaterial => new Command<InterfazMaterial>((iMaterial) => EliminarMaterial(iMaterial));



        //------ Asociar objeto ---------- 
        public IAsyncCommand CommandAbrirSelectorTecnico => new AsyncCommand(AbrirSelectorTecnico);

        public ICommand CommandAbrirSelectorInmueble => new Command(AbrirSelectorInmueble);

        public ICommand CommandAbrirSelectorFamilia => new Command(AbrirSelectorFamilia);

        public ICommand CommandEliminarFamilia => new Command(EliminarFamilia);

        public ICommand CommandAbrirSelectorTipoServicio => new Command(AbrirSelectorTipoServicio);

        public ICommand CommandEliminarTipoServicio => new Command(EliminarTipoServicio);

        public ICommand CommandAbrirSelectorZona => new Command(AbrirSelectorZona);

        public ICommand CommandEliminarZona => new Command(EliminarZona);

        private bool? _MotivoParadaObligatorio = false;

        private bool? _ZonaObligatoriaFinCerrarCumpl = false;

        private bool? _ZonaObligatoria = false;

        private bool? _TipoServicioObligatorio = false;

        private bool? _ComentarioTecnicosObligatorio = false;


        //------FIN - Asociar objeto ------ 


        // ------ BOTONERA Principal (Parte inferior de la pantalla) -----//

        private bool _MostrarCamposOTNoRutinariaOProgramada = true;

        private bool _MostrarBotonCrearOtNoProgramada = true;

        private bool _MostrarBotonCerrarOtOnline = true;

        private bool _MostrarCampoMotivoParada = true;

        // ------- FIN - BOTONERA Principal (Parte inferior de la pantalla) -----//


        private bool? _AsociarObjetoObligatorio = false;

        public FichaOTModeloVista(InterfazOT interfazOT)
        {
            InterfazOT = interfazOT;
            EnLocal = interfazOT.EnLocal;
            // The "{0:#,#}" format groups thousands with the current culture's separator, so an Id
            // of 12345 shows as "12,345" or "12.345". An Id of 0 or null leaves only the title and
            // a trailing space.
            TituloFicha = Traductor.Traducir("fichaOT.titulo") + " " + String.Format("{0:#,#}", interfazOT.Id);
        }



        public override async Task LoadDataAsync()
        {
            // Loading is delegated entirely to CargarOTAsync, run with the view's cancellation
            // token.
            await CargarOTAsync().CheckFire(VistaCancellationToken);
        }

        public override void OnStart()
        {
            base.OnStart();
            // Not awaited, so the page starts while the file checks run in the background.
            ComprobarImagenesLocal().SafeFireAndForget(false);
        }

        public override void OnResume()
        {
            base.OnResume();
            // Repeated on resume because files may have been removed while the app was in the
            // background.
            ComprobarImagenesLocal().SafeFireAndForget(false);
        }

        /// <summary>
        /// Metodo que comprueba si las imagenes cargadas desde local están guardadas en el directorio correspondiente.
        /// </summary>
        /// <returns></returns>
        private async Task ComprobarImagenesLocal()
        {
            // For each document whose stored path no longer points to an existing file,
            // ActualizarPath is called with null. PropertyChanged for Imagen is raised for every
            // document either way, so bound images refresh even when the path is unchanged.
            foreach (InterfazDocumento iDocumento in ListaDocumentos)
            {
                if (!File.Exists(iDocumento.GetDocumento().Path))
                {
                    await ServicioDocumento.ActualizarPath(iDocumento.GetDocumento(), null);
                }
                iDocumento.OnPropertyChanged(nameof(InterfazDocumento.Imagen));
            }
            foreach (InterfazDocumento iDocumento in ListaImagenes)
            {
                if (!File.Exists(iDocumento.GetDocumento().Path))
                {
                    await ServicioDocumento.ActualizarPath(iDocumento.GetDocumento(), null);
                }
                iDocumento.OnPropertyChanged(nameof(InterfazDocumento.Imagen));
            }
            foreach (InterfazDocumento iDocumento in ListaOtrosArchivos)
            {
                if (!File.Exists(iDocumento.GetDocumento().Path))
                {
                    await ServicioDocumento.ActualizarPath(iDocumento.GetDocumento(), null);
                }
                iDocumento.OnPropertyChanged(nameof(InterfazDocumento.Imagen));
            }
        }

        private async Task GuardarOT()
        {
            // A false result means a mandatory free attribute is blank, and the user has already
            // been notified, so nothing is saved and no dialog is shown.
            if (!ComprobarCamposObligatoriosVacios())
            {
                return;
            }

            IHudDialog dialog = UserDialogs.Instance.Loading(Traductor.Traducir("fichaOT.guardando"));

            try
            {
                OT ot = await ObtenerOTDeFicha();
                ot = await GuardarOTYCargarDatosFichaOTYCelda(ot);
            }
            catch (ElneTia exception)
            {
                await TratarExcepcionAsync(exception, "Error al guardar la ficha de la OT.");
            }
            catch (Exception exception)
            {
                await TratarExcepcionAsync(exception, "Error al guardar la ficha de la OT.", Traductor.Traducir("fichaOT.error.guardarDatos"));
            }
            finally
            {
                dialog.Dispose();
            }
        }

        /// <summary>
        /// Returns true when the card may continue, despite the name. A null attribute list passes.
        /// At the first mandatory attribute whose value is null, empty or only whitespace, it
        /// notifies, shows a toast, switches tab and returns false, so later blank attributes are
        /// not reported.
        /// </summary>
        private bool ComprobarCamposObligatoriosVacios()
        {
            if (AtributosLibres != null)
            {
                foreach (AtributoLibre atributoActual in this.AtributosLibres)
                {
                    if (atributoActual.CampoObligatorio() && String.IsNullOrWhiteSpace(atributoActual.Valor))
                    {
                        UtilidadesPresentacion.NotificarCamposObligatorios(this);
                        UtilidadesDialogos.Toast(Traductor.Traducir("fichaOT.atributoLibreObligatorioNoInformado"));
                        // An attribute with a tab name sends the card to tab index 0; one without
                        // a tab name sends it to tab index 8.
                        if (!String.IsNullOrWhiteSpace(atributoActual.NombreSolapa))
                        {
                            SolapaSeleccionada = 0;
                        }
                        else
                        {
                            SolapaSeleccionada = 8;
                        }
                        return false;
                    }
                }
            }
            return true;
        }

        private async Task SubirOT()
        {
            ServicioOT servicioOT = new ServicioOT();
            // The mandatory-field check runs before the connection check, so no server call is
            // made while fields are incomplete.
            if (!ComprobarCamposObligatoriosVacios())
            {
                return;
            }
            else if (!await UtilidadesServicioWeb.HayConexionServidor())
            {
                UtilidadesDialogos.Toast(Traductor.Traducir("serviciosWeb.error.noConexion"));
                return;
            }

            IHudDialog dialog = UserDialogs.Instance.Loading(Traductor.Traducir("fichaOT.subiendo"), maskType: MaskType.Black);
            // The order is declared outside the try so the error branch can mark and save it.
            OT ot = null;
            try
            {
                ot = await ObtenerOTDeFicha();
                ot = await SubirOTYCargarDatosFichaOTYCelda(ot);
            }
            catch (ElneTia exception) when (ot != null && (exception is WebServiceException || exception is ServerException))
            {
                WebServiceException webServiceException = exception as WebServiceException;
                // When the server code says the order may not be started, its hour records are
                // removed and it goes back to pending. Otherwise, if its state Id is 4 or 6, it is
                // returned to its previous state.
                if (webServiceException != null && ConstantesServicioWeb.CODIGO_WS_ERROR_OT_NO_PERMITE_INICIAR.Equals(webServiceException.Codigo))
                {
                    await servicioOT.EliminarRegistrosHorasYVolverEstadoPendiente(ot);
                }
                else if (4L.Equals(ot.EstadoOT.Id) || 6L.Equals(ot.EstadoOT.Id))
                {
                    servicioOT.DevolverOTPenultimoEstado(ot);
                }
                //Excepción personalizada que esta controlada
                string mensajeError = exception.Message;
                // The error flag and message are set after any state rollback, so the copy saved
                // locally and reloaded into the card carries both.
                ot.ErrorSinc = true;
                ot.MensajeErrorSinc = mensajeError;
                servicioOT.GuardarLocal(ot);
                await CargarDatosFichaOTYCelda(ot);
                await TratarExcepcionAsync(exception, "Error al subir la ficha de la OT.");
            }
            catch (Exception exception)
            {
                //Excepción todavia no controlada pero es excepcion general
                await TratarExcepcionAsync(exception, "Error al subir la ficha de la OT.", Traductor.Traducir("fichaOT.error.subirDatos"));
            }
            finally
            {
                dialog.Dispose();
            }
        }

        private async Task AsignarOT()
        {
            ServicioOT servicioOT = new ServicioOT();
            // If the user declines the confirmation, nothing happens and no dialog is shown.
            if (await UtilidadesDialogos.Pregunta(Traductor.Traducir("mensajes.ot.asignar")))
            {
                if (!await UtilidadesServicioWeb.HayConexionServidor())
                {
                    await UtilidadesDialogos.AlertaAsync(Traductor.Traducir("fichaOT.error.asignarSinConexion"));
                    return;
                }
                Log.v("Asignar OT.");
                IHudDialog dialog = UserDialogs.Instance.Loading(Traductor.Traducir("fichaOT.asignando"), maskType: MaskType.Black);
                try
                {
                    bool pararOT = false;

                    //Comprobar si el usuario tiene la regla de comprobar si hay OTs en ejecución, y en ese caso se tendrá que cambiar el estado de la OT a asignada
                    if (UtilidadesSeguridad.UsuarioTieneRegla(Constantes.REGLA_APP_OT_2_SOLO_UNA_OT_EN_EJECUCION))
                    {
                        // Only under the one-order-in-execution rule: when the order's state Id is
                        // 2 and the service returns any Ids in execution, the user is warned. Then
                        // pararOT makes the assignment pass false as its last argument and stops
                        // this order afterwards. For example, with the rule set, state 2 and one
                        // running order, the assign call gets false and PararOT runs after the
                        // reload.
                        List<long> idOtsEjecucionActuales = await servicioOT.ObtenerIdsOTsEnEjecucion(new List<long> { Id.Value });
                        if (EstadoOT.Id == 2 && idOtsEjecucionActuales.Count > 0)
                        {
                            await UtilidadesDialogos.AlertaAsync(Traductor.Traducir("mensajes.ot.OTenEjecucionConReglaAsignar"));
                            pararOT = true;
                        }
                    }
                    OT ot = await ObtenerOTDeFicha();

                    // Pending card edits or an unsynchronised order are saved first, so assignment
                    // works on the latest data.
                    if (OTModificada || ot.PendienteSinc)
                    {
                        ot = await GuardarOTYCargarDatosFichaOTYCelda(ot);
                    }
                    DateTime fechaActual = await servicioOT.ObtenerYComprobarFechaActualServidor();
                    ot = await servicioOT.AsignarYBloquearOTServidorYGuardarLocal(ot, fechaActual, !pararOT);
                    await CargarDatosFichaOTYCelda(ot);
                    // The order is deselected in its list after a successful assignment.
                    this.InterfazOT.Seleccionada = false;

                    if (pararOT)
                    {
                        await PararOT();
                    }
                }
                catch (Exception excepcion)
                {
                    // Any failure restores the card and row from OldOT before the error is shown.
                    await CargarDatosFichaOTYCelda(OldOT).CheckFire(VistaCancellationToken);
                    await TratarExcepcionAsync(excepcion, "Error al asignar la OT.");
                }
                finally
                {
                    dialog.Dispose();
                }
            }
        }

        private async Task DesasignarOT()
        {
            ServicioOT servicioOT = new ServicioOT();
            bool desasignar = await UtilidadesDialogos.Pregunta(Traductor.Traducir("mensajes.ot.desasignarMensaje"), Traductor.Traducir("mensajes.ot.desasignar"));
            // Logged whether or not the user confirmed.
            Log.v("Desasignar OT.");
            if (desasignar)
            {
                if (!await UtilidadesServicioWeb.HayConexionServidor())
                {
                    await UtilidadesDialogos.AlertaAsync(Traductor.Traducir("fichaOT.error.desasignarSinConexion"));
                    return;
                }
                IHudDialog dialog = UserDialogs.Instance.Loading(Traductor.Traducir("fichaOT.desasignando"), maskType: MaskType.Black);

                try
                {
                    OT ot = await ObtenerOTDeFicha();
                    if (OTModificada || ot.PendienteSinc)
                    {
                        ot = await GuardarOTYCargarDatosFichaOTYCelda(ot);
                    }
                    DateTime fechaActual = await servicioOT.ObtenerYComprobarFechaActualServidor();
                    // Every technician hour record still missing an end time is filled with the
                    // server date fetched just before.
                    servicioOT.CumplimentarRegistroHorasTecnicosSinFechaFin(ot, fechaActual);  //Cumplimentar todos los registro horas de los técnicos con su valor obligatorio
                    // A second save runs if the order is flagged as pending sync after the hour
                    // records are filled in, so it is saved before DesasignarOTYEliminarLocal is
                    // called.
                    if (ot.PendienteSinc)
                    {
                        ot = await GuardarOTYCargarDatosFichaOTYCelda(ot);
                    }
                    ot = await servicioOT.DesasignarOTYEliminarLocal(ot, fechaActual);
                    await CargarDatosFichaOTYCelda(ot);
                }
                catch (Exception excepcion)
                {
                    //Cargar la OT original
                    await CargarDatosFichaOTYCelda(OldOT).CheckFire(VistaCancellationToken);
                    await TratarExcepcionAsync(excepcion, "Error al desasignar la OT.");
                }
                finally
                {
                    dialog.Dispose();
                }
            }
        }

        /// <summary>
        /// Método que abre una nueva vista con la lista de trazas de esta ficha
        /// </summary>
        /// <returns></returns>
        private async Task AbrirVistaOtTrazas()
        {
            // The card's trace list is handed to a new page pushed onto the main page's navigation
            // stack.
            await Application.Current.MainPage.Navigation.PushAsync(new ListaTrazasVista(this.ListaTrazas));
        }

        private async Task IniciarOT()
        {
            ServicioOT servicioOT = new ServicioOT();
            Log.v("Iniciar OT.");
            // The dialog opens before the checks, so the early returns inside try still dispose it
            // in finally.
            IHudDialog dialog = UserDialogs.Instance.Loading(Traductor.Traducir("fichaOT.guardando"), maskType: MaskType.Black);

            try
            {
                if (!await ComprobarOTsEnEjecucionPreIniciar())
                {
                    return;
                }

                if (!await UtilidadesServicioWeb.HayConexionServidor())
                {
                    // Offline only: an order with no real start date that the service does not
                    // allow to run is refused. The alert shows its Id and its planned start as
                    // dd/MM/yyyy, or null when there is none. With a connection this local check
                    // is skipped.
                    if (!OldOT.FechaInicioReal.HasValue && !servicioOT.ComprobarPermiteEjecucion(OldOT))
                    {
                        await UtilidadesDialogos.AlertaAsync(Traductor.Traducir("actualizarOt.noPermiteIniciar", OldOT.Id.ToString(), OldOT.FechaInicioPrevista.HasValue ? UtilidadesFecha.ConvertirFechaAString(OldOT.FechaInicioPrevista.Value, "dd/MM/yyyy") : null));
                        return;
                    }
                }
                // The substate is cleared before the order is read from the card, so the order
                // passed to Iniciar carries no substate.
                OTSubestado = null;
                OT ot = await ObtenerOTDeFicha();

                if (OTModificada || ot.PendienteSinc)
                {
                    ot = await GuardarOTYCargarDatosFichaOTYCelda(ot);
                }
                DateTime fechaActual = await servicioOT.ObtenerYComprobarFechaActualServidor();
                // Starting changes the order, so it is saved and reloaded again before the
                // post-start check.
                await servicioOT.Iniciar(ot, fechaActual, "");
                ot = await GuardarOTYCargarDatosFichaOTYCelda(ot);
                await ComprobarOTsEnEjecucionPostIniciar();
            }
            catch (Exception exception)
            {
                await TratarExcepcionAsync(exception, "Error al iniciar la OT.");
            }
            finally
            {
                dialog.Dispose();
            }
        }

        /// <summary>
        /// Returns true unless the one-order-in-execution rule is set, the service returns at least
        /// one Id, and the user declines the question.
        /// </summary>
        private async Task<bool> ComprobarOTsEnEjecucionPreIniciar()
        {
            bool continuarEjecucion = true;
            if (UtilidadesSeguridad.UsuarioTieneRegla(Constantes.REGLA_APP_OT_2_SOLO_UNA_OT_EN_EJECUCION))
            {
                ServicioOT servicioOT = new ServicioOT();
                List<long> idOtsEjecucionActuales = await servicioOT.ObtenerIdsOTsEnEjecucion(new List<long> { Id.Value });
                if (idOtsEjecucionActuales.Count > 0)
                {
                    continuarEjecucion = await UtilidadesDialogos.Pregunta(Traductor.Traducir("mensajes.ot.OTenEjecucionConReglaIniciar"));
                }
            }
            return continuarEjecucion;
        }

        /// <summary>
        /// After a start under the same rule, the orders returned as in execution are stopped and
        /// updated.
        /// </summary>
        private async Task ComprobarOTsEnEjecucionPostIniciar()
        {
            if (UtilidadesSeguridad.UsuarioTieneRegla(Constantes.REGLA_APP_OT_2_SOLO_UNA_OT_EN_EJECUCION))
            {
                ServicioOT servicioOT = new ServicioOT();
                List<long> idOtsEjecucionActuales = await servicioOT.ObtenerIdsOTsEnEjecucion(new List<long> { Id.Value });
                if (idOtsEjecucionActuales.Count > 0)
                {
                    await servicioOT.PararYActualizarOTs(idOtsEjecucionActuales);
                    //Actualizar lista de OTs grids
                    InterfazOT.FuncRecargarListaMisOTs?.Invoke().SafeFireAndForget(false);
                }
            }
        }
    }
}
