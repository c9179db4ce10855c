/*
 * Validation, selection and setup logic for the OT record screen. Before finishing or closing,
 * checks run in a fixed order and throw ElneTia with a translated message at the first failure.
 * Object and material removals are queued in lists of deleted items. Popup selectors hand back the
 * chosen technician, space, family, service type or zone through callbacks that copy its fields
 * into the view model. Scanned QR codes add objects, and after loading, tab and button visibility
 * is set from EstadoOT and EnLocal. Every change sets OTModificada, and the
 * CanClick/DisableClick/EnableClick guard stops a second tap from opening the same popup twice.
 */
using RenleZa.Nucleo.Componentes;
using RenleZa.Nucleo.Elementos;
using RenleZa.Nucleo.Modelo;
using RenleZa.Nucleo.Modelo.ot2;
using RenleZa.Nucleo.Utilidades;
using RenleZa.Presentacion.Interfaz.ot2;
using RenleZa.Presentacion.Vista.Elemento;
using RenleZa.Presentacion.Vista.Elemento.ListaSelector;
using RenleZa.Presentacion.Vista.ot2;
using RenleZa.Presentacion.Vista.ot2.Elemento.ListaSelector;
using RenleZa.Recursos.Diccionario;
using RenleZa.ServicioWeb.ModeloJson.ot2;
using Microsoft.Maui.Controls;
using MoreLinq;
using Newtonsoft.Json;
using Plugin.NFC;
using NFCNDEF = Plugin.NFC.NFCNDEF;
using RenleZa.Nucleo;

namespace RenleZa.Presentacion.ModeloVista.ot2
{
    public partial class FichaOTModeloVista : BaseModeloVista
    {
        #region BASE

        /// <summary>
        /// The check runs only when AsociarObjetoObligatorio is true; a null flag skips it. An
        /// empty Objetos list and a list where no object has Validado == true throw the same
        /// message, so passing needs at least one validated object.
        /// </summary>
        private void ValidarObjetoObligatorio()
        {
            if (AsociarObjetoObligatorio != null && (bool)AsociarObjetoObligatorio) 
            {
                #region Objetos
                if (Objetos.Count == 0)
                {
                    throw new ElneTia(Traductor.Traducir("fichaOT.general.validarObligatoriedadObjeto"));
                }
                if (Objetos.Any(ot => ot.Validado == true) == false)
                {
                    throw new ElneTia(Traductor.Traducir("fichaOT.general.validarObligatoriedadObjeto"));
                }
                #endregion
            }
        }
        /// <summary>
        /// The zone check always runs first, whatever the user's rules. The attached-document
        /// requirement applies only to users without the unrestricted finish/close rule. The
        /// task-field validation runs last. Each step throws on failure, so a later step never runs
        /// after an earlier one fails.
        /// </summary>
        private void ConfiguracionGamaTipoOtFinalizarOt(Nucleo.Modelo.ot2.OT ot)
        {
            ValidacionZonaObligatoriaFinalizarCerrarOt(ot);
            if (!UtilidadesSeguridad.UsuarioTieneRegla(Constantes.REGLA_APP_OT_2_MANT_PERMITE_FINALIZAR_CERRAR_OT_SIN_RESTRICCIONES))
            {
                if (ot.ObligadoAdjuntarDocumentoFinalizar != null && (bool)ot.ObligadoAdjuntarDocumentoFinalizar)
                {
                    // A null Documentos list counts the same as an empty one.
                    if (ot.Documentos == null || ot.Documentos.Count < 1)
                    {
                        throw new ElneTia(Traductor.Traducir("fichaOT.documentacionRequerida.finalizar"), Traductor.Traducir("fichaOT.documentacionRequeridaTitulo.finalizar"));
                    }
                }
            }
            ValidacionCamposObligatoriosTareas(ot, Traductor.Traducir("fichaOT.operacionFinalizar"));
        }

