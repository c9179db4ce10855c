using Controls.UserDialogs.Maui;
using RenleZa.Nucleo;
using RenleZa.Nucleo.Elementos;
using RenleZa.Nucleo.Modelo;
using RenleZa.Nucleo.Modelo.ot2;
using RenleZa.Nucleo.Utilidades;
using RenleZa.Negocio.Servicio;
using RenleZa.Negocio.Servicio.ot2;
using RenleZa.Persistencia.BaseDatos.ot2;
using RenleZa.Presentacion.Interfaz.ot2;
using RenleZa.Presentacion.Vista.ot2.FichaOT;
using RenleZa.Recursos.Diccionario;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices.Sensors;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using RenleZa.Presentacion.Vista.Elemento;

namespace RenleZa.Presentacion.ModeloVista.ot2
{
    public partial class FichaOTModeloVista : BaseModeloVista
    {
        /// <summary>
        /// Gestiona el estado de finalización de la OT para el caso de finalizar OT
        /// </summary>
        /// <remarks>
        /// Esta función comprueba si el usuario tiene los permisos del token funcionalidad necesarios.
        /// Si no los tuviera, comprueba si tiene la regla necesaria y actuaria en consecuencia de dicha regla.
        /// </remarks>
        /// <param name="ot"></param>
        /// <param name="dialog"></param>
        /// <returns></returns>
        private async Task<string> GestionarEstadoFinalizacionFinalizarOt(OT ot, IHudDialog dialog)
        {
            ServicioOT servicioOT = new ServicioOT();
            // Read once from the server, not the device clock, so that every deadline check in
            // this method compares against the same instant.
            DateTime _FechaActualServidor = await servicioOT.ObtenerYComprobarFechaActualServidor();

            Log.v("Gestionando estado finalización.");

            string? observacionesTraza = null;

            // The branches are tried in a fixed order: generic rule, then service deadline, then
            // tasks not done correctly. Only the first matching branch can open the popup, so the
            // user is asked at most once here.
            if (UtilidadesSeguridad.UsuarioTieneTokenFuncionalidad(Constantes.TOKEN_FUNCIONALIDAD_TIPOS_DATO_TAREAS))
            {
                //la funcionalidad de tipos de datos de tareas está activa
                if (ot.EstadoFinalizacionObligatorioGenerico == true && IdEstadoFinalizacionOT is null || ot.MotivoFinalizacionObligatorioGenerico == true)
                {
                    //producirá error de validación luego si no hay estado de finalización seleccionado
                    dialog.Dispose();

                    //ni siquiera comprobar si hay alguna tarea con NRI
                    //tipo de datos definidos, hay que rellenar forzosamente el estado y el tipo de estado de requerimiento si es necesario

                    //abrir popup estado requerimiento
                    EstadoFinalizacionOT? estadoFinalizacionOT = null;

                    // The popup reads and writes the local variables through these getter/setter
                    // pairs. The values it picks are only visible after the awaited push returns.
                    Interfaz<EstadoFinalizacionOT> interfazEstadoRequerimiento = new(() => estadoFinalizacionOT, (valor) => estadoFinalizacionOT = valor);

                    Interfaz<string?> interfazObservacionesTraza = new(() => observacionesTraza, (valor) => observacionesTraza = valor);

                    // The required flags here are (generic state required and no state chosen yet)
                    // or generic reason required, since && binds tighter than ||. The loading
                    // dialog is closed before the popup so it does not cover it, and the caller
                    // reopens it afterwards.
                    await BasePopup.PushPopupAsync(new PopupEstadoFinalizacionOTVista(interfazEstadoRequerimiento, interfazObservacionesTraza, ot.EstadoFinalizacionObligatorioGenerico == true, ot.MotivoFinalizacionObligatorioGenerico == true));

                    // Assigning the OT and the view model together keeps them in sync. If the
                    // popup returns no state, both become null and the later validation rejects
                    // the save.
                    ot.IdEstadoFinalizacionOT = IdEstadoFinalizacionOT = estadoFinalizacionOT?.Id;

                    ot.NombreEstadoFinalizacionOT = NombreEstadoFinalizacionOT = estadoFinalizacionOT?.Nombre;
                }
                else if (ot.FinalizarOtToleranciaAns == true && ot.AnsFechaFin is not null && _FechaActualServidor > ot.AnsFechaFin)
                {
                    //producirá error de validación luego si no hay estado de finalización seleccionado
                    if (ot.FinalizarOtEstadoFinalizacionObligatorio == true || ot.FinalizarOtMotivoCambioEstadoObligatorio == true)
                    {
                        //ni siquiera comprobar si hay alguna tarea con NRI
                        //tiene seleccionada la opción de tolerancia ANS, hay que rellenar forzosamente el estado y tipostado de requerimiento si ha incumplido el ANS

                        //abrir popup estado requerimiento
                        dialog.Dispose();

                        EstadoFinalizacionOT? estadoFinalizacionOT = null;

                        Interfaz<EstadoFinalizacionOT> interfazEstadoRequerimiento = new(() => estadoFinalizacionOT, (valor) => estadoFinalizacionOT = valor);

                        Interfaz<string?> interfazObservacionesTraza = new(() => observacionesTraza, (valor) => observacionesTraza = valor);

                        // A task counts as not done correctly when it is not done, has no
                        // completion record, or its record is not correct. Such tasks make the
                        // state or the reason required only when the matching task rule is also
                        // set on the OT.
                        await BasePopup.PushPopupAsync(new PopupEstadoFinalizacionOTVista(interfazEstadoRequerimiento, interfazObservacionesTraza, ot.FinalizarOtEstadoFinalizacionObligatorio == true || ot.EstadoFinalizacionObligatorioGenerico == true || ot.OTTareas.Any(tarea => !tarea.Realizada || tarea.TareaRealizacion is null || !tarea.TareaRealizacion.Correcto) && ot.FinalizarOtTareasNRIEstFinalizacionObligatorio == true, ot.FinalizarOtMotivoCambioEstadoObligatorio == true || ot.MotivoFinalizacionObligatorioGenerico == true || ot.OTTareas.Any(tarea => !tarea.Realizada || tarea.TareaRealizacion is null || !tarea.TareaRealizacion.Correcto) && ot.FinalizarOtTareasNRIMotivoCambioEstadoObligatorio == true));

                        // Reached only when the server time is past the service end date and the
                        // OT allows finishing out of tolerance.
                        ot.IdEstadoFinalizacionOT = IdEstadoFinalizacionOT = estadoFinalizacionOT?.Id;

                        ot.NombreEstadoFinalizacionOT = NombreEstadoFinalizacionOT = estadoFinalizacionOT?.Nombre;
                    }
                }
                else if (ot.FinalizarOtTareasNRI == true && ot.OTTareas.Any(tarea => !tarea.Realizada || tarea.TareaRealizacion is null || !tarea.TareaRealizacion.Correcto) && (ot.FinalizarOtTareasNRIEstFinalizacionObligatorio == true && IdEstadoFinalizacionOT is null || ot.FinalizarOtTareasNRIMotivoCambioEstadoObligatorio == true && observacionesTraza is null))
                {
                    //producirá error de validación luego si no hay estado de finalización seleccionado
                    if (ot.FinalizarOtTareasNRIEstFinalizacionObligatorio == true || ot.FinalizarOtTareasNRIMotivoCambioEstadoObligatorio == true)
                    {
                        //tiene seleccionada la opción de tolerancia NRI y alguna tarea está considerada NRI, hay que rellenar forzosamente el estado y tipostado de requerimiento, también se podria usar la opción de retornar
                        dialog.Dispose();

                        EstadoFinalizacionOT? estadoFinalizacionOT = null;

                        Interfaz<EstadoFinalizacionOT> interfazEstadoRequerimiento = new(() => estadoFinalizacionOT, (valor) => estadoFinalizacionOT = valor);

                        Interfaz<string?> interfazObservacionesTraza = new(() => observacionesTraza, (valor) => observacionesTraza = valor);

                        // Reached only when a task is not done correctly and a required state or
                        // reason is still missing. The popup then also honours the generic
                        // required flags.
                        await BasePopup.PushPopupAsync(new PopupEstadoFinalizacionOTVista(interfazEstadoRequerimiento, interfazObservacionesTraza, ot.EstadoFinalizacionObligatorioGenerico == true || ot.FinalizarOtTareasNRIEstFinalizacionObligatorio == true, ot.MotivoFinalizacionObligatorioGenerico == true || ot.FinalizarOtTareasNRIMotivoCambioEstadoObligatorio == true));

                        ot.IdEstadoFinalizacionOT = IdEstadoFinalizacionOT = estadoFinalizacionOT?.Id;

                        ot.NombreEstadoFinalizacionOT = NombreEstadoFinalizacionOT = estadoFinalizacionOT?.Nombre;
                    }
                }
            }
            else if (UtilidadesSeguridad.UsuarioTieneRegla(Constantes.REGLA_OT_GESTIONAR_ESTADO_FINALIZACION))
            {
                //la funcionalidad de tipos de datos de tareas no está activa, gestionar asignación del estado de finalización de la OT.
                if (IdEstadoFinalizacionOT is null)
                {
                    //comprobar si la OT está asociada a un proyecto y el estado de finalización es obligatorio cuando la fecha de finalización está pasada a la fecha fin + días de tolerancia
                    if (ServicioOT.EsProgramada(SolicitudTipo) && FechaInicioPrevista is not null && _FechaActualServidor > FechaInicioPrevista.Value.AddDays(DiasToleranciaPeriodo ?? 0))
                    {
                        // Example: a planned start on the 10th at 09:00 with DiasToleranciaPeriodo
                        // 3 asks for the state from the 13th at 09:00 onward. A null tolerance
                        // counts as 0 days.
                        dialog.Dispose();

                        EstadoFinalizacionOT? estadoFinalizacionOT = null;

                        Interfaz<EstadoFinalizacionOT> interfazEstadoRequerimiento = new(() => estadoFinalizacionOT, (valor) => estadoFinalizacionOT = valor);

                        Interfaz<string?> interfazObservacionesTraza = new(() => observacionesTraza, (valor) => observacionesTraza = valor);

                        // Under the rule path both the state and the reason are always required.
                        await BasePopup.PushPopupAsync(new PopupEstadoFinalizacionOTVista(interfazEstadoRequerimiento, interfazObservacionesTraza, true, true));

                        ot.IdEstadoFinalizacionOT = IdEstadoFinalizacionOT = estadoFinalizacionOT?.Id;

                        ot.NombreEstadoFinalizacionOT = NombreEstadoFinalizacionOT = estadoFinalizacionOT?.Nombre;
                    }

                    //comprobar si tiene alguna tarea con NRI, preguntar el estado de finalización sólo si el motivo no lo ha pedido
                    if (observacionesTraza is null && Tareas.Select(interfazTarea => interfazTarea.GetOTTarea()).Any(tarea => !ServicioTarea.EsTareaValida(tarea)))
                    {
                        //hay que rellenar forzosamente el estado y el motivo de requerimiento también se podria usar la opción de retornar
                        dialog.Dispose();

                        // This second check runs only when the deadline popup above did not
                        // already produce a reason, so a single popup is enough. It uses the view
                        // model's task list rather than ot.OTTareas.
                        EstadoFinalizacionOT? estadoFinalizacionOT = null;

                        Interfaz<EstadoFinalizacionOT> interfazEstadoRequerimiento = new(() => estadoFinalizacionOT, (valor) => estadoFinalizacionOT = valor);

                        Interfaz<string?> interfazObservacionesTraza = new(() => observacionesTraza, (valor) => observacionesTraza = valor);

                        await BasePopup.PushPopupAsync(new PopupEstadoFinalizacionOTVista(interfazEstadoRequerimiento, interfazObservacionesTraza, true, true));

                        ot.IdEstadoFinalizacionOT = IdEstadoFinalizacionOT = estadoFinalizacionOT?.Id;

                        ot.NombreEstadoFinalizacionOT = NombreEstadoFinalizacionOT = estadoFinalizacionOT?.Nombre;
                    }
                }
            }

            // Returns null when no popup was shown or the user gave no reason. The caller gets the
            // reason text only; the state is already stored on the OT.
            return observacionesTraza;
        }

