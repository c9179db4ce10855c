/*
 * Opens the popups and pages that edit a work order card, and applies their results back to it:
 * tasks, objects, technician hours, materials and attached files. Most entry points follow the
 * same guard: they check CanClick and whether the same popup is already on top, call DisableClick,
 * push the view, and call EnableClick in finally, so repeated taps cannot stack views. Popups
 * receive this view model, the shared collections (Objetos, Materiales and their removed lists)
 * and callbacks such as MarcarModificada… and Ordenar…, through which they report changes.
 * Attached files go from ControlMultimedia into AgregarArchivo and then to the document popup,
 * while AgregarDocumento and EliminarDocumento sort files into three lists by extension. Most
 * changes set OTModificada.
 */
#region

using System.ComponentModel.Design;
using RenleZa.Nucleo;
using RenleZa.Nucleo.Componentes;
using RenleZa.Nucleo.Modelo;
using RenleZa.Nucleo.Componentes;
using RenleZa.Nucleo.Modelo.ot2;
using RenleZa.Nucleo.Utilidades;
using RenleZa.Negocio.Servicio;
using RenleZa.Negocio.Servicio.ot2;
using RenleZa.Presentacion.Controles;
using RenleZa.Presentacion.Interfaz.ot2;
using RenleZa.Presentacion.Vista.Elemento;
using RenleZa.Presentacion.Vista.ot2;
using RenleZa.Presentacion.Vista.ot2.Elemento.ListaSelector;
using RenleZa.Presentacion.Vista.ot2.FichaOT;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Storage;
using RenleZa.Recursos.Diccionario;
using static RenleZa.Presentacion.Vista.Elemento.BasePopup;
using OpenFileRequest = Microsoft.Maui.ApplicationModel.OpenFileRequest;



#endregion

namespace RenleZa.Presentacion.ModeloVista.ot2;

public partial class FichaOTModeloVista : BaseModeloVista
{
    /// <summary>
    /// Opens the task popup for a task already in the list. Each required-field flag of the OT is
    /// read as a nullable and treated as false when unset, and the realization task id becomes -1
    /// when unset.
    /// </summary>
    private async Task SeleccionarTarea(InterfazTarea interfazTarea)
    {
        if (!CanClick())
            return;

        // Returns if a PopupTareaVista is already the top modal page, so a second tap cannot push
        // a duplicate.
        if (UtilidadesPresentacion.PaginaModalEstaEnTop(typeof(PopupTareaVista)))
            return;

        try
        {
            // The HasValue check maps null to false. For example, an OT with
            // EstadoRealizacionObligatorio null opens the popup with that requirement off.
            var estadoRealizacionObligatorio = InterfazOT.GetOT().EstadoRealizacionObligatorio.HasValue 
                ? InterfazOT.GetOT().EstadoRealizacionObligatorio!.Value
                : false;

            var valorLecturaObligatorio = InterfazOT.GetOT().ValorLecturaObligatorio.HasValue
                ? InterfazOT.GetOT().ValorLecturaObligatorio!.Value
                : false;

            var observacionesObligatorias = InterfazOT.GetOT().ObservacionesObligatorias.HasValue
                ? InterfazOT.GetOT().ObservacionesObligatorias!.Value
                : false;

            var observacionesTareaObligatorias = InterfazOT.GetOT().ObservacionesTareaObligatorias.HasValue
                ? InterfazOT.GetOT().ObservacionesTareaObligatorias!.Value
                : false;
            
            var observacionesObligatoriasEstadoRealizacionIncorrecto = InterfazOT.GetOT().ObservacionesObligatoriasEstadoRealizacionIncorrecto.HasValue
                ? InterfazOT.GetOT().ObservacionesObligatoriasEstadoRealizacionIncorrecto!.Value
                : false;

            // -1 is passed as the task id when the OT has no IdOtTareaRealizacion.
            var idTarea = InterfazOT.GetOT().IdOtTareaRealizacion.HasValue
                ? InterfazOT.GetOT().IdOtTareaRealizacion!.Value
                : -1;

            // Clicks are disabled only after the flags are read. If a read throws, the finally
            // block still re-enables clicks.
            DisableClick();

            // A task with an Id opens with the card's current Operacion. A task without an Id
            // still opens as Modificacion, never Alta, because Alta is only used by AnadirTarea.
            if (interfazTarea.Id.HasValue)
            {
                PushPopup(new PopupTareaVista(interfazTarea, this, Operacion, PendienteSincronizar,
                    estadoRealizacionObligatorio, valorLecturaObligatorio, observacionesObligatorias, idTarea,
                    observacionesObligatoriasEstadoRealizacionIncorrecto, observacionesTareaObligatorias));
            }
            else
            {
                PushPopup(new PopupTareaVista(interfazTarea, this, OperacionFicha.Modificacion, PendienteSincronizar,
                    estadoRealizacionObligatorio, valorLecturaObligatorio, observacionesObligatorias, idTarea,
                    observacionesObligatoriasEstadoRealizacionIncorrecto, observacionesTareaObligatorias));
            }
        }
        catch (Exception e)
        {
            await TratarExcepcionAsync(e, "Error al abrir popupTareaVista.");
        }
        finally
        {
            EnableClick();
        }
    }