        /// <summary>
        /// The three task checks run in this order: realization state, reading value, then
        /// observations for incorrect results. Before throwing, each check sets Correcto = false on
        /// the offending tasks, so the marks stay on the tasks after the exception. The operacion
        /// text is passed into the message so finishing and closing share the check. Users with the
        /// unrestricted rule skip all three checks.
        /// </summary>
        private void ValidacionCamposObligatoriosTareas(Nucleo.Modelo.ot2.OT ot, string operacion)
        {
            if (!UtilidadesSeguridad.UsuarioTieneRegla(Constantes.REGLA_APP_OT_2_MANT_PERMITE_FINALIZAR_CERRAR_OT_SIN_RESTRICCIONES))
            {
                if (ot.EstadoRealizacionObligatorio != null && (bool)ot.EstadoRealizacionObligatorio)
                {
                    // Any task with no TareaRealizacion fails this check when the OT requires a
                    // realization state.
                    if (Tareas.Any(tarea => tarea.TareaRealizacion == null))
                    {
                        Tareas.ForEach(tarea =>
                        {
                            if (tarea.TareaRealizacion == null)
                            {
                                tarea.Correcto = false;
                            }
                        });
                        throw new ElneTia(Traductor.Traducir("fichaOT.estadoRealizacionObligatorio", operacion), Traductor.Traducir("fichaOT.estadoRealizacionObligatorioTitulo"));
                    }
                }
                if (ot.ValorLecturaObligatorio != null && (bool)ot.ValorLecturaObligatorio)
                {
                    // A task fails only if it requires a reading and its OT task has a
                    // TipoDatoSencillo. Where that type's Id is 2, the value is read from the
                    // task's ValorLectura; for any other Id, from the OT task's Valor. For
                    // example, RequiereLectura true, Id 2 and ValorLectura null fails, while Id 2
                    // with ValorLectura set and Valor null passes. Tasks with no TipoDatoSencillo
                    // never fail this check.
                    if (Tareas.Any(tarea => (tarea.RequiereLectura && tarea.GetOTTarea().TipoDatoSencillo != null && (((long)2).Equals(tarea.GetOTTarea().TipoDatoSencillo.Id) && tarea.ValorLectura == null)) ||
                        (tarea.RequiereLectura && tarea.GetOTTarea().TipoDatoSencillo != null && (!((long)2).Equals(tarea.GetOTTarea().TipoDatoSencillo.Id) && tarea.GetOTTarea().Valor == null))))
                    {
                        Tareas.ForEach(tarea =>
                        {
                            // This repeats the exact condition of the Any test above, so only the
                            // tasks that caused the failure are marked.
                            if ((tarea.RequiereLectura && tarea.GetOTTarea().TipoDatoSencillo != null && (((long)2).Equals(tarea.GetOTTarea().TipoDatoSencillo.Id) && tarea.ValorLectura == null)) ||
                                (tarea.RequiereLectura && tarea.GetOTTarea().TipoDatoSencillo != null && (!((long)2).Equals(tarea.GetOTTarea().TipoDatoSencillo.Id) && tarea.GetOTTarea().Valor == null)))
                            {
                                tarea.Correcto = false;
                            }
                        });
                        throw new ElneTia(Traductor.Traducir("fichaOT.valorLecturaObligatorio", operacion), Traductor.Traducir("fichaOT.valorLecturaObligatorioTitulo"));
                    }
                }
                if (ot.ObservacionesObligatoriasEstadoRealizacionIncorrecto != null && (bool)ot.ObservacionesObligatoriasEstadoRealizacionIncorrecto)
                {
                    // The check triggers only for a task whose realization exists, is marked
                    // Correcto == false and has null or empty Observaciones; a task with no
                    // realization does not trigger it.
                    if (Tareas.Any(tarea => tarea.TareaRealizacion != null && tarea.TareaRealizacion.Correcto == false && string.IsNullOrEmpty(tarea.Observaciones)))
                    {
                        Tareas.ForEach(tarea =>
                        {
                            if (tarea.TareaRealizacion == null || tarea.TareaRealizacion.Correcto == false)
                            {
                                tarea.Correcto = false;
                            }
                        });
                        throw new ElneTia(Traductor.Traducir("fichaOT.observacionesObligadasEstadoIncorrecto", operacion), Traductor.Traducir("fichaOT.observacionesObligadasEstadoIncorrecto.titulo"));
                    }
                }
            }
        }

