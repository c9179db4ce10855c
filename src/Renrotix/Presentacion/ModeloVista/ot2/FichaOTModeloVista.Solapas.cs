/*
 * Loads each tab of the work-order sheet (documents, technician hours, objects, materials, free
 * attributes and traces) into the view model's collections, and saves the edited order. Most list
 * loaders split the incoming items on EliminarDeServidor into a visible collection and a list of
 * items marked for server deletion, then sort the visible one and refresh derived values such as
 * totals, empty flags and the single selected item. Saving builds a working copy from OldOT and
 * the tabs, stores it locally, reloads the sheet and uploads it when the server is reachable. On
 * failure it records a sync error before rethrowing.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using Akavache;
using RenleZa.Nucleo;
using RenleZa.Nucleo.Elementos;
using RenleZa.Nucleo.Modelo;
using RenleZa.Nucleo.Modelo.AtributosLibres;
using RenleZa.Presentacion.Interfaz.ot2;
using RenleZa.Nucleo.Modelo.ot2;
using RenleZa.Nucleo.Utilidades;
using RenleZa.Recursos.Diccionario;
using Microsoft.Maui.Controls;
using MoreLinq;

namespace RenleZa.Presentacion.ModeloVista.ot2
{
    public partial class FichaOTModeloVista : BaseModeloVista
    {
        #region SOLAPA DOCUMENTOS

        /// <summary>
        /// Clasifica una lista de documentos los documentos en documento, imagen y otro archivo.
        /// </summary>
        /// <param name="listaDocumentos">Lista con los documentos a clasificar.</param>
        /// <param name="listaClasificacionDocumentos">Lista con los documentos clasificados como documentos.</param>
        /// <param name="listaClasificacionImagenes">Lista con los documentos clasificados como imágenes.</param>
        /// <param name="listaClasificacionOtrosArchivos">Lista con los documentos clasificados como otro archivo.</param>
        private void ClasificarListaDocumentos(List<Documento> listaDocumentos, List<InterfazDocumento> listaClasificacionDocumentos, List<InterfazDocumento> listaClasificacionImagenes, List<InterfazDocumento> listaClasificacionOtrosArchivos)
        {
            // The service is only used for images, to check for and read a locally stored copy.
            var serv = new Negocio.Servicio.ServicioDocumento();
            if (listaDocumentos != null && listaDocumentos.Count > 0)
            {
                // Items are visited in name order, so each of the three output lists receives its
                // documents sorted by Nombre. The document test runs before the image test, so an
                // extension accepted by both counts as a document.
                foreach (var documento in listaDocumentos.OrderBy((documento) => { return documento.Nombre; }))
                {
                    if (UtilidadesArchivos.EsDocumento(documento.Extension))
                    {
                        listaClasificacionDocumentos.Add(new InterfazDocumento(documento));
                    }
                    else if (UtilidadesArchivos.EsImagen(documento.Extension))
                    {
                        // If no local copy exists, or the local read yields null, the image entry
                        // wraps the plain Documento instead of an ImageSource document.
                        Documento<ImageSource> imagen = null;
                        if (serv.ExisteDocumentoEnLocal(documento))
                        {
                            imagen = serv.ObtenerDocumentoImagenDeAlmacenamientoLocal(documento);
                        }
                        listaClasificacionImagenes.Add(new InterfazDocumento(imagen ?? documento));
                    }
                    else
                    {
                        listaClasificacionOtrosArchivos.Add(new InterfazDocumento(documento));
                    }   
                }  
            }
        }
        #endregion SOLAPA DOCUMENTOS

        #region SOLAPA REGISTROS DE HORAS

        /// <summary>
        /// Crea la lista de registroshorastecnico y el total de minutos.
        /// </summary>
        /// <param name="OTRegistrosHorasTecnicos"></param>
        private void CargarDatosSolapaOTRegistroHorasTecnico(List<OTRegistroHorasTecnico> OTRegistrosHorasTecnicos)
        {
            // The hours tab is shown for an order held locally even when it has no records.
            MostrarPestanaTecnicos = EnLocal || (OTRegistrosHorasTecnicos!=null && OTRegistrosHorasTecnicos.Count > 0);

            // Callers must pass a non-null list. Records with a null EliminarDeServidor are
            // excluded here, and the later `== true` filter also skips them, so they land in
            // neither list.
            _RegistrosHorasTecnicos = new ObservableCollection<InterfazRegistroHorasTecnico>(
                                            OTRegistrosHorasTecnicos
                                                //solo coger las que eliminarDeServidor == false
                                                .Where(hora => hora.EliminarDeServidor != null && !(bool)hora.EliminarDeServidor)
                                                .Select((hora) => { return new InterfazRegistroHorasTecnico(hora); })
                                                .ToList()
                                        );
            // Sorting must come first because it replaces RegistrosHorasTecnicos. The total and
            // empty flag are then computed from the collection that is actually displayed.
            OrdenarRegistroHorasTecnicos();
            CargarTotalMinutos();
            RegistrosHorasTecnicosEliminados = OTRegistrosHorasTecnicos.Where(hora => hora.EliminarDeServidor == true).ToList();
        }

        /// <summary>
        /// Ordena la lista de registros de horas
        /// </summary>
        public void OrdenarRegistroHorasTecnicos()
        {
            // This empty collection is the fallback result. If RegistrosHorasTecnicos is null, the
            // `?.` yields null and the ObservableCollection constructor throws
            // ArgumentNullException. The catch then reports it and the property ends up as an
            // empty collection rather than null.
            ObservableCollection<InterfazRegistroHorasTecnico> registrosHorasTecnicosOrdenada = new ObservableCollection<InterfazRegistroHorasTecnico>();

            // The loading flag is cleared after the catch too, because the exception is handled
            // and not rethrown.
            CargandoRegistroHorasTecnicos = true;

            try
            {
                // Sorts by date first, then by start time within the same date. For example, two
                // records on one day starting at 09:00 and 08:00 end up with 08:00 first.
                registrosHorasTecnicosOrdenada = new ObservableCollection<InterfazRegistroHorasTecnico>(
                RegistrosHorasTecnicos?.AsQueryable().OrderBy(hora => hora.Fecha)
                                                    .ThenBy(hora => hora.HoraInicio)
                                                    .ToList());
            }
            catch (Exception ex)
            {
                TratarExcepcion(ex, "Error al clasificar la lista de Registros de Horas.");
            }

            RegistrosHorasTecnicos = registrosHorasTecnicosOrdenada;

            CargandoRegistroHorasTecnicos = false;
        }

        /// <summary>
        /// Carga el total de minutos que dura cada registro de horas (cada línea)
        /// </summary>
        public void CargarTotalMinutos()
        {
            // Checked against the current collection, so a null or empty list both set the empty
            // flag.
            RegistrosHorasTecnicosVacio = (RegistrosHorasTecnicos == null || !RegistrosHorasTecnicos.Any());

            // The total is rebuilt from zero on each call, so repeated calls do not accumulate.
            TotalMinutos = 0;
            // Records with a null TotalMinutos are skipped. For example, 30, null and 45 give a
            // total of 75, and a null collection gives 0.
            foreach (var registro in RegistrosHorasTecnicos?.Select((rht) => { return rht.GetOTRegistroHorasTecnico(); }) ?? Enumerable.Empty<OTRegistroHorasTecnico>())
            {
                if (registro.TotalMinutos != null)
                {
                    TotalMinutos = TotalMinutos + registro.TotalMinutos.Value;
                }
            }
        }
        #endregion SOLAPA REGISTROS DE HORAS

        #region SOLAPA OT OBJETOS

        /// <summary>
        /// Carga los objetos y el primero si es solo uno
        /// </summary>
        /// <param name="objetos"></param>
        private void CargarDatosSolapaOTObjetos(List<Objeto> objetos)
        {
            // The objects tab needs both a request category of Correctivo or Servicios and either
            // a locally held order or at least one object.
            MostrarPestanaObjetos =
                (SolicitudTipo.IdCategoriaSolicitudOT == Categoria.Correctivo.Id ||
                 SolicitudTipo.IdCategoriaSolicitudOT == Categoria.Servicios.Id) &&
                (EnLocal || (objetos != null && objetos.Count > 0));

            // Here a null EliminarDeServidor counts as not deleted, so such objects stay visible.
            // A null list throws at Where.
            _Objetos = new ObservableCollection<Objeto>(
                objetos.Where((objeto) => { return !(bool)(objeto.EliminarDeServidor ?? false); }).ToList()
            );
            // Sorting before picking the first object makes the automatic selection the first
            // object by name.
            OrdenarObjetos();
            CargarPrimerObjeto();

            ObjetosEliminados = objetos.Where((objeto) => { return objeto.EliminarDeServidor == true; }).ToList();
        }

        /// <summary>
        /// Ordena por nombre los objetos
        /// </summary>
        public void OrdenarObjetos()
        {
            ObservableCollection<Objeto> ListaObjetosOrdenada = new ObservableCollection<Objeto>();

            try
            {
                ListaObjetosOrdenada = new ObservableCollection<Objeto>(
                    Objetos?.AsQueryable().OrderBy(objeto => objeto.Nombre).ToList());
            }
            catch (Exception ex)
            {
                TratarExcepcion(ex, "Error al clasificar la lista de Objetos.");
            }

            Objetos = ListaObjetosOrdenada;
        }

        /// <summary>
        /// Establece el objeto como el primer objeto de la lista.
        /// </summary>
        private void CargarPrimerObjeto(object sender = null, NotifyCollectionChangedEventArgs e = null)
        {
            // The sender and event-args parameters match a collection-changed handler's shape, and
            // their defaults let it also be called directly.
            ObjetosVacio = (Objetos == null || !Objetos.Any());
            if (ObjetosVacio)
            {
                Objeto = null;
            }

            // With zero or one object, Objeto becomes that object or null. With two or more, the
            // current selection is left untouched for the user to choose.
            MasDeUnObjeto = Objetos != null && Objetos.Count > 1;
            if (!MasDeUnObjeto.Value)
            {
                Objeto = Objetos.FirstOrDefault();
            }
        }

        #endregion SOLAPA OT OBJETOS

        #region SOLAPA OT MATERIALES


        /// <summary>
        /// Carga los materiales
        /// </summary>
        /// <param name="OTMateriales"></param>
        private void CargarDatosSolapaOTMateriales(List<OTMaterial> OTMateriales)
        {
            // Same visibility rule as the hours tab: shown when local or when there is at least
            // one material.
            MostrarPestanaMateriales = EnLocal || (OTMateriales != null && OTMateriales.Count > 0);

            // Unlike objects, a null EliminarDeServidor is treated as deleted here and hidden.
            // Because the deleted list only takes `== true`, such materials appear in neither
            // list.
            _Materiales = new ObservableCollection<InterfazMaterial>(
                                            OTMateriales.Where((material) => { return !(bool)(material.EliminarDeServidor ?? true); })
                                                        .Select((material) => { return new InterfazMaterial(material); })
                                                        .ToList()
                                        );
            // Sorting also runs CargarPrimerMaterial, which sets MaterialesVacio and the price
            // total. The assignment after it repeats the empty check.
            OrdenarMateriales();
            MaterialesEliminados = OTMateriales.Where((material) => { return material.EliminarDeServidor == true; }).ToList();
            MaterialesVacio = (Materiales == null || !Materiales.Any());
        }

        /// <summary>
        /// Ordena la lista de materiales
        /// </summary>
        public void OrdenarMateriales()
        {
            // As with the hours, an exception or a null Materiales leaves an empty collection, and
            // the loading flag is still cleared afterwards.
            ObservableCollection<InterfazMaterial> materialesOrdenado = new ObservableCollection<InterfazMaterial>();

            CargandoMateriales = true;

            try
            {
                materialesOrdenado = new ObservableCollection<InterfazMaterial>(
                Materiales?.AsQueryable().OrderBy(material => material.IdMaterial).ToList());
            }
            catch (Exception ex)
            {
                TratarExcepcion(ex, "Error al clasificar la lista de Materiales.");
            }

            Materiales = materialesOrdenado;
            // The selected material and price total are refreshed each time the list is reordered,
            // so callers that sort after editing also get an updated total.
            CargarPrimerMaterial();

            CargandoMateriales = false;
        }

        /// <summary>
        /// Carga el primer material de una lista de materiales
        /// </summary>
        private void CargarPrimerMaterial()
        {
            MaterialesVacio = (Materiales == null || !Materiales.Any());
            MasDeUnMaterial = Materiales != null && Materiales.Count > 1;
            // With zero or one material, Material becomes that material or null. With two or more,
            // the user's selection is kept.
            if (!MasDeUnMaterial.Value)
            {
                Material = Materiales.FirstOrDefault();
            }

            ActualizarTotalPrecioMateriales();
        }

        /// <summary>
        /// Actualiza el precio total de los materiales de la lista Materiales.
        /// </summary>
        private void ActualizarTotalPrecioMateriales()
        {
            // Missing price or quantity counts as 0. For example, 2.5 × 4 plus a material with no
            // price and quantity 3 gives 10.
            double totalPrecio = 0;
            if (Materiales != null && Materiales.Count > 0)
            {
                Materiales.ForEach(material =>
                {
                    totalPrecio += (material.PrecioUnitario ?? 0) * (material.CantidadReal ?? 0);
                });

                // The total is converted with default double-to-string formatting and inserted
                // with CodigoDivisa into the translated text. When the list is empty this line is
                // skipped, so the previous text remains.
                TotalPrecioMateriales = Traductor.Traducir("misOTs.totalPrecioMateriales", totalPrecio + "", CodigoDivisa);
            }
        }
        #endregion SOLAPA OT MATERIALES

        #region SOLAPA OT ATRIBUTOS LIBRES con subtabpage

        private void CargarDatosSolapaOTAtributosLibres(List<AtributoLibre> atributosLibres)
        {
            // Free attributes are grouped for display by sorting on their tab name.
            AtributosLibres = atributosLibres.OrderBy((atributoLibre) => { return atributoLibre.NombreSolapa; }).ToList();
        }
        #endregion SOLAPA OT ATRIBUTOS LIBRES con subtabpage

        #region SOLAPA trazas ot

        private void CargarDatosVistaTrazas(List<OTTraza> OTTrazas)
        {
            // A null trace list becomes an empty collection, so the view always has a collection
            // to bind to.
            ListaTrazas = OTTrazas != null ? new ObservableCollectionFast<OTTraza>(OTTrazas) : new ObservableCollectionFast<OTTraza>();
        }
        #endregion SOLAPA trazas ot

        #region GUARDAR OT
        /// <summary>
        ///  Método estandar para guardar la OT.
        /// </summary>
        /// <param name="ot"></param>
        /// <returns></returns>
        private async Task<OT> GuardarOTYCargarDatosFichaOTYCelda(OT ot)
        {
            Negocio.Servicio.ot2.ServicioOT servicio = new Negocio.Servicio.ot2.ServicioOT();

            Log.v("Guardando datos de la ficha.");
            // The order and the view model are marked pending sync before any work starts. A
            // failure at any later step therefore leaves the order flagged for upload.
            ot.PendienteSinc = PendienteSincronizar = true;
            try
            {
                // This only notifies about missing mandatory fields; it does not stop the save.
                MarcarCamposZonaTipoServicioObligatorios(ot);
                GrabarOTSubestadoEnOtTraza(ot);

                Log.v("Guardando OT en local.");
                // The local save happens before any network call, so edits survive when the upload
                // fails or there is no connection.
                servicio.GuardarLocal(ot);
                OTModificada = false;
                await CargarDatosFichaOTYCelda(ot);

                // The upload runs only when the server is reachable. Otherwise the order stays
                // saved locally with PendienteSinc set.
                if (await UtilidadesServicioWeb.HayConexionServidor())
                {
                    ot = await SubirOTYCargarDatosFichaOTYCelda(ot);
                };

                return ot;
            }
            catch (Exception e) when (e is RenleZa.ServicioWeb.WebServiceException || e is RenleZa.ServicioWeb.ServerException)
            {
                // If the server refuses to start the order, hour records are removed and the order
                // returns to pending. Otherwise, an order in state id 4 or 6 is moved back to its
                // previous state.
                if (e is RenleZa.ServicioWeb.WebServiceException &&
                    ServicioWeb.ConstantesServicioWeb.CODIGO_WS_ERROR_OT_NO_PERMITE_INICIAR.Equals(((RenleZa.ServicioWeb.WebServiceException)e).Codigo))
                {
                    await servicio.EliminarRegistrosHorasYVolverEstadoPendiente(ot);
                }
                else if (4L.Equals(ot.EstadoOT.Id) || 6L.Equals(ot.EstadoOT.Id))
                {
                    servicio.DevolverOTPenultimoEstado(ot);
                }
                // The server's message is stored on the order as its sync error, saved locally and
                // reloaded into the sheet before the original exception is rethrown unchanged.
                OTModificada = false;
                string? error = e.Message;
                ot.ErrorSinc = true;
                ot.MensajeErrorSinc = error;

                servicio.GuardarLocal(ot);

                await CargarDatosFichaOTYCelda(ot);

                throw;
            }
            catch (ElneTia)
            {
                // This exception type is rethrown as is, so the general handler below does not
                // wrap it a second time.
                throw;
            }
            catch (Exception e)
            {
                // Any other failure discards the edited copy and falls back to OldOT, the state
                // before editing. It marks that copy with a sync error and wraps the cause in a
                // ElneTia.
                ot = OldOT;
                await servicio.ActualizarErrorSincLocal(ot, true, Traductor.Traducir("fichaOT.error.guardarDatos"));
                await CargarDatosFichaOTYCelda(ot);
                throw new ElneTia(Traductor.Traducir("fichaOT.error.guardarDatos"), e);
            }
        }

        /// <summary>
        /// Marca campos obligatorios de la zona y del tipo de servicio siempre que corresponda.
        /// </summary>
        /// <param name="ot"></param>
        private void MarcarCamposZonaTipoServicioObligatorios(OT ot)
        {
            // The checks are skipped for users with the unrestricted-finish rule and for
            // programmed orders. When both the service type and zone are missing, the notification
            // is raised twice.
            if (!UtilidadesSeguridad.UsuarioTieneRegla(Constantes.REGLA_APP_OT_2_MANT_PERMITE_FINALIZAR_CERRAR_OT_SIN_RESTRICCIONES) &&
                !Negocio.Servicio.ot2.ServicioOT.EsProgramada(ot))
            {
                if (ot.TipoServicioObligatorio != null && ot.TipoServicioObligatorio.Value && ot.IdServicioTipo == null)
                {
                    UtilidadesPresentacion.NotificarCamposObligatorios<FichaOTModeloVista>(this);
                }
                if (ot.ZonaObligatoria != null && ot.ZonaObligatoria.Value && ot.IdZona == null)
                {
                    UtilidadesPresentacion.NotificarCamposObligatorios<FichaOTModeloVista>(this);
                }
            }
        }

        /// <summary>
        /// Guarda el subestado de la OT en la traza más reciente de la OT con el estado correspondiente.
        /// </summary>
        /// <param name="ot">Ot a guardar.</param>
        private void GrabarOTSubestadoEnOtTraza(OT ot)
        {
            if (ot.OTSubestado != null)
            {
                if (ot.OTSubestado.Id != null)
                {
                    // Takes the most recent trace by FechaEfecto whose state id is 3 and copies
                    // the substate name into its Subtipo. If no trace has that state, nothing
                    // changes.
                    var otTraza = ot.OTTrazas.OrderByDescending(traza => traza.FechaEfecto).FirstOrDefault(
                        (traza) => { return 3L.Equals(traza.EstadoOT?.Id); });
                    if (otTraza != null)
                    {
                        otTraza.Subtipo = ot.OTSubestado.Nombre;
                    }
                }
            }
        }

        private async Task<OT> SubirOTYCargarDatosFichaOTYCelda(OT ot)
        {
            Negocio.Servicio.ot2.ServicioOT servicio = new Negocio.Servicio.ot2.ServicioOT();

            Log.v("Actualizando OT en servidor.");
            // The order returned by the server replaces the local reference, and everything after
            // works on that returned copy.
            ot = await servicio.ActualizarOTServidor(ot, ot.IdTecnicoResponsable);

            ot.PendienteSinc = false;
            // Orders in state id 4 or 6 are removed from local storage and the sheet is marked as
            // no longer local. Other orders are saved locally again with their cleared pending
            // flag.
            if (4L.Equals(ot.EstadoOT.Id) || 6L.Equals(ot.EstadoOT.Id))
            {
                Log.v("Eliminamos OT en local.");
                await servicio.EliminarOTLocal(ot, true);
                EnLocal = false;
            }
            else
            {
                Log.v("Guardando OT en local.");
                servicio.GuardarLocal(ot);
                OTModificada = false;
            }

            // The sheet and its cell are reloaded from the server's version of the order.
            await CargarDatosFichaOTYCelda(ot);

            return ot;
        }
        #endregion GUARDAR OT

        #region Obtener la OT de la ficha de la ot

        private async Task<OT> ObtenerOTDeFicha()
        {
            // Working on a clone keeps OldOT unchanged, so the save method's general catch can
            // still fall back to the pre-edit state. Each call then copies one tab's values into
            // the clone, and only the documents step is awaited.
            OT ot = OldOT.Clone();

            ObtenerDatosSolapaOTGeneralDeFicha(ot);
            ObtenerDatosSolapaOTTareasDeFicha(ot);
            ObtenerDatosSolapaOTAplicarADeFicha(ot);
            await ObtenerDatosSolapaOTDocumentosDeFicha(ot);
            ObtenerDatosSolapaOTRegistroHorasTecnicoDeFicha(ot);
            ObtenerDatosSolapaOTObjetosDeFicha(ot);
            ObtenerDatosSolapaOTMaterialesDeFicha(ot);
            ObtenerDatosSolapaOTAtributosLibresDeFicha(ot);
            ObtenerDatosTrazasOTDeFichaDeFicha(ot);
            return ot;
        }
        #endregion Obtener la OT de la ficha de la ot
    }
}