    /// <summary>
    /// Opens the task popup with no task and OperacionFicha.Alta, passing the same OT flags and id
    /// as SeleccionarTarea. Here clicks are disabled before the flags are read.
    /// </summary>
    private async Task AnadirTarea()
    {
        if (!CanClick() || UtilidadesPresentacion.PaginaModalEstaEnTop(typeof(PopupTareaVista)))
            return;

        try
        {
            DisableClick();

            var estadoRealizacionObligatorio = InterfazOT.GetOT().EstadoRealizacionObligatorio.HasValue 
                ? InterfazOT.GetOT().EstadoRealizacionObligatorio!.Value
                : false;

            var valorLecturaObligatorio = InterfazOT.GetOT().ValorLecturaObligatorio.HasValue
                ? InterfazOT.GetOT().ValorLecturaObligatorio!.Value
                : false;

            var observacionesObligatorias = InterfazOT.GetOT().ObservacionesObligatorias.HasValue
                ? InterfazOT.GetOT().ObservacionesObligatorias!.Value
                : false;

            var observacionesTareaObligatorias = InterfazOT.GetOT().ObservacionesTareaObligatorias.HasValue
                    ? InterfazOT.GetOT().ObservacionesTareaObligatorias!.Value
                    : false;
            
            var observacionesObligatoriasEstadoRealizacionIncorrecto = InterfazOT.GetOT().ObservacionesObligatoriasEstadoRealizacionIncorrecto.HasValue
                ? InterfazOT.GetOT().ObservacionesObligatoriasEstadoRealizacionIncorrecto!.Value
                : false;

            var idTarea = InterfazOT.GetOT().IdOtTareaRealizacion.HasValue
                ? InterfazOT.GetOT().IdOtTareaRealizacion!.Value
                : -1;

            PushPopup(new PopupTareaVista(this, OperacionFicha.Alta, PendienteSincronizar, estadoRealizacionObligatorio,
            valorLecturaObligatorio, observacionesObligatorias, idTarea, observacionesObligatoriasEstadoRealizacionIncorrecto, observacionesTareaObligatorias));
        }
        catch (Exception e)
        {
            await TratarExcepcionAsync(e, "Error al abrir popupTareaVista.");
        }
        finally
        {
            EnableClick();
        }
    }

