/*
 * Stops, finishes and closes a work order from its form, and also opens the popup that creates an
 * unscheduled order and closes an order directly on the server. The stop, finish and close flows
 * share one pattern: show a loading dialog, read the order from the form, get the server date, run
 * checks that throw ElneTia to abort, save the order if it was modified or is pending sync, call
 * ServicioOT, and reload the form and its cell. Every check except the task warnings is skipped
 * for users holding the rule that allows finishing or closing without restrictions. Finish and
 * close also open one popup per filled-in hours record that the service returns, disposing and
 * recreating the loading dialog around those popups.
 */
using Controls.UserDialogs.Maui;
using RenleZa.Negocio;
using RenleZa.Negocio.Servicio.ot2;
using RenleZa.Nucleo;
using RenleZa.Nucleo.Componentes;
using RenleZa.Recursos.Diccionario;
using RenleZa.Nucleo.Elementos;
using RenleZa.Nucleo.Modelo;
using RenleZa.Nucleo.Modelo.ot2;
using RenleZa.Nucleo.Utilidades;
using RenleZa.Presentacion.Interfaz;
using RenleZa.Presentacion.Interfaz.ot2;
using RenleZa.Presentacion.Vista.Elemento;
using RenleZa.Presentacion.Vista.ot2.FichaOT;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices.Sensors;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace RenleZa.Presentacion.ModeloVista.ot2 {
    public partial class FichaOTModeloVista : BaseModeloVista {

        private async Task PararOT() {
            ServicioOT servicioOT = new ServicioOT();
            Log.v("Parar OT.");
            // The dialog is created before the try so that the finally disposes it on every exit,
            // including the early return when the stop reason is missing.
            IHudDialog dialog = UserDialogs.Instance.Loading(Traductor.Traducir("fichaOT.guardando"));
            try {                
                OT ot = await ObtenerOTDeFicha();
                // The mandatory stop reason is checked only for users with the task data types
                // functionality token; a false result returns quietly without saving or stopping.
                if (UtilidadesSeguridad.UsuarioTieneTokenFuncionalidad(Constantes.TOKEN_FUNCIONALIDAD_TIPOS_DATO_TAREAS) && !await ValidacionMotivoParadaObligatorio(ot)) { 
                    return;                            
                }
                if (OTModificada || ot.PendienteSinc) {
                    ot = await GuardarOTYCargarDatosFichaOTYCelda(ot);
                }
                // The server date is fetched between two identical save checks, so a change still
                // flagged after the date lookup is saved before the stop is sent.
                DateTime fechaActual = await servicioOT.ObtenerYComprobarFechaActualServidor(true);
                if (OTModificada || ot.PendienteSinc) {
                    ot = await GuardarOTYCargarDatosFichaOTYCelda(ot);
                }
                // An empty string is passed as the client modification type, whereas finish and
                // close pass the value chosen in their state-management step.
                await servicioOT.Parar(ot, fechaActual, "");
                // Puede ocurrir que la OT se cierre automáticamente al parar y por eso recargamos los datos de la ficha OT y celda.
                await GuardarOTYCargarDatosFichaOTYCelda(ot).CheckFire(VistaCancellationToken);
            }
            catch (Exception ex) {
                // Any failure, including the save or the server date check, ends here, and the
                // order is not stopped.
                await TratarExcepcionAsync(ex, $"Error al parar la OT.");
            }
            finally {
                dialog.Dispose();
            }
        }

        /// <summary>
        /// Returns true at once when the user has the unrestricted rule or the order does not
        /// require a stop reason; a null flag counts as not required. Otherwise, if the order has
        /// no sub-state, the reason popup is shown and the view model's OTSubestado is copied onto
        /// the order. The result is true only when the view model's OTSubestado is non-null.
        /// </summary>
        private async Task<bool> ValidacionMotivoParadaObligatorio(OT ot) {
            if (!UtilidadesSeguridad.UsuarioTieneRegla(Constantes.REGLA_APP_OT_2_MANT_PERMITE_FINALIZAR_CERRAR_OT_SIN_RESTRICCIONES)) {
                if (ot.MotivoParadaObligatorio.HasValue && ot.MotivoParadaObligatorio.Value) {
                    if (ot.OTSubestado == null) {
                        await BasePopup.PushPopupAsync(new PopupMotivoParadaVista(InformarMotivoParada), null);
                        ot.OTSubestado = this.OTSubestado;
                    }
                }
                else {
                    return true;
                }
            }
            else {
                return true;
            }
            return OTSubestado != null;
        }

        /// <summary>
        /// The empty-field check and the confirmation question come before the loading dialog, so
        /// declining either leaves the order untouched.
        /// </summary>
        private async Task FinalizarOT() {
            ServicioOT servicioOT = new ServicioOT();
            if (!ComprobarCamposObligatoriosVacios()) {
                return;
            }
            if (await UtilidadesDialogos.Pregunta(Traductor.Traducir("mensajes.ot.finalizar"))) {
                Log.v("Finalizar OT.");
                IHudDialog dialog = UserDialogs.Instance.Loading(Traductor.Traducir("fichaOT.guardando"));
                try {
                    OT ot = await ObtenerOTDeFicha();
                    DateTime fechaActual = await servicioOT.ObtenerYComprobarFechaActualServidor(true);
                    // These checks run before any save, so an order that fails them is not saved;
                    // each throws ElneTia, which the catch passes to TratarExcepcionAsync.
                    ValidacionTipoServicioObligatorio(ot);
                    ValidacionComentarioTecnicosObligatorio(ot);
                    ValidacionZonaObligatoria(ot);
                    ConfiguracionGamaTipoOtFinalizarOt(ot);
                    // A cancelled warning returns here, and the finally still disposes the dialog.
                    if (!await MostrarAvisoFinalizarOt(ot, fechaActual)) {
                        return;
                    }
                    if (OTModificada || ot.PendienteSinc) {
                        ot = await GuardarOTYCargarDatosFichaOTYCelda(ot);
                    }
                    ValidarObjetoObligatorio();
                    await InformarLocalizacion(ot);
                    // The state step receives the current dialog, which is then replaced by a
                    // fresh one so that a loading indicator is showing while the service call
                    // runs.
                    string tipoClienteModificacionEstado = await GestionarEstadoFinalizacionFinalizarOt(ot, dialog);
                    dialog.Dispose();
                    dialog = UserDialogs.Instance.Loading(Traductor.Traducir("fichaOT.guardando"));
                    List<OTRegistroHorasTecnico> listaRegistrosHoraCumplimentados = await servicioOT.Finalizar(ot, fechaActual, tipoClienteModificacionEstado);
                    // Puede ocurrir que la OT se cierre automáticamente al finalizar y por eso recargamos los datos de la ficha OT y celda.
                    await ModificarPopupRegistrosHoraCumplimentados(listaRegistrosHoraCumplimentados, ot, dialog);
                    // The hours popups dispose the dialog only under this same non-empty
                    // condition, so a new one is opened only in that case; the finally then
                    // disposes whichever dialog is current.
                    if (listaRegistrosHoraCumplimentados != null && listaRegistrosHoraCumplimentados.Count > 0) dialog = UserDialogs.Instance.Loading(Traductor.Traducir("fichaOT.guardando"));
                    await GuardarOTYCargarDatosFichaOTYCelda(ot).CheckFire(VistaCancellationToken);
                }
                catch (Exception ex) {
                    await TratarExcepcionAsync(ex, $"Error al finalizar la OT.");
                }
                finally {
                    dialog.Dispose();
                }
            }
        }

        /// <summary>
        /// Same shape as the zone check used by finish and close, but driven by the
        /// ZonaObligatoriaCerFinCum flag, and it throws without first marking the mandatory fields
        /// on the form.
        /// </summary>
        private void ValidacionZonaObligatoriaFinalizarCerrarOt(OT ot) {
            if (!UtilidadesSeguridad.UsuarioTieneRegla(Constantes.REGLA_APP_OT_2_MANT_PERMITE_FINALIZAR_CERRAR_OT_SIN_RESTRICCIONES)) {
                if (!ServicioOT.EsProgramada(ot) && ot.ZonaObligatoriaCerFinCum.HasValue && ot.ZonaObligatoriaCerFinCum.Value) {
                    if (!ot.IdZona.HasValue) {
                        throw new ElneTia(Traductor.Traducir("fichaOT.zonaObligatoria.mensaje"),
                            Traductor.Traducir("fichaOT.zonaObligatoria.titulo"));
                    }
                }
            }
        }

        /// <summary>
        /// Scheduled orders (EsProgramada) are exempt; for the rest, a true ZonaObligatoria flag
        /// with no IdZona aborts the action. A null flag counts as false.
        /// </summary>
        private void ValidacionZonaObligatoria(OT ot) {
            if (!UtilidadesSeguridad.UsuarioTieneRegla(Constantes.REGLA_APP_OT_2_MANT_PERMITE_FINALIZAR_CERRAR_OT_SIN_RESTRICCIONES)) {
                if (!ServicioOT.EsProgramada(ot) && ot.ZonaObligatoria.HasValue && ot.ZonaObligatoria.Value) {
                    if (!ot.IdZona.HasValue) {
                        // Mandatory fields are marked on the form before throwing, so the user
                        // sees which field is missing along with the message.
                        UtilidadesPresentacion.NotificarCamposObligatorios(this);
                        throw new ElneTia(Traductor.Traducir("fichaOT.zonaObligatoria.mensaje"),
                            Traductor.Traducir("fichaOT.zonaObligatoria.titulo"));
                    }
                }
            }
        }

        /// <summary>
        /// Same rule as the zone check but for the service type: exempt when scheduled, required
        /// only when the flag is true and IdServicioTipo is empty.
        /// </summary>
        private void ValidacionTipoServicioObligatorio(OT ot) {
            if (!UtilidadesSeguridad.UsuarioTieneRegla(Constantes.REGLA_APP_OT_2_MANT_PERMITE_FINALIZAR_CERRAR_OT_SIN_RESTRICCIONES)) {
                if (!ServicioOT.EsProgramada(ot) && ot.TipoServicioObligatorio.HasValue && ot.TipoServicioObligatorio.Value) {
                    if (!ot.IdServicioTipo.HasValue) {
                        UtilidadesPresentacion.NotificarCamposObligatorios(this);
                        throw new ElneTia(Traductor.Traducir("fichaOT.tipoServicioObligatorio.mensaje"),
                            Traductor.Traducir("fichaOT.tipoServicioObligatorio.titulo"));
                    }
                }
            }
        }

        private void ValidacionComentarioTecnicosObligatorio(OT ot) {
            if (!UtilidadesSeguridad.UsuarioTieneRegla(Constantes.REGLA_APP_OT_2_MANT_PERMITE_FINALIZAR_CERRAR_OT_SIN_RESTRICCIONES)) {
                // Applies to scheduled and unscheduled orders alike; a comment made only of spaces
                // counts as missing.
                if (ot.ComentarioTecnicosObligatorio.HasValue && ot.ComentarioTecnicosObligatorio.Value && string.IsNullOrWhiteSpace(ot.ComentariosTecnico)) {
                    UtilidadesPresentacion.NotificarCamposObligatorios(this);
                    throw new ElneTia(Traductor.Traducir("fichaOT.comentarioTecnicosObligatorio.mensaje"),
                        Traductor.Traducir("fichaOT.comentarioTecnicosObligatorio.titulo"));
                }
            }
        }

        /// <summary>
        /// Builds two warning flags, then runs the blocking check, then asks at most one question.
        /// It returns false only when the user cancels, and throws when finishing is forbidden.
        /// </summary>
        private async Task<bool> MostrarAvisoFinalizarOt(OT ot, DateTime fechaActual) {
            bool avisoFueraRangoAns = false;
            bool avisoTareasNRI = false;
            // The ANS warning applies only when the order opts in and the server date is strictly
            // later than AnsFechaFin.
            if (ot.FinalizarOtToleranciaAns.HasValue && ot.FinalizarOtToleranciaAns.Value && fechaActual > ot.AnsFechaFin) {
                avisoFueraRangoAns = true;
            }
            if (ot.FinalizarOtTareasNRI.HasValue && ot.FinalizarOtTareasNRI.Value) {
                if (ot.EstadoRealizacionObligatorio.HasValue && ot.EstadoRealizacionObligatorio.Value) {
                    // When a realization state is mandatory, a task without a TareaRealizacion
                    // also counts as not correctly done. For example, a task with Realizada true
                    // and TareaRealizacion null triggers the warning here but not in the branch
                    // below.
                    if (ot.OTTareas.Any(tarea => !tarea.Realizada || tarea.TareaRealizacion == null || !tarea.TareaRealizacion.Correcto)) {
                        avisoTareasNRI = true;
                    }
                }
                else if (ot.OTTareas.Any(tarea => !tarea.Realizada || tarea.TareaRealizacion != null && !tarea.TareaRealizacion.Correcto)) {
                    avisoTareasNRI = true;
                }
            }
            // The block is evaluated after the flags but before any question, so the user is never
            // asked to continue and then refused.
            if (!UtilidadesSeguridad.UsuarioTieneRegla(Constantes.REGLA_APP_OT_2_MANT_PERMITE_FINALIZAR_CERRAR_OT_SIN_RESTRICCIONES)) {
                if (ot.NoPermitirFinalizarOt.HasValue && ot.NoPermitirFinalizarOt.Value) {
                    // Finishing is refused while any task is not done or has no realization
                    // record, whatever the Correcto value.
                    if (ot.OTTareas.Any(tarea => !tarea.Realizada || tarea.TareaRealizacion == null)) {
                        throw new ElneTia(Traductor.Traducir("fichaOT.noPermiteFinalizarOt.titulo"), Traductor.Traducir("fichaOT.noPermiteFinalizarOt.mensaje"));
                    }
                }
            }
            // When both warnings apply, one combined question replaces the two separate ones.
            if (avisoFueraRangoAns && avisoTareasNRI) {
                return await UtilidadesDialogos.Pregunta(Traductor.Traducir("fichaOT.fueraRangoANSTareasNRI.titulo"),
                        Traductor.Traducir("fichaOT.fueraRangoANSTareasNRI.mensaje"), Traductor.Traducir("general.continuar"), Traductor.Traducir("general.cancelar"));
            }
            else if (avisoFueraRangoAns) {
                return await UtilidadesDialogos.Pregunta(Traductor.Traducir("fichaOT.toleranciaAnsFueraRangoTitulo"),
                        Traductor.Traducir("fichaOT.toleranciaAnsFueraRango"), Traductor.Traducir("general.continuar"), Traductor.Traducir("general.cancelar"));
            }
            else if (avisoTareasNRI && !await UtilidadesDialogos.Pregunta(Traductor.Traducir("fichaOT.tareasNRI.titulo"),
                    Traductor.Traducir("fichaOT.tareasNRI.mensaje"), Traductor.Traducir("general.continuar"), Traductor.Traducir("general.cancelar"))) {
                return false;
            }
            return true;
        }

        /// <summary>
        /// For each hours record returned by the service, opens the edit popup in order, numbering
        /// them from 1. The loading dialog is disposed first, and the caller reopens it.
        /// </summary>
        private async Task ModificarPopupRegistrosHoraCumplimentados(List<OTRegistroHorasTecnico> listaRegistrosHoraCumplimentados, OT ot, IHudDialog dialog) {
            if (listaRegistrosHoraCumplimentados != null && listaRegistrosHoraCumplimentados.Count > 0) {
                dialog.Dispose();
                long numeroRegistro = 1;
                foreach (OTRegistroHorasTecnico registroHora in listaRegistrosHoraCumplimentados) {
                    InterfazRegistroHorasTecnico registroModificado = new InterfazRegistroHorasTecnico(registroHora);
                    await BasePopup.PushPopupAsync(new PopupRegistroHorasTecnicoVista(registroModificado, OperacionFicha.Modificacion, () => {
                        // Supplies the responsible technician as the default operator, or null
                        // when the form has none.
                        if (!this.IdTecnicoResponsable.HasValue) return null;
                        return new Operario(this.IdTecnicoResponsable.Value, this.NombreTecnicoResponsable);
                    }, this.MarcarModificadaRegistroHorasTecnicos, this, true, numeroRegistro));
                    numeroRegistro++;
                    // The edited copy replaces the original at the same index, which keeps the
                    // list order; records not found in the order's list are left out.
                    if (ot.OTRegistrosHorasTecnicos.Contains(registroHora) && !registroHora.Equals(registroModificado)) {
                        ot.OTRegistrosHorasTecnicos[ot.OTRegistrosHorasTecnicos.IndexOf(registroHora)] = registroModificado.GetOTRegistroHorasTecnico();
                    }
                }
            }
        }

        /// <summary>
        /// Same sequence as FinalizarOT, but with the close-specific configuration, warnings, state
        /// step and service call.
        /// </summary>
        private async Task CerrarOT() {
            ServicioOT servicioOT = new ServicioOT();
            if (!ComprobarCamposObligatoriosVacios()) {
                return;
            }
            if (await UtilidadesDialogos.Pregunta(Traductor.Traducir("mensajes.ot.cerrar"))) {
                Log.v("Cerrar OT.");
                IHudDialog dialog = UserDialogs.Instance.Loading(Traductor.Traducir("fichaOT.guardando"));
                try {
                    OT ot = await ObtenerOTDeFicha();
                    DateTime fechaActual = await servicioOT.ObtenerYComprobarFechaActualServidor(true);
                    ValidacionTipoServicioObligatorio(ot);
                    ValidacionComentarioTecnicosObligatorio(ot);
                    ValidacionZonaObligatoria(ot);
                    // For orders whose state Id is 1 or 2, the finish configuration is applied as
                    // well, before the close configuration.
                    if (ot.EstadoOT.Id == 1 || ot.EstadoOT.Id == 2) {
                        ConfiguracionGamaTipoOtFinalizarOt(ot);
                    }
                    ConfiguracionGamaTipoOtCerrarOt(ot);
                    // Unlike finishing, closing has no ANS warning and no blocking rule; only the
                    // task warning can stop it, through the user's choice.
                    if (!await MostrarAvisoCerrarOt(ot, fechaActual)) {
                        return;
                    }
                    if (OTModificada || ot.PendienteSinc) {
                        ot = await GuardarOTYCargarDatosFichaOTYCelda(ot);
                    }
                    ValidarObjetoObligatorio();
                    await InformarLocalizacion(ot);
                    // As in finishing, the current dialog is handed over and then swapped for a
                    // fresh one before the service call.
                    string tipoClienteModificacionEstado = await GestionarEstadoFinalizacionCerrarOt(ot, dialog);
                    dialog.Dispose();
                    dialog = UserDialogs.Instance.Loading(Traductor.Traducir("fichaOT.guardando"));
                    List<OTRegistroHorasTecnico> listaRegistrosHoraCumplimentados = await servicioOT.Cerrar(ot, fechaActual, tipoClienteModificacionEstado);
                    // Puede ocurrir que la OT se cierre automáticamente al cerrar y por eso recargamos los datos de la celda.
                    await ModificarPopupRegistrosHoraCumplimentados(listaRegistrosHoraCumplimentados, ot, dialog);
                    // Reopens the loading dialog only when the hours popups disposed it, matching
                    // their non-empty condition.
                    if (listaRegistrosHoraCumplimentados != null && listaRegistrosHoraCumplimentados.Count > 0) dialog = UserDialogs.Instance.Loading(Traductor.Traducir("fichaOT.guardando"));
                    await GuardarOTYCargarDatosFichaOTYCelda(ot).CheckFire(VistaCancellationToken);
                }
                catch (Exception ex) {
                    await TratarExcepcionAsync(ex, $"Error al cerrar la OT.");
                }
                finally {
                    dialog.Dispose();
                }
            }
        }

        /// <summary>
        /// Asks the user to confirm when the order opts into the task warning and a task fails the
        /// same test as in MostrarAvisoFinalizarOt, with the same two readings depending on whether
        /// a realization state is mandatory. It returns false only on cancel.
        /// </summary>
        private async Task<bool> MostrarAvisoCerrarOt(OT ot, DateTime fechaActual) {
            if (ot.CerrarOtTareasNRI.HasValue && ot.CerrarOtTareasNRI.Value) {
                if (ot.EstadoRealizacionObligatorio.HasValue && ot.EstadoRealizacionObligatorio.Value) {
                    if (ot.OTTareas.Any(tarea => !tarea.Realizada || tarea.TareaRealizacion == null || !tarea.TareaRealizacion.Correcto)) {
                        if (!await UtilidadesDialogos.Pregunta(Traductor.Traducir("fichaOT.cerrarOt.tituloTareasNRI"),
                                Traductor.Traducir("fichaOT.cerrarOt.mensajeTareasNRI"), Traductor.Traducir("general.continuar"), Traductor.Traducir("general.cancelar"))) {
                            return false;
                        }
                    }
                }
                else if (ot.OTTareas.Any(tarea => !tarea.Realizada || tarea.TareaRealizacion != null && !tarea.TareaRealizacion.Correcto)) {
                    if (!await UtilidadesDialogos.Pregunta(Traductor.Traducir("fichaOT.cerrarOt.tituloTareasNRI"),
                            Traductor.Traducir("fichaOT.cerrarOt.mensajeTareasNRI"), Traductor.Traducir("general.continuar"), Traductor.Traducir("general.cancelar"))) {
                        return false;
                    }
                }
            }
            return true;
        }

        // Obtiene las coordenadas de localización de finalización de la OT.
        private async Task InformarLocalizacion(OT ot) {
            try {
                // The location is also kept in the view model's Localizacion field.
                Localizacion = (await Geolocalizador.ObtenerLocalizacion(false));
                if (Localizacion != null) {
                    // X holds the longitude and Y the latitude; with a null location the order's
                    // finish coordinates keep their previous values.
                    ot.CoordenadaXFinalizacion = Localizacion.Longitude;
                    ot.CoordenadaYFinalizacion = Localizacion.Latitude;
                }
            }
            catch {
                // Captura de todas las exceptuaciones/errores generados por la localización.
            }
        }        

        /// <summary>
        /// Requires a server connection; offline, only a toast is shown.
        /// </summary>
        private async Task CrearOtNoProgramada() {
            if (await UtilidadesServicioWeb.HayConexionServidor()) {
                // CanClick and the check that the popup is not already on top prevent a second
                // popup from opening on repeated taps.
                if (CanClick() && !UtilidadesPresentacion.PaginaModalEstaEnTop(typeof(PopupCrearOtNoProgramadaVista), null)) {
                    try {
                        // Clicks stay disabled while the popup is pushed, and the finally enables
                        // them again even after the returns inside the try.
                        DisableClick();
                        await BasePopup.PushPopupAsync(new PopupCrearOtNoProgramadaVista(this.Id, this.Asunto));
                        return;
                    }
                    catch (Exception ex) {
                        TratarExcepcion(ex, $"Error al abrir PopupCrearOtNoProgramadaVista.");
                        return;
                    }
                    finally {
                        EnableClick();
                    }
                }
            } else {
                UtilidadesDialogos.Toast(Traductor.Traducir("fichaOT.error.crearOTCorrectivaSinConexion"));
            }
        }

        /// <summary>
        /// Cerrar OT desde el servidor directamente.
        /// </summary>
        private async Task CerrarOtOnline() {
            // The server performs the close and returns the updated order, so this path skips the
            // local checks, warnings and save used by CerrarOT.
            ServicioOT servicioOT = new ServicioOT();
            if (await UtilidadesServicioWeb.HayConexionServidor()) {
                if (await UtilidadesDialogos.Pregunta(Traductor.Traducir("mensajes.ot.cerrar"))) {
                    Log.v("Cerrar OT online.");
                    IHudDialog dialog = UserDialogs.Instance.Loading(Traductor.Traducir("fichaOT.cerrando"));
                    try {
                        OT ot = await servicioOT.CerrarOtOnline((long)this.Id);
                        // The returned order is only loaded into the form and cell, not saved
                        // locally again.
                        await CargarDatosFichaOTYCelda(ot);
                    }
                    catch (Exception ex) {
                        await TratarExcepcionAsync(ex, $"Error al cerrar la OT Online.");
                    }
                    finally {
                        dialog.Dispose();
                    }
                }
            } else {
                // Without a connection, nothing is asked or sent; only the toast appears.
                UtilidadesDialogos.Toast(Traductor.Traducir("fichaOT.error.cerrarOtSinConexion"));
            }
        }
    }
}