        /// <summary>
        /// Unlike finishing, the zone check is skipped when EstadoOT.Id is 1 or 2. A null Id boxes
        /// to null and never equals the long, so it runs the zone check. For example, Id 3 runs it
        /// and Id 1 does not.
        /// </summary>
        private void ConfiguracionGamaTipoOtCerrarOt(Nucleo.Modelo.ot2.OT ot)
        {
            if (!((long)1).Equals(ot.EstadoOT.Id.HasValue ? ot.EstadoOT.Id.Value : (long?)null))
            {
                if (!((long)2).Equals(ot.EstadoOT.Id.HasValue ? ot.EstadoOT.Id.Value : (long?)null))
                {
                    ValidacionZonaObligatoriaFinalizarCerrarOt(ot);
                }
            }
            if (!UtilidadesSeguridad.UsuarioTieneRegla(Constantes.REGLA_APP_OT_2_MANT_PERMITE_FINALIZAR_CERRAR_OT_SIN_RESTRICCIONES))
            {
                // Either the finish flag or the close flag is enough to require at least one
                // attached document. The thrown message is the same one used by the finish check.
                if (ot.ObligadoAdjuntarDocumentoFinalizar != null && (bool)ot.ObligadoAdjuntarDocumentoFinalizar
                    || ot.ObligadoAdjuntarDocumentoCerrarCumplimentar != null && (bool)ot.ObligadoAdjuntarDocumentoCerrarCumplimentar)
                { 
                    if (ot.Documentos == null || ot.Documentos.Count < 1)
                    {
                        throw new ElneTia(Traductor.Traducir("fichaOT.documentacionRequerida.finalizar"), Traductor.Traducir("fichaOT.documentacionRequeridaTitulo.finalizar"));
                    }
                }
            }
            // The close operation text is passed so the task messages name the close action.
            ValidacionCamposObligatoriosTareas(ot, Traductor.Traducir("fichaOT.operacionCerrar"));
        }

        /// <summary>
        /// Removing an object updates the list and the empty flag, marks the object with
        /// EliminarDeServidor and keeps it in ObjetosEliminados, so the removal is recorded beyond
        /// the visible list.
        /// </summary>
        private void EliminarObjeto(Nucleo.Modelo.Objeto objeto)
        {
            // The count is checked before Remove because only then does a count of 1 mean the
            // object being removed is the last one; Objeto is cleared in that case.
            if (Objetos.Count == 1) Objeto = null;
            Objetos.Remove(objeto);
            UtilidadesDialogos.Toast(Traductor.Traducir("popupObjeto.objetoEliminado"));
            objeto.EliminarDeServidor = true;
            ObjetosEliminados.Add(objeto);
            // ObjetosVacio is recomputed after removal so it matches the new count.
            ObjetosVacio = Objetos.Count == 0;
            OTModificada = true;
        }

        /// <summary>
        /// The view item leaves Materiales, but the OT material it wraps, from GetOTMaterial, is
        /// what goes into MaterialesEliminados.
        /// </summary>
        private void EliminarMaterial(InterfazMaterial material)
        {
            Materiales.Remove(material);
            UtilidadesDialogos.Toast(Traductor.Traducir("popupMaterial.materialEliminado"));
            MaterialesEliminados.Add(material.GetOTMaterial());
            MaterialesVacio = Materiales.Count == 0;
            OTModificada = true;
        }
        #endregion