    /// <summary>
    /// Shows the object selector page for picking an object. The server connection is checked
    /// first, and without it only a toast appears and CanClick is never consulted. The selector is
    /// pushed as a normal navigation page, not a modal popup, and gets the callback to run with the
    /// chosen object.
    /// </summary>
    private async Task AbrirPopupBuscarObjeto(Func<Objeto, Task<bool>> objetoSeleccionado)
    {
        var servicioObjeto = new ServicioObjeto();

        var hayConexionServidor =
            await UtilidadesServicioWeb.HayConexionServidor();

        if (hayConexionServidor)
        {
            if (!CanClick() || UtilidadesPresentacion.PaginaEstaEnTop(typeof(ListaSelectorObjetosVista)))
                return;

            try
            {
                DisableClick();
                
                // The ids of objects already attached to the card are passed to the selector.
                var listaIds = Objetos
                    .Select(objeto => objeto.Id)
                    .ToList();

                // When the card has no space, an empty Espacio is passed instead of null.
                // Otherwise the Espacio carries the card's id and identifier name.
                var espacio = IdEspacio is null
                    ? new Espacio()
                    : new Espacio()
                    {
                        Id = IdEspacio,
                        NombreIdentificador = NombreIdentificadorEspacio
                    };

                // The family filter is built the same way: an empty Familia when IdFamilia is
                // null, otherwise one with the id and both names.
                var familia = IdFamilia is null
                    ? new Familia()
                    : new Familia(IdFamilia, NombreFamilia, NombreRecursivoFamilia);

                // Clicks are re-enabled in finally as soon as the push completes, not when the
                // user leaves the selector.
                await Application.Current.MainPage.Navigation.PushAsync(
                    new ListaSelectorObjetosVista(objetoSeleccionado, false, listaIds, espacio, familia));
                    
            }
            catch (Exception e)
            {
                TratarExcepcion(e, "Error al abrir ListaSelectorObjetosVista.");
            }
            finally
            {
                EnableClick();
            }
        }
        else
        {
            UtilidadesDialogos.Toast(Traductor.Traducir("fichaOT.error.consultaObjetosSinConexion"));
        }
    }

    /// <summary>
    /// Selection callback that replaces the card's objects instead of adding to them. After Clear
    /// the duplicate check cannot match, and the list count becomes 1, so the chosen object always
    /// sets the card's space and zone.
    /// </summary>
    public async Task<bool> ObjetoSeleccionadoFichaOTAsync(Objeto objeto)
    {
        Objetos.Clear();

        return await ObjetoSeleccionadoAsync(objeto);
    }

    /// <summary>
    /// Adds a selected object to Objetos. If an object with an equal Id is already present, it
    /// shows an alert and returns false. Otherwise it adds the object, updates ObjetosVacio, marks
    /// the OT modified, reorders and returns true. Id is nullable, and Nullable Equals treats two
    /// missing values as equal, so a second object without an Id is rejected as a duplicate.
    /// </summary>
    public async Task<bool> ObjetoSeleccionadoAsync(Objeto objeto)
    {
        var existeObjeto = Objetos
            .ToList()
            .Exists(obj => obj.Id.Equals(objeto.Id));
        
        if (existeObjeto)
        {
            await UtilidadesDialogos.AlertaAsync(Traductor.Traducir("mensajes.objeto.introducido"));
            return false;
        }

        if(Objetos != null)
        {
            Objetos.Add(objeto);

            // Only the first object in the list sets the card's space, zone and Objeto. For
            // example, adding an object with IdEspacio 5 to an empty list sets IdEspacio to 5, and
            // a second object with IdEspacio 7 leaves it at 5.
            if (Objetos.Count == 1)
            {
                // Eliminar zona si el nuevo objeto pertenece a otro espacio
                if (!IdEspacio.Equals(objeto.IdEspacio))
                {
                    EliminarZona();
                }

                IdEspacio = objeto.IdEspacio;
                NombreIdentificadorEspacio = objeto.NombreIdentificadorEspacio;

                // The zone is overwritten only when the object has one. Otherwise the card keeps
                // its zone, unless EliminarZona has just cleared it because the space changed.
                if (objeto.IdZona != null)
                {
                    IdZona = objeto.IdZona;
                    NombreIdentificadorZona = objeto.NombreIdentificadorZona;
                }

                Objeto = objeto;
            }
        }

        // Recomputed after every add, so bindings to ObjetosVacio follow the list.
        ObjetosVacio = Objetos is null || !Objetos.Any();
        OTModificada = true;
        OrdenarObjetos();
        return true;
    }

