using System;
using System.Threading.Tasks;

using Controls.UserDialogs.Maui;

using Renrotix.Negocio.Servicio.ot2;
using Renrotix.Nucleo.Elementos;
using Renrotix.Nucleo.Modelo.ot2;
using Renrotix.Nucleo.Utilidades;
using Renrotix.Presentacion.Interfaz.ot2;
using Renrotix.Presentacion.Vista.Elemento;
using Renrotix.Presentacion.Vista.ot2.FichaOT;

namespace Renrotix.Presentacion.ModeloVista.ot2;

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
    
    /// <summary>
    /// Opens the document popup at most once: skipped while clicks are blocked or a
    /// PopupDocumentoVista is already the top modal page.
    /// </summary>
    public async Task AbrirPopupDocumento(OperacionFicha? operacion, InterfazDocumento interfazDocumento)
    {
        if (CanClick() && !UtilidadesPresentacion.PaginaModalEstaEnTop(typeof(PopupDocumentoVista)))
        {
            try
            {
                DisableClick();

                var solicitaDescripcion = InterfazOT.GetOT().DescripcionObligatoria ?? false;
                // -1 stands for no default document type when the order has none.
                var idTipodocDefecto = InterfazOT.GetOT().IdTipoDocumentoDefecto ?? -1;
                // With no operation given, an existing document (non-null Id) is modified and
                // anything else, including a null interfazDocumento, is created.
                operacion ??= interfazDocumento?.GetDocumento().Id != null ? OperacionFicha.Modificar : OperacionFicha.Crear;
                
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
        // A lock held by another app session is only dropped after the user confirms. Cancelling
        // the dialog leaves the order untouched.
        if (ot.IdAppSesionBloq != null && ot.IdAppSesionBloq != Renrotix.Nucleo.Ajustes.IdSesion && await UtilidadesDialogos.Pregunta(Renrotix.Recursos.Diccionario.Traductor.Traducir("fichaOT.asignarTecnicoOT.tituloPerderCambiosRealizados"), Renrotix.Recursos.Diccionario.Traductor.Traducir("fichaOT.asignarTecnicoOT.perderCambiosRealizados"), Renrotix.Recursos.Diccionario.Traductor.Traducir("general.continuar"), Renrotix.Recursos.Diccionario.Traductor.Traducir("general.cancelar")) == false)
        {
            return;
        }
        
        // Assigning to the current user takes the local AsignarOT path, with no confirmation or
        // connection check.
        if (tecnico?.IdUsuario != null && Renrotix.Nucleo.Ajustes.IdUsuario == tecnico?.IdUsuario)
        {
             await AsignarOT();
        }
        else
        {
            if (await UtilidadesDialogos.Pregunta(Renrotix.Recursos.Diccionario.Traductor.Traducir("mensajes.ot.asignarTecnico")) == false)
            {
                return;
            }
            // Assigning to another technician needs the server, so it stops here when offline.
            if (!await UtilidadesServicioWeb.HayConexionServidor())
            {
                await Renrotix.Nucleo.Utilidades.UtilidadesDialogos.AlertaAsync(Renrotix.Recursos.Diccionario.Traductor.Traducir("fichaOT.error.asignarSinConexion"));
                return;
            }
            
            Renrotix.Nucleo.Utilidades.Log.v("Asignar OT al Técnico " + tecnico.Id + ".");

            using (var alertaAsignacion = UserDialogs.Instance.Loading(Renrotix.Recursos.Diccionario.Traductor.Traducir("fichaOT.asignando")))
            {
                try
                {
                    // Unsaved edits or a pending sync are saved first, so the server assignment
                    // starts from the latest order.
                    if (OTModificada || ot.PendienteSinc)
                    {
                        ot = await GuardarOTYCargarDatosFichaOTYCelda(ot);
                    }
                    
                    // The server time is fetched once and used for both the unassignment and the
                    // assignment.
                    DateTime ahora = await servicioOT.ObtenerYComprobarFechaActualServidor(true);
                    
                    // An order held locally is unassigned and removed from the device before it
                    // goes to the other technician.
                    if (EnLocal)
                    {
                        await servicioOT.DesasignarOTYEliminarLocal(ot, ahora);
                    }
                    
                    ot = await servicioOT.AsignarOTServidor(ot, ahora, tecnico!.Id);
                    await CargarDatosFichaOTYCelda(ot);
                    InterfazOT.Seleccionada = false;
                }
                catch (Exception e)
                {
                    // On failure the form reloads from OldOT, so the screen does not show a
                    // half-assigned order.
                    await CargarDatosFichaOTYCelda(OldOT).CheckFire(VistaCancellationToken);
                    await TratarExcepcionAsync(e, "Error al asignar la OT a Técnico.");
                }
            }
        }
    }
}