        #region Comandos selectores
        /// <summary>
        /// Every selector opener uses the same guard: return if CanClick fails or the popup is
        /// already on top, call DisableClick inside try, and call EnableClick in finally so the
        /// guard is released even when opening throws. This one checks the modal stack, and it
        /// opens the list only after a server connection check; without a connection it shows an
        /// alert instead.
        /// </summary>
        private async Task AbrirSelectorTecnico()
        {
            if (CanClick())
            {
                if (!UtilidadesPresentacion.PaginaModalEstaEnTop(typeof(ListaSelectorTecnicoVista)))
                {
                    try
                    {
                        DisableClick();
                        // When there is no responsible technician, -1 is passed in place of
                        // IdTecnicoResponsable. The group and the record's Id are passed along
                        // with it.
                        if (await UtilidadesServicioWeb.HayConexionServidor()) await BasePopup.PushPopupAsync(new ListaSelectorTecnicoVista(new Action<Operario>(TecnicoSeleccionado), IdTecnicoResponsable != null ? IdTecnicoResponsable : -1, IdGrupoTecnicos, Id));
                        else await UtilidadesDialogos.AlertaAsync(Traductor.Traducir("alerta.conexionNecesariaListaTecnicos"), Traductor.Traducir("tituloAlerta.conexionNecesariaListaTecnicos"));
                    }
                    catch (Exception ex)
                    {
                        TratarExcepcion(ex, "Error al abrir ListaSelectorTecnicoVista.");
                    }
                    finally
                    {
                        EnableClick();
                    }
                }
            }
        }

        /// <summary>
        /// The popup calls this synchronous callback, so the assignment task is not awaited. It is
        /// started, and the returned task is passed to SafeFireAndForget and CheckFire with the
        /// view's cancellation token.
        /// </summary>
        public void TecnicoSeleccionado(Operario tecnico)
        {
            AsignarOTTecnicoLista(tecnico).SafeFireAndForget(false).CheckFire(VistaCancellationToken);
        }

        /// <summary>
        /// Same guard pattern as the technician selector, but with a synchronous PushPopup and no
        /// connection check.
        /// </summary>
        private void AbrirSelectorInmueble()
        {
            if (CanClick())
            {
                if (!UtilidadesPresentacion.PaginaEstaEnTop(typeof(ListaSelectorEspacioVista)))
                {
                    try
                    {
                        DisableClick();
                        BasePopup.PushPopup(new ListaSelectorEspacioVista(new Action<Espacio>(InmuebleSeleccionado)));
                    }
                    catch (Exception ex)
                    {
                        TratarExcepcion(ex, "Error al abrir ListaSelectorInmuebleVista.");
                    }
                    finally
                    {
                        EnableClick();
                    }
                }
            }
        }

        /// <summary>
        /// The zone is cleared only when the space Id actually changes. The comparison must come
        /// before IdEspacio is overwritten. Choosing the same space keeps the zone. A null espacio
        /// clears the space, and it also clears the zone when a space was set before.
        /// </summary>
        public void InmuebleSeleccionado(Espacio espacio)
        {
            if (IdEspacio != espacio?.Id)
            {
                EliminarZona();
            }
            IdEspacio = espacio?.Id;
            NombreIdentificadorEspacio = espacio?.NombreIdentificador;
            OTModificada = true;
        }

        private void AbrirSelectorFamilia()
        {
            if (CanClick())
            {
                if (!UtilidadesPresentacion.PaginaEstaEnTop(typeof(ListaSelectorFamiliaVista)))
                {
                    try
                    {
                        DisableClick();
                        BasePopup.PushPopup(new ListaSelectorFamiliaVista(new Action<Familia>(FamiliaSeleccionada)));
                    }
                    catch (Exception ex)
                    {
                        TratarExcepcion(ex, "Error al abrir ListaSelectorFamiliaVista.");
                    }
                    finally
                    {
                        EnableClick();
                    }
                }
            }
        }

        /// <summary>
        /// A null familia clears all three fields, giving the same result as EliminarFamilia.
        /// </summary>
        public void FamiliaSeleccionada(Familia familia)
        {
            IdFamilia = familia?.Id;
            NombreFamilia = familia?.Nombre;
            NombreRecursivoFamilia = familia?.NombreRecursivo;
            OTModificada = true;
        }

        public void EliminarFamilia()
        {
            IdFamilia = null;
            NombreFamilia = null;
            NombreRecursivoFamilia = null;
            OTModificada = true;
        }