    /// <summary>
    /// Opens an attached file in one of three ways. An image already held in memory opens in
    /// VisualizadorImagen. A document with a local path opens in an external app, or its path is
    /// cleared if the file is gone. Any other document is downloaded into its wrapper when the
    /// server is reachable.
    /// </summary>
    private async Task AbrirDocumento(InterfazDocumento iDocumento)
    {
        if (!CanClick() ||
            UtilidadesPresentacion.PaginaEstaEnTop(typeof(VisualizadorImagen)))
            return;

        DisableClick();

        try
        {

        var documento = iDocumento.GetDocumento();

        if(documento is Documento<ImageSource> imagen && imagen.Contenido != null)
        {
            // The second argument is true when the document has no Id. The title joins name and
            // extension, so "foto" and "jpg" give "foto.jpg". EliminarImagen removes the wrapper
            // from ListaImagenes, so a delete in the viewer also updates the card's list.
            var visualizadorImagen = new VisualizadorImagen(imagen.Contenido, !documento.Id.HasValue, documento.Nombre + "." + documento.Extension)
            {
                EliminarImagen = () =>
                {
                    ListaImagenes.Remove(iDocumento);
                }
            };

            await Application.Current.MainPage.Navigation.PushAsync(visualizadorImagen);
        }
        else if (documento?.Path != null)
        {
            // When the stored path no longer exists on disk, the path is cleared through
            // ServicioDocumento and a change to "Imagen" is raised so bound views refresh. The
            // file is not opened on this tap.
            if (!File.Exists(documento.Path))
            {
                await ServicioDocumento.ActualizarPath(iDocumento.GetDocumento(), null);
                iDocumento.OnPropertyChanged("Imagen");
            }
            else
            {
                // The platform Launcher hands the local file to whatever app the system picks for
                // it.
                var abrirArchivoRequest = new OpenFileRequest()
                {
                    File = new ReadOnlyFile(documento?.Path)
                };

                await Launcher.OpenAsync(abrirArchivoRequest);
            }
        }
        else
        {
            var isConnected =
                await UtilidadesServicioWeb.HayConexionServidor();
            if (isConnected)
            {
                try
                {
                    UtilidadesDialogos.Toast(Traductor.Traducir("fichaOT.descargandoDocumento"));
                    iDocumento.MostrarCargando = true;

                    var servicioDocumento = new ServicioDocumento();

                    // Images and other files are fetched through different service methods, and
                    // the result replaces the wrapped document through SetDocumento.
                    // MostrarCargando is reset on both the success path and the error path, so the
                    // loading indicator does not stay on.
                    if (UtilidadesArchivos.EsImagen(documento.Extension))
                    {
                        var documentoDownloaded = await servicioDocumento.ObtenerDocumentoImagen(documento);
                        
                        iDocumento.SetDocumento(documentoDownloaded);
                    }
                    else
                    {
                        var documentoDownloaded = await servicioDocumento.ObtenerDocumento(documento);
                        
                        iDocumento.SetDocumento(documentoDownloaded);
                    }

                    iDocumento.MostrarCargando = false;
                }
                catch (Exception e)
                {
                    iDocumento.MostrarCargando = false;
                    // Download failures are handled here, so the outer catch only sees errors from
                    // the other branches.
                    await TratarExcepcionAsync(e, "Error al descargar el documento.");
                }
            }
            else
            {
                UtilidadesDialogos.Toast(Traductor.Traducir("fichaOT.error.sinConexionDescargarDocumento"));
            }
        }

        }
        catch (Exception e)
        {
            await TratarExcepcionAsync(e, "Error al abrir el documento.");
        }
        finally
        {
            // Clicks are re-enabled even when opening the document fails.
            EnableClick();
        }
    }

    /// <summary>
    /// Opens the file picker. Each picked file goes to AgregarArchivo with the size limit on.
    /// Unlike the popup openers, this method has no CanClick guard.
    /// </summary>
    private async Task AdjuntarDocumentoCarpeta()
    {
        try
        {
            var multimedia = new ControlMultimedia();
            multimedia.DocumentoObtenido = AgregarArchivo;
            multimedia.LimitarTamanoMaximoArchivo = true;
            await multimedia.AbrirExplorador();
        }
        catch (Exception e)
        {
            TratarExcepcion(e, "Error al abrir el explorador.");
        }
    }