        /// <summary>
        /// Gestiona el estado de finalización de la OT para el caso de cerrar OT
        /// </summary>
        /// <param name="ot"></param>
        /// <param name="dialog"></param>
        /// <returns></returns>
        private async Task<string> GestionarEstadoFinalizacionCerrarOt(OT ot, IHudDialog dialog)
        {
            Log.v("Gestionando estado finalización.");

            // Unlike finishing, closing has no token or rule check and no deadline checks. It only
            // applies the generic and task-based requirements.
            string? observacionesTraza = null;

            if (observacionesTraza is null)
            {
                //comprobar si debe rellenar el estado de finalización de la OT por estado NRI en las tareas de la OT, preguntar el estado de finalización sólo si el motivo no lo ha pedido
                if (ot.EstadoFinalizacionObligatorioGenerico == true && IdEstadoFinalizacionOT is null || ot.MotivoFinalizacionObligatorioGenerico == true)
                {
                    //producirá error de validación luego si no hay estado de finalización seleccionado
                    dialog.Dispose();

                    //ni siquiera comprobar si hay alguna tarea con NRI
                    //tipo de datos definidos, hay que rellenar forzosamente el estado y el tipo de estado de requerimiento si es necesario

                    //abrir popup estado requerimiento
                    EstadoFinalizacionOT? estadoFinalizacionOT = null;

                    Interfaz<EstadoFinalizacionOT> interfazEstadoRequerimiento = new(() => estadoFinalizacionOT, (valor) => estadoFinalizacionOT = valor);

                    Interfaz<string?> interfazObservacionesTraza = new(() => observacionesTraza, (valor) => observacionesTraza = valor);

                    await BasePopup.PushPopupAsync(new PopupEstadoFinalizacionOTVista(interfazEstadoRequerimiento, interfazObservacionesTraza, ot.EstadoFinalizacionObligatorioGenerico == true, ot.MotivoFinalizacionObligatorioGenerico == true));

                    ot.IdEstadoFinalizacionOT = IdEstadoFinalizacionOT = estadoFinalizacionOT?.Id;

                    ot.NombreEstadoFinalizacionOT = NombreEstadoFinalizacionOT = estadoFinalizacionOT?.Nombre;
                }
                else
                {
                    // The task-based popup opens only when the OT's close rule for tasks not done
                    // correctly is active, at least one task qualifies, and a state or a reason is
                    // required by that rule.
                    if (ot.CerrarOtTareasNRI == true && ot.OTTareas.Any(tarea => !tarea.Realizada || tarea.TareaRealizacion is null || !tarea.TareaRealizacion.Correcto) && (ot.CerrarOtTareasNRIEstFinalizacionObligatorio == true || ot.CerrarOtTareasNRIMotivoCambioEstadoObligatorio == true))
                    {
                        //producirá error de validación luego si no hay estado de finalización seleccionado
                        //tiene seleccionada la opción de tolerancia NRI y alguna tarea está considerada NRI, hay que rellenar forzosamente el estado y tipostado de requerimiento, también se podria usar la opción de retornar
                        dialog.Dispose();

                        EstadoFinalizacionOT? estadoFinalizacionOT = null;

                        Interfaz<EstadoFinalizacionOT> interfazEstadoRequerimiento = new(() => estadoFinalizacionOT, (valor) => estadoFinalizacionOT = valor);

                        Interfaz<string?> interfazObservacionesTraza = new(() => observacionesTraza, (valor) => observacionesTraza = valor);

                        await BasePopup.PushPopupAsync(new PopupEstadoFinalizacionOTVista(interfazEstadoRequerimiento, interfazObservacionesTraza, ot.CerrarOtTareasNRIEstFinalizacionObligatorio == true, ot.CerrarOtTareasNRIMotivoCambioEstadoObligatorio == true));

                        ot.IdEstadoFinalizacionOT = IdEstadoFinalizacionOT = estadoFinalizacionOT?.Id;

                        ot.NombreEstadoFinalizacionOT = NombreEstadoFinalizacionOT = estadoFinalizacionOT?.Nombre;
                    }
                }
            }

            return observacionesTraza;
        }