        private void AbrirSelectorTipoServicio()
        {
            if (CanClick())
            {
                if (!UtilidadesPresentacion.PaginaEstaEnTop(typeof(ListaSelectorTipoServicioVista)))
                {
                    try
                    {
                        DisableClick();
                        BasePopup.PushPopup(new ListaSelectorTipoServicioVista(new Action<TipoServicio>(TipoServicioSeleccionada)));
                    }

                    catch (Exception ex)
                    {
                        TratarExcepcion(ex, "Error al abrir ListaSelectorTipoServicioVista.");
                    }
                    finally
                    {
                        EnableClick();
                    }
                }
            }
        }

        /// <summary>
        /// A null tipoServicio clears both the Id and the name.
        /// </summary>
        public void TipoServicioSeleccionada(TipoServicio tipoServicio)
        {
            IdTipoServicio = tipoServicio?.Id;
            TipoServicio = tipoServicio?.Nombre;
            OTModificada = true;
        }

        public void EliminarTipoServicio()
        {
            IdTipoServicio = null;
            TipoServicio = null;
            OTModificada = true;
        }

        private void AbrirSelectorZona()
        {
            if (CanClick())
            {
                if (!UtilidadesPresentacion.PaginaEstaEnTop(typeof(ListaSelectorZonaVista)))
                {
                    try
                    {
                        DisableClick();
                        // The current IdEspacio is passed to the zone list, which is why changing
                        // the space clears any zone already chosen.
                        BasePopup.PushPopup(new ListaSelectorZonaVista(new Action<Zona>(ZonaSeleccionada), IdEspacio));
                    }
                    catch (Exception ex)
                    {
                        TratarExcepcion(ex, "Error al abrir ListaSelectorZonaVista.");
                    }
                    finally
                    {
                        EnableClick();
                    }
                }
            }
        }

        /// <summary>
        /// A null zona clears the zone the same way EliminarZona does.
        /// </summary>
        public void ZonaSeleccionada(Zona zona)
        {
            IdZona = zona?.Id;
            NombreZona = zona?.Nombre;
            NombreIdentificadorZona = zona?.NombreIdentificador;
            OTModificada = true;
        }

        public void EliminarZona()
        {
            IdZona = null;
            NombreZona = null;
            NombreIdentificadorZona = null;
            OTModificada = true;
        }
        #endregion

        #region QR
        /// <summary>
        /// Here the return value of DisableClick itself is the guard. The callback is set before
        /// the reader opens so a read code reaches CodigoQRLeido. A LectorCodigoException's own
        /// message is shown as is; any other failure is logged and replaced by a generic translated
        /// alert.
        /// </summary>
        private async Task LeerQR()
        {
            if (DisableClick())
            {
                LectorCodigo lectorCodigo = new LectorCodigo();
                lectorCodigo.CodigoLeido = CodigoQRLeido;
                try
                {
                    await lectorCodigo.AbrirLectorAsync();
                }
                catch (LectorCodigoException lcex)
                {
                    UtilidadesDialogos.Alerta(lcex.Message);
                }
                catch (Exception ex)
                {
                    Log.e("Error al abrir el lector de QRs", ex);
                    UtilidadesDialogos.Alerta(Traductor.Traducir("lectorCodigo.error.errorAbrirLector"));
                }
                finally
                {
                    EnableClick();
                }
            }
        }