    /// <summary>
    /// Same flow as AdjuntarDocumentoCarpeta, but the file comes from the camera.
    /// </summary>
    private async Task AdjuntarImagenCamara()
    {
        try
        {
            var multimedia = new ControlMultimedia();
            multimedia.DocumentoObtenido = AgregarArchivo;
            multimedia.LimitarTamanoMaximoArchivo = true;
            await multimedia.AbrirCamara();
        }
        catch (Exception e)
        {
            TratarExcepcion(e, "Error al abrir la cámara.");
        }
    }

    /// <summary>
    /// Builds a Documento from the picked file's name and path, taking the extension from the path,
    /// wraps it by kind, and opens the document popup in Alta mode.
    /// </summary>
    private void AgregarArchivo(DocumentoStream documentoStream)
    {
        try
        {
            var nuevoDocumento = new Documento
            {
                Nombre = documentoStream.Nombre,
                Path = documentoStream.Path,
                Extension = UtilidadesArchivos.ObtenerExtension(documentoStream.Path)
            };

            InterfazDocumento? interfazDocumento = null;

            if (UtilidadesArchivos.EsDocumento(nuevoDocumento.Extension))
            {
                interfazDocumento = new InterfazDocumento(nuevoDocumento);
            }
            else if (UtilidadesArchivos.EsImagen(nuevoDocumento.Extension))
            {
                Documento<ImageSource>? documentoImagen = null;

                // An image with a blank path gets no decoded content, so the ?? below falls back
                // to wrapping the plain Documento.
                if(!string.IsNullOrWhiteSpace(documentoStream.Path))
                {
                    ImageSource imagenOrigen = Codificador.StreamToImageSource(documentoStream.Stream);
                    documentoImagen = new Documento<ImageSource>(nuevoDocumento, imagenOrigen);
                }

                interfazDocumento = new InterfazDocumento(documentoImagen ?? nuevoDocumento);
            }
            else
            {
                interfazDocumento = new InterfazDocumento(nuevoDocumento);
            }

            if (interfazDocumento != null)
                AbrirPopupDocumento(interfazDocumento, OperacionFicha.Alta);
        }
        catch (Exception e)
        {
            TratarExcepcion(e, "Error al abrir Documento.");
        }
    }

    /// <summary>
    /// Adds a confirmed document to the list for its extension: documents, images or other files.
    /// The list is rebuilt from all its items plus the new one and reset sorted by Nombre, so names
    /// "b", "a" plus "c" end as a, b, c. The section is then expanded, the OT marked modified and a
    /// toast shown.
    /// </summary>
    private void AgregarDocumento(InterfazDocumento iDocumento)
    {
        try
        {
            var documento = iDocumento.GetDocumento();
            if (UtilidadesArchivos.EsDocumento(documento.Extension))
            {
                var listaDocumentos = ListaDocumentos.GetTotalItems();
                listaDocumentos.Add(iDocumento);
                ListaDocumentos.Reset(listaDocumentos.OrderBy(f => f.Nombre));
                ListaDocumentos.Expandido = true;
            }
            else if (UtilidadesArchivos.EsImagen(documento.Extension))
            {
                var listaImagenes = ListaImagenes.GetTotalItems();
                listaImagenes.Add(iDocumento);
                ListaImagenes.Reset(listaImagenes.OrderBy(f => f.Nombre));
                ListaImagenes.Expandido = true;
            }
            else
            {
                var listaOtrosArchivos = ListaOtrosArchivos.GetTotalItems();
                listaOtrosArchivos.Add(iDocumento);
                ListaOtrosArchivos.Reset(listaOtrosArchivos.OrderBy(f => f.Nombre));
                ListaOtrosArchivos.Expandido = true;
            }

            OTModificada = true;
            UtilidadesDialogos.Toast(Traductor.Traducir("popupDocumento.documentoAnadido"));
        }
        catch (Exception e)
        {
            TratarExcepcion(e, "Error al eliminar archivo.");
        }
    }

    /// <summary>
    /// Does not read its parameter. It only marks the OT modified and shows the toast.
    /// </summary>
    private void ModificarDocumento(InterfazDocumento iDocumento)
    {
        try
        {
            OTModificada = true;
            UtilidadesDialogos.Toast(Traductor.Traducir("popupDocumento.documentoModificado"));
        }
        catch (Exception e)
        {
            TratarExcepcion(e, "Error al eliminar archivo.");
        }
    }