        /// <summary>
        /// Fills the sub-state picker from the local database, with a leading entry that stands for
        /// no selection.
        /// </summary>
        private async Task CargarValoresListaOtSubestados()
        {
            BaseDatosOtSubestado baseDatosOtSubestado = new BaseDatosOtSubestado();
            List<OTSubestado>? resultado = await baseDatosOtSubestado.ObtenerTodoAsync();

            // When the query returns null or an empty list, ListaOtSubestados keeps its previous
            // value. Even the placeholder entry is not added.
            if (resultado is not null && resultado.Count > 0)
            {
                List<OTSubestado> listaOtSubestado = new()
                {
                    new OTSubestado()
                    {
                        // The null Id marks the no-selection entry, and its name is the picker's
                        // title text.
                        Id = null,
                        Nombre = Traductor.Traducir("listaSelectorObjetos.titulo")
                    }
                };

                listaOtSubestado.AddRange(resultado);

                // Sorting by the nullable Id puts the null placeholder first, because LINQ orders
                // null before any value.
                ListaOtSubestados = new ObservableCollection<OTSubestado>(listaOtSubestado.OrderBy(otSubestado => otSubestado.Id));                                       
            }            
        }

        /// <summary>
        /// Comprueba si está abierto el Expander en el formulario y si lo está lo cierra
        /// </summary>
        /// <returns></returns>
        public override bool OnBackButtonPressed()
        {
            //si está abierto el Expander en el formulario lo cerramos
            if (BotonExpander is true)
            {
                // The first back press only collapses the expander. The base handling runs on the
                // next press.
                BotonExpander = false;

                return false;
            }
            else
            {
                return base.OnBackButtonPressed();
            }
        }
        
    }
}