        /// <summary>
        /// Two code formats are accepted. A legacy code is split into ENTIDAD, ID and TOKEN fields,
        /// and only its ID is hashed. A JSON code is deserialized, and its Id, Entidad and Nombre
        /// are joined into the validation string. Any parse error, such as a non-numeric legacy ID
        /// in Convert.ToInt32, is caught, logged and reported with a generic alert.
        /// </summary>
        public async Task CodigoQRLeido(string codigo)
        {
            Objeto objeto = null;
            CodigoQRJson codigoQRJson = new CodigoQRJson();
            string codigoValidacion = null;
            try
            {
                if (CodificadorQR.EsQRAntiguo(codigo))
                {
                    Dictionary<string, string> codigoCampos = CodificadorQR.ObtenerQRAntiguo(codigo);
                    if (codigoCampos.TryGetValue("ENTIDAD", out string? entidad))
                    {
                        codigoQRJson.Entidad = entidad;
                    }
                    if (codigoCampos.TryGetValue("ID", out string? id))
                    {
                        codigoValidacion = id;
                        codigoQRJson.Id = Convert.ToInt32(id);
                        // Legacy codes carry no name, so one is built from a translation using the
                        // Id.
                        codigoQRJson.Nombre = Traductor.Traducir("fichaOT.objetos.nombreQRAntiguo", codigoQRJson?.Id.ToString());
                    }
                    if (codigoCampos.TryGetValue("TOKEN", out string? token))
                    {
                        codigoQRJson.Token = token;
                    }
                }
                else
                {
                    codigoQRJson = JsonConvert.DeserializeObject<CodigoQRJson>(codigo);
                    // Concatenation has no separators. For example, Id 15, Entidad "OBJETO" and
                    // Nombre "Bomba" give "15OBJETOBomba", which must match the token through
                    // ValidarConMD5.
                    codigoValidacion = codigoQRJson.Id.ToString() + codigoQRJson.Entidad + codigoQRJson.Nombre;
                }
                string[] operacionesPermitidas = { "OBJETO" };
                // Only the entity "OBJETO" is accepted. A null or different Entidad gives IndexOf
                // -1, so the code falls through to the unexpected-QR alert.
                bool esOperacionPermitida = Array.IndexOf(operacionesPermitidas, codigoQRJson.Entidad) >= 0;
                bool duplicado = false;
                bool esCorrecto = false;
                if (esOperacionPermitida)
                {
                    // The duplicate test compares the scanned Id with every object already in
                    // Objetos.
                    duplicado = Objetos.Where(obj => obj.Id == Convert.ToInt32(codigoQRJson.Id)).ToList().Count > 0;
                }
                // The token is validated only for a non-duplicate object, so a duplicate gets the
                // already-read alert whether or not its token is valid.
                if (esOperacionPermitida && !duplicado)
                {
                    esCorrecto = Encriptador.ValidarConMD5(codigoValidacion, codigoQRJson.Token);
                }
                // The outcomes are: duplicate gives an already-read alert; a valid token adds the
                // object; anything else, such as another entity or a failed token check, gives the
                // unexpected-QR alert.
                if (esOperacionPermitida && duplicado)
                {
                    await UtilidadesDialogos.AlertaAsync(Traductor.Traducir("mensajes.objeto.leido"));
                }
                else if (esOperacionPermitida && esCorrecto)
                {
                    objeto = codigoQRJson.ToObject();
                    // New objects are flagged PendienteSinc and the empty flag is cleared
                    // directly, since the list now has at least one item.
                    objeto.PendienteSinc = true;
                    Objetos.Add(objeto);
                    ObjetosVacio = false;
                    OTModificada = true;
                }
                else
                {
                    await UtilidadesDialogos.AlertaAsync(Traductor.Traducir("lectorCodigo.error.QRinesperado"));
                }
            }
            catch (Exception ex)
            {
                Log.e("Error al leer el código QR", ex);
                await UtilidadesDialogos.AlertaAsync(Traductor.Traducir("lectorCodigo.error.errorLeerQR"));
            }
            // The toast sits outside the try and runs only when an object was created.
            if (objeto != null)
            {
                UtilidadesDialogos.Toast(Traductor.Traducir("mensajes.objeto.anadido", objeto.Id.ToString()));
            }
        }
        #endregion