    /// <summary>
    /// Removes the wrapper from the list its extension maps to. The OT is flagged and the toast
    /// shown only when operacion is Modificacion. Removing a file in Alta mode, or with any other
    /// operation value, leaves OTModificada unchanged.
    /// </summary>
    private void EliminarDocumento(InterfazDocumento interfazDocumento, OperacionFicha operacion)
    {
        try
        {
            var documento = interfazDocumento.GetDocumento();
            if (UtilidadesArchivos.EsDocumento(documento.Extension))
            {
                ListaDocumentos.Remove(interfazDocumento);
            }
            else if (UtilidadesArchivos.EsImagen(documento.Extension))
            {
                ListaImagenes.Remove(interfazDocumento);
            }
            else
            {
                ListaOtrosArchivos.Remove(interfazDocumento);
            }

            if (!operacion.Equals(OperacionFicha.Alta) && operacion.Equals(OperacionFicha.Modificacion))
            {
                OTModificada = true;
                UtilidadesDialogos.Toast(Traductor.Traducir("popupDocumento.documentoEliminado"));
            }
        }
        catch (Exception e)
        {
            TratarExcepcion(e, "Error al eliminar archivo.");
        }
    }

    /// <summary>
    /// Opens the technician hours popup. An existing record opens as Alta when the card is EnLocal
    /// and as Modificacion otherwise, and a new record always opens as Alta. The responsible
    /// technician is passed as a lambda, so it is built from IdTecnicoResponsable when the popup
    /// calls it, and is null if there is none.
    /// </summary>
    private async Task AbrirPopupFichaHorasTecnico(InterfazRegistroHorasTecnico? interfazRegistroHorasTecnico = null)
    {
        if (!CanClick() || UtilidadesPresentacion.PaginaModalEstaEnTop(typeof(PopupRegistroHorasTecnicoVista)))
            return;

        try
        {
            DisableClick();

            if (interfazRegistroHorasTecnico != null)
                PushPopup(new PopupRegistroHorasTecnicoVista(interfazRegistroHorasTecnico, EnLocal ? OperacionFicha.Alta : OperacionFicha.Modificacion,
                    () => IdTecnicoResponsable is null ? null : new Operario(IdTecnicoResponsable.Value, NombreTecnicoResponsable),
                    MarcarModificadaRegistroHorasTecnicos, this));
            else
                PushPopup(new PopupRegistroHorasTecnicoVista(OperacionFicha.Alta,
                    () => IdTecnicoResponsable is null ? null : new Operario(IdTecnicoResponsable.Value, NombreTecnicoResponsable),
                    MarcarModificadaRegistroHorasTecnicos, this));
        }
        catch (Exception e)
        {
            await TratarExcepcionAsync(e, "Error al abrir Registro de horas.");
        }
        finally
        {
            EnableClick();
        }
    }

    /// <summary>
    /// Opens the object popup with the shared Objetos and ObjetosEliminados collections and
    /// callbacks to mark changes and reorder. An object with an Id opens with the card's Operacion,
    /// one without an Id as Alta, and a null argument opens a blank popup in Alta. PushPopupAsync
    /// is awaited, so clicks come back after the push completes.
    /// </summary>
    private async Task AbrirPopupFichaObjeto(Objeto? objeto = null)
    {
        if (!CanClick() || UtilidadesPresentacion.PaginaModalEstaEnTop(typeof(PopupFichaObjetoVista)))
            return;

        try
        {
            DisableClick();

            if (objeto != null)
            {
                var operacionObjeto = objeto.Id.HasValue ? Operacion : OperacionFicha.Alta;

                await PushPopupAsync(new PopupFichaObjetoVista(Objetos, objeto, operacionObjeto, MarcarModificadaObjetos,OrdenarObjetos, ObjetosEliminados));
            }
            else
                await PushPopupAsync(new PopupFichaObjetoVista(Objetos, OperacionFicha.Alta, MarcarModificadaObjetos, OrdenarObjetos, ObjetosEliminados));
            
        }
        catch (Exception e)
        {
            TratarExcepcion(e, "Error al abrir PopupFichaObjetoVista.");
        }
        finally
        {
            EnableClick();
        }
    }

