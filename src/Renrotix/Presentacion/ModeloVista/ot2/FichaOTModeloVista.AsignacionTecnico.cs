/*
 * Part of the work-order form view-model: it opens the document popup and hands the order to a
 * technician. The popup gets the add, modify and delete callbacks plus defaults read from the
 * current order. Assignment checks for a lock held by another session, asks for confirmation and
 * requires a server connection. It then saves pending changes, takes the server time, drops the
 * local copy when held locally, assigns on the server and reloads the form. On failure the form
 * reloads from OldOT.
 */
using System;
using System.Threading.Tasks;

using Controls.UserDialogs.Maui;

using RenleZa.Negocio.Servicio.ot2;
using RenleZa.Nucleo.Elementos;
using RenleZa.Nucleo.Modelo.ot2;
using RenleZa.Nucleo.Utilidades;
using RenleZa.Presentacion.Interfaz.ot2;
using RenleZa.Presentacion.Vista.Elemento;
using RenleZa.Presentacion.Vista.ot2.FichaOT;

namespace RenleZa.Presentacion.ModeloVista.ot2;

public partial class FichaOTModeloVista : BaseModeloVista
{
    public enum Solapa
    {
        General,
        Tareas,
        AplicaA,
        Documentos,
        DocumentosGama,
        Tecnicos,
        Objetos,
        Materiales,
        AtributosLibres,
    }
    
    public async Task AbrirPopupDocumento(InterfazDocumento interfazDocumento, OperacionFicha? operacion = null)
    {
        // Skips the request while clicks are blocked or this popup is already the top modal page,
        // so repeated taps cannot stack popups.
        if (CanClick() && !UtilidadesPresentacion.PaginaModalEstaEnTop(typeof(PopupDocumentoVista)))
        {
            try
            {
                // Clicks stay blocked while the popup is built; the finally block re-enables them
                // even when building or pushing throws.
                DisableClick();

                // A null description flag counts as false and a null default document type becomes
                // -1.
                var solicitaDescripcion = InterfazOT.GetOT().DescripcionObligatoria ?? false;
                var idTipodocDefecto = InterfazOT.GetOT().IdTipoDocumentoDefecto ?? -1;
                // With no operation given, a document that already has an Id opens as
                // Modificacion; a new document, or a null interfazDocumento, opens as Alta.
                operacion ??= interfazDocumento?.GetDocumento().Id != null ? OperacionFicha.Modificacion : OperacionFicha.Alta;
                
                BasePopup.PushPopup(new PopupDocumentoVista(interfazDocumento, operacion.Value, AgregarDocumento, ModificarDocumento, EliminarDocumento, solicitaDescripcion, idTipodocDefecto));
            }
            catch (Exception exception)
            {
                await TratarExcepcionAsync(exception, "Error al abrir popupTareaVista.");
            }
            finally
            {
                EnableClick();
            }
        }
    }
    
    public async Task AsignarOTTecnicoLista(Operario? tecnico)
    {
        ServicioOT servicioOT = new ServicioOT();
        
        var ot = await ObtenerOTDeFicha();
        // When the lock belongs to another session id, the user must accept losing those changes;
        // cancelling leaves everything untouched.
        if (ot.IdAppSesionBloq != null && ot.IdAppSesionBloq != RenleZa.Nucleo.Ajustes.IdSesion && await UtilidadesDialogos.Pregunta(RenleZa.Recursos.Diccionario.Traductor.Traducir("fichaOT.asignarTecnicoOT.tituloPerderCambiosRealizados"), RenleZa.Recursos.Diccionario.Traductor.Traducir("fichaOT.asignarTecnicoOT.perderCambiosRealizados"), RenleZa.Recursos.Diccionario.Traductor.Traducir("general.continuar"), RenleZa.Recursos.Diccionario.Traductor.Traducir("general.cancelar")) == false)
        {
            return;
        }
        
        // When the technician is the signed-in user, AsignarOT handles it, without the
        // confirmation or connection check below.
        if (tecnico?.IdUsuario != null && RenleZa.Nucleo.Ajustes.IdUsuario == tecnico?.IdUsuario)
        {
             await AsignarOT();
        }
        else
        {
            if (await UtilidadesDialogos.Pregunta(RenleZa.Recursos.Diccionario.Traductor.Traducir("mensajes.ot.asignarTecnico")) == false)
            {
                return;
            }
            if (!await UtilidadesServicioWeb.HayConexionServidor())
            {
                await RenleZa.Nucleo.Utilidades.UtilidadesDialogos.AlertaAsync(RenleZa.Recursos.Diccionario.Traductor.Traducir("fichaOT.error.asignarSinConexion"));
                return;
            }
            
            RenleZa.Nucleo.Utilidades.Log.v("Asignar OT al Técnico " + tecnico.Id + ".");

            using (var alertaAsignacion = UserDialogs.Instance.Loading(RenleZa.Recursos.Diccionario.Traductor.Traducir("fichaOT.asignando")))
            {
                try
                {
                    // Unsaved or unsynced changes are saved first, so the server assigns the
                    // current state.
                    if (OTModificada || ot.PendienteSinc)
                    {
                        ot = await GuardarOTYCargarDatosFichaOTYCelda(ot);
                    }
                    
                    DateTime ahora = await servicioOT.ObtenerYComprobarFechaActualServidor(true);
                    
                    if (EnLocal)
                    {
                        // A locally held order is unassigned and deleted locally with the same
                        // server timestamp before the server assignment.
                        await servicioOT.DesasignarOTYEliminarLocal(ot, ahora);
                    }
                    
                    ot = await servicioOT.AsignarOTServidor(ot, ahora, tecnico!.Id);
                    await CargarDatosFichaOTYCelda(ot);
                    InterfazOT.Seleccionada = false;
                }
                catch (Exception e)
                {
                    // Restores the form from OldOT, observing the view's cancellation token,
                    // before the error is reported.
                    await CargarDatosFichaOTYCelda(OldOT).CheckFire(VistaCancellationToken);
                    await TratarExcepcionAsync(e, "Error al asignar la OT a Técnico.");
                }
            }
        }
    }
}