        #region Postcargar
        /// <summary>
        /// Tab visibility is always set first. The state-specific button setup then depends on
        /// EstadoOT?.Id. A null EstadoOT, a null Id or an Id outside 1–8 leaves only the tab
        /// settings applied.
        /// </summary>
        private void PostCargarDatosFichaOT()
        {
            VisibilidadSolapas();
            switch (EstadoOT?.Id)
            {
                case 1:
                    PostCargarDatosFichaOTPendiente();
                    break;
                case 2:
                    PostCargarDatosFichaOTEjecucion();
                    break;
                case 3:
                    PostCargarDatosFichaOTParada();
                    break;
                case 4:
                    PostCargarDatosFichaOTFinalizada();
                    break;
                case 5:
                    PostCargarDatosFichaOTAnulada();
                    break;
                case 6:
                    PostCargarDatosFichaOTCerrada();
                    break;
                case 7:
                    PostCargarDatosFichaOTElaboracion();
                    break;
                case 8:
                    PostCargarDatosFichaOTCumplimentada();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// When EnLocal is true, most tabs show even if empty. Otherwise each tab shows only when
        /// it has content. The Objects tab also needs the Correctivo or Servicios category. The
        /// gama documents tab depends only on its own emptiness. With no SolicitudTipo, the
        /// category is null, so Objects is hidden and Aplica A depends on EsRutinaria alone.
        /// </summary>
        private void VisibilidadSolapas()
        {
            var categoriaSolicitud = SolicitudTipo?.IdCategoriaSolicitudOT;
            MostrarPestanaTareas = EnLocal || !TareasVacia;
            MostrarPestanaAplicaA = EsRutinaria || categoriaSolicitud == Categoria.Preventivo.Id;
            MostrarPestanaDocumentos = EnLocal || !DocumentosVacio;
            MostrarPestanaObjetos = (categoriaSolicitud == Categoria.Correctivo.Id || categoriaSolicitud == Categoria.Servicios.Id) && (EnLocal || (Objetos != null && Objetos.Count > 0));
            MostrarPestanaTecnicos = EnLocal || (RegistrosHorasTecnicos != null && RegistrosHorasTecnicos.Count > 0);
            MostrarPestanaMateriales = EnLocal || (Materiales != null && Materiales.Count > 0);
            MostrarPestanaDocumentosGama = !DocumentosGamaVacio;
        }
        /// <summary>
        /// In local mode, the toolbar shows start and unassign, with add-task controlled by
        /// PermiteCrearTareas. Online, only an Asignable record shows the toolbar, with just the
        /// assign button. For a record that is not assignable, the hidden toolbar leaves the
        /// individual button flags as they were. Both branches set the operation to Consulta.
        /// </summary>
        private void PostCargarDatosFichaOTPendiente()
        {
            if (EnLocal)
            {
                Log.v("LOCAL | Pendiente");
                MostrarBotonera = true;
                MostrarBotonAsignar = false;
                MostrarBotonIniciar = true;
                MostrarBotonParar = false;
                MostrarBotonFinalizar = false;
                MostrarBotonCerrar = false;
                MostrarBotonDesasignar = true;
                MostrarBotonAnadirTarea = PermiteCrearTareas;
                MostrarBotonAnadirRegistroHoraTecnico = true;
                MostrarBotoneraObjetos = true;
                MostrarBotoneraDocumentos = true;
                MostrarBotoneraMateriales = true;
                ActivarListaOtSubestado = false;
                MostrarCampoMotivoParada = false;
                Operacion = OperacionFicha.Consulta;
            }
            else
            {
                if (Asignable)
                {
                    Log.v("ONLINE | Pendiente | Asignable");
                    MostrarBotonera = true;
                    MostrarBotonAsignar = true;
                    MostrarBotonIniciar = false;
                    MostrarBotonParar = false;
                    MostrarBotonFinalizar = false;
                    MostrarBotonCerrar = false;
                }
                else
                {
                    Log.v("ONLINE | Pendiente | No asignable");
                    MostrarBotonera = false;
                }
                MostrarBotonDesasignar = false;
                MostrarBotonAnadirTarea = false;
                MostrarBotoneraObjetos = false;
                MostrarBotonAnadirRegistroHoraTecnico = false;
                MostrarBotoneraDocumentos = false;
                MostrarBotoneraMateriales = false;
                MostrarCampoMotivoParada = false;
                Operacion = OperacionFicha.Consulta;
                // Online, the Documents tab depends only on whether documents exist.
                MostrarPestanaDocumentos = !DocumentosVacio;
            }
        }
        #endregion
    }
}