    /// <summary>
    /// Opens the object popup only for an operation linked to an object. The operation is converted
    /// to an Objeto and handled like AbrirPopupFichaObjeto. For a null operation or one without
    /// IdObjeto nothing is pushed and clicks are simply re-enabled.
    /// </summary>
    private async Task AbrirPopupFichaOperacion(OTOperacion? otOperacion = null)
    {
        if (!CanClick() || UtilidadesPresentacion.PaginaModalEstaEnTop(typeof(PopupFichaObjetoVista)))
            return;

        try
        {
            DisableClick();

            if (otOperacion != null)
            {
                if (otOperacion.IdObjeto!=null)
                {
                    var objeto = OTOperacion.ParseOtOperacionObjetoToObjeto(otOperacion);
                    var operacionObjeto = objeto.Id.HasValue ? Operacion : OperacionFicha.Alta;

                    await PushPopupAsync(new PopupFichaObjetoVista(Objetos, objeto, operacionObjeto, MarcarModificadaObjetos, OrdenarObjetos, ObjetosEliminados));
                }
                    
            }
        }
        catch (Exception e)
        {
            TratarExcepcion(e, "Error al abrir PopupFichaObjetoVista.");
        }
        finally
        {
            EnableClick();
        }
    }

    /// <summary>
    /// Opens the material popup. The configured version, compared against a version constant,
    /// decides which constructor is used: when it meets the threshold, CodigoDivisa is passed as an
    /// extra argument. In both branches an existing material uses the card's Operacion and a new
    /// one uses Alta.
    /// </summary>
    private void AbrirPopupMaterial(InterfazMaterial? material = null)
    {
        if (!CanClick() || UtilidadesPresentacion.PaginaModalEstaEnTop(typeof(PopupMaterialVista)))
            return;

        try
        {
            DisableClick();

            if (UtilidadesSeguridad.ComprobarVersionRenrotixMayorIgual(Ajustes.VersionRenrotix, Constantes.VERSION_RENROTIX_12_6))
            {
                if (material != null)
                    PushPopup(new PopupMaterialVista(Materiales, MaterialesEliminados, EnLocal, material, Operacion,
                        OrdenarMateriales, MarcarModificadaMateriales, Id, IdTipoMovimiento, IdSubtipoMovimiento, CodigoDivisa));
                else
                    PushPopup(new PopupMaterialVista(Materiales, MaterialesEliminados, EnLocal, OperacionFicha.Alta,
                        OrdenarMateriales, MarcarModificadaMateriales, Id, IdTipoMovimiento, IdSubtipoMovimiento, CodigoDivisa));
            }
            else
            {
                if (material != null)
                    PushPopup(new PopupMaterialVista(Materiales, MaterialesEliminados, EnLocal, material, Operacion,
                        OrdenarMateriales, MarcarModificadaMateriales, Id, IdTipoMovimiento, IdSubtipoMovimiento));
                else
                    PushPopup(new PopupMaterialVista(Materiales, MaterialesEliminados, EnLocal, OperacionFicha.Alta,
                        OrdenarMateriales, MarcarModificadaMateriales, Id, IdTipoMovimiento, IdSubtipoMovimiento));
            }
            
        }
        catch (Exception e)
        {
            TratarExcepcion(e, "Error al abrir PopupFichaObjetoVista.");
        }
        finally
        {
            EnableClick();
        }
    }
    
    /// <summary>
    /// Toast-only helpers for an object's validation state. They change no state.
    /// </summary>
    private void MensajePendienteValidar()
    {
        UtilidadesDialogos.Toast(Traductor.Traducir("fichaOT.objetos.mensajePendienteValidar"));

    }
    private void MostrarMensajeValidacionIncorrecta()
    {
        UtilidadesDialogos.Toast(Traductor.Traducir("fichaOT.objetos.mensajeValidacionIncorrecta"));
    }

}
