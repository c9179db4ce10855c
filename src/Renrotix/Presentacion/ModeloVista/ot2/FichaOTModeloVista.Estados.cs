/*
 * Sets up the OT form's view model for the OT's current state and loads its General, Tasks,
 * AplicaA and Documents tabs from model objects. Each PostCargarDatosFichaOT* method sets the
 * button and toolbar flags, the subestado list, the stop-reason field and Operacion, branching on
 * EnLocal and, when not local, on Asignable. The CargarDatosSolapa* methods copy values from an
 * OT, its tasks, operations and documents into bound properties. Tasks are wrapped and sorted.
 * Documents are split into three groups whose CollectionChanged handlers keep a grouped collection
 * and an emptiness flag in step. Several state methods read DocumentosVacio, which only those
 * handlers compute.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using RenleZa.Nucleo;
using RenleZa.Nucleo.Elementos;
using RenleZa.Nucleo.Modelo;
using RenleZa.Nucleo.Modelo.ot2;
using RenleZa.Presentacion.Interfaz.ot2;
using Plugin.NFC;
using RenleZa.Nucleo.Utilidades;
using RenleZa.Negocio.Servicio;
using RenleZa.Negocio.Servicio.ot2;
using RenleZa.Recursos.Diccionario;

namespace RenleZa.Presentacion.ModeloVista.ot2
{
    public partial class FichaOTModeloVista : BaseModeloVista
    {
#region Ficha OT
        /// <summary>
        /// Sets up the form for an OT in execution. When EnLocal, stop, finish and close are shown
        /// while start and assign are hidden, and Operacion becomes Modificacion, so fields can be
        /// edited. When not local, the form is read-only and assign is the only action, offered
        /// only when Asignable.
        /// </summary>
        private void PostCargarDatosFichaOTEjecucion()
        {
            if (EnLocal)
            {
                Log.v("LOCAL | Ejecución");
                MostrarBotonera = true;

                //Mostramos solo los botones permitidos por estado
                MostrarBotonAsignar = false;
                MostrarBotonIniciar = false;
                MostrarBotonParar = true;
                MostrarBotonFinalizar = true;
                MostrarBotonCerrar = true;

                //Siempre mostramos
                MostrarBotonDesasignar = true;
                // PermiteCrearTareas holds whatever CargarDatosSolapaOTGeneral last copied from an
                // OT, so the add-task button follows that OT's setting.
                MostrarBotonAnadirTarea = PermiteCrearTareas;
                MostrarBotonAnadirRegistroHoraTecnico = true;
                MostrarBotoneraObjetos = true;
                MostrarBotoneraDocumentos = true;
                MostrarBotoneraMateriales = true;
                // The subestado picker is enabled here. The online branch leaves it as it was.
                ActivarListaOtSubestado = true;
                //Mostrar campo motivo parada
                MostrarCampoMotivoParada = false;


                // This is the only branch in this file that makes the form editable. Every other
                // state method sets Consulta.
                Operacion = OperacionFicha.Modificacion;
            }
            else
            {
                // Online, Asignable decides whether the bar appears at all. When it does, assign
                // is the only state button on it.
                if (Asignable)
                {
                    Log.v("ONLINE | Ejecución | Asignable");
                    MostrarBotonera = true;

                    //Mostramos solo los botones permitidos por estado
                    MostrarBotonAsignar = true;
                    MostrarBotonIniciar = false;
                    MostrarBotonParar = false;
                    MostrarBotonFinalizar = false;
                    MostrarBotonCerrar = false;
                }
                else
                {
                    Log.v("ONLINE | Ejecución | No asignable");
                    // With the bar hidden, the individual state-button flags are not reset and
                    // keep their earlier values.
                    MostrarBotonera = false;
                }

                //Solo mostramos desasignar si pertenece al tecnico, el resto no
                MostrarBotonDesasignar = false;
                MostrarBotonAnadirTarea = false;
                MostrarBotonAnadirRegistroHoraTecnico = false;

                //No mostramos barra de objetos
                MostrarBotoneraObjetos = false;
                MostrarBotoneraDocumentos = false;
                MostrarBotoneraMateriales = false;

                //Mostrar campo motivo parada
                MostrarCampoMotivoParada = false;

                Operacion = OperacionFicha.Consulta;

                //Mostramos solapa Documentos solo si tiene documentos
                MostrarPestanaDocumentos = !DocumentosVacio;
            }
        }

        /// <summary>
        /// Sets up the form for a stopped OT. Locally, start is the only state button, while
        /// desasignar, time records, objects, documents and materials stay available. Unlike
        /// execution, Operacion stays Consulta.
        /// </summary>
        private void PostCargarDatosFichaOTParada()
        {
            if (EnLocal)
            {
                Log.v("LOCAL | Parada");
                MostrarBotonera = true;

                //Mostramos solo los botones permitidos por estado
                MostrarBotonAsignar = false;
                MostrarBotonIniciar = true;
                MostrarBotonParar = false;
                MostrarBotonFinalizar = false;
                MostrarBotonCerrar = false;

                //Siempre mostramos
                MostrarBotonDesasignar = true;
                MostrarBotonAnadirTarea = PermiteCrearTareas;
                MostrarBotonAnadirRegistroHoraTecnico = true;
                MostrarBotoneraObjetos = true;
                MostrarBotoneraDocumentos = true;
                MostrarBotoneraMateriales = true;

                Operacion = OperacionFicha.Consulta;
                ActivarListaOtSubestado = true;
                // The stop-reason field is shown in both branches of this state and in no other
                // state method in this file.
                MostrarCampoMotivoParada = true;
            }
            else
            {
                // Same online rule as execution: the bar appears only when Asignable, and then
                // only with assign.
                if (Asignable)
                {
                    Log.v("ONLINE | Parada | Asignable");
                    MostrarBotonera = true;

                    //Mostramos solo los botones permitidos por estado
                    MostrarBotonAsignar = true;
                    MostrarBotonIniciar = false;
                    MostrarBotonParar = false;
                    MostrarBotonFinalizar = false;
                    MostrarBotonCerrar = false;
                }
                else
                {
                    Log.v("ONLINE | Parada | No asignable");
                    MostrarBotonera = false;
                }

                //Solo mostramos desasignar si pertenece al tecnico, el resto no
                MostrarBotonDesasignar = false;
                MostrarBotonAnadirTarea = false;

                //No mostramos barra de objetos
                MostrarBotoneraObjetos = false;
                MostrarBotoneraDocumentos = false;
                MostrarBotoneraMateriales = false;

                //Solo mostramos añadir registro si pertenece al tecnico, el resto no
                MostrarBotonAnadirRegistroHoraTecnico = false;

                //Mostrar campo motivo parada
                MostrarCampoMotivoParada = true;

                //Bloqueamos modificación
                Operacion = OperacionFicha.Consulta;

                //Mostramos solapa Documentos solo si tiene documentos
                MostrarPestanaDocumentos = !DocumentosVacio;
            }
        }

        /// <summary>
        /// Finished OT. Both branches end with the whole form locked: no button bar, no add
        /// actions, the subestado list disabled and Operacion set to Consulta. The branches differ
        /// only in the log text and in the online branch recomputing the Documents tab.
        /// </summary>
        private void PostCargarDatosFichaOTFinalizada()
        {
            if (EnLocal)
            {
                Log.v("LOCAL | Finalizada");
            }
            else
            {
                Log.v("ONLINE | Finalizada");

                //Mostramos solapa Documentos solo si tiene documentos
                MostrarPestanaDocumentos = !DocumentosVacio;
            }

            // These flags are set after the branch, so local and online get the same locked
            // layout. The individual state-button flags are not reset, only MostrarBotonera is
            // cleared.
            MostrarBotonera = false;
            MostrarBotonDesasignar = false;
            MostrarBotonAnadirTarea = false;
            MostrarBotonAnadirRegistroHoraTecnico = false;
            MostrarBotoneraObjetos = false;
            MostrarBotoneraDocumentos = false;
            MostrarBotoneraMateriales = false;
            ActivarListaOtSubestado = false;
            //Mostrar campo motivo parada
            MostrarCampoMotivoParada = false;

            Operacion = OperacionFicha.Consulta;
        }

        //Estado OT anulada
        private void PostCargarDatosFichaOTAnulada()
        {
            // Apart from the log text, the steps match PostCargarDatosFichaOTFinalizada. The form
            // is locked and only the online branch updates the Documents tab.
            if (EnLocal)
            {
                Log.v("LOCAL | Anulada");
            }
            else
            {
                Log.v("ONLINE | Anulada");

                //Mostramos solapa Documentos solo si tiene documentos
                MostrarPestanaDocumentos = !DocumentosVacio;
            }

            MostrarBotonera = false;
            MostrarBotonDesasignar = false;
            MostrarBotonAnadirTarea = false;
            MostrarBotonAnadirRegistroHoraTecnico = false;
            MostrarBotoneraObjetos = false;
            MostrarBotoneraMateriales = false;
            MostrarBotoneraDocumentos = false;
            ActivarListaOtSubestado = false;
            //Mostrar campo motivo parada
            MostrarCampoMotivoParada = false;
            Operacion = OperacionFicha.Consulta;

        }

        //Estado OT cerrada
        private void PostCargarDatosFichaOTCerrada()
        {
            // Same locked layout as the finished and cancelled states. Only the log text differs.
            if (EnLocal)
            {
                Log.v("LOCAL | Cerrada");
            }
            else
            {
                Log.v("ONLINE | Cerrada");

                //Mostramos solapa Documentos solo si tiene documentos
                MostrarPestanaDocumentos = !DocumentosVacio;
            }

            MostrarBotonera = false;
            MostrarBotonDesasignar = false;
            MostrarBotonAnadirTarea = false;
            MostrarBotonAnadirRegistroHoraTecnico = false;
            MostrarBotoneraObjetos = false;
            MostrarBotoneraMateriales = false;
            MostrarBotoneraDocumentos = false;
            ActivarListaOtSubestado = false;
            //Mostrar campo motivo parada
            MostrarCampoMotivoParada = false;
            Operacion = OperacionFicha.Consulta;

        }

        //Estado OT En Elaboracion
        private void PostCargarDatosFichaOTElaboracion()
        {
            // Same locked layout as the other closed states, with the Documents tab recomputed
            // only online.
            if (EnLocal)
            {
                Log.v("LOCAL | Elaboración");
            }
            else
            {
                Log.v("ONLINE | Elaboración");

                //Mostramos solapa Documentos solo si tiene documentos
                MostrarPestanaDocumentos = !DocumentosVacio;
            }

            MostrarBotonera = false;
            MostrarBotonDesasignar = false;
            MostrarBotonAnadirTarea = false;
            MostrarBotonAnadirRegistroHoraTecnico = false;
            MostrarBotoneraObjetos = false;
            MostrarBotoneraMateriales = false;
            MostrarBotoneraDocumentos = false;
            ActivarListaOtSubestado = false;
            ActivarListaOtSubestado = false;
            //Mostrar campo motivo parada
            MostrarCampoMotivoParada = false;
            Operacion = OperacionFicha.Consulta;

        }

        //Estado OT En Cumplimentada
        private void PostCargarDatosFichaOTCumplimentada()
        {
            // Same locked layout again. Only the log text distinguishes this state from the
            // finished one.
            if (EnLocal)
            {
                Log.v("LOCAL | Cumplimentada");
            }
            else
            {
                Log.v("ONLINE | Cumplimentada");

                //Mostramos solapa Documentos solo si tiene documentos
                MostrarPestanaDocumentos = !DocumentosVacio;
            }

            MostrarBotonera = false;
            MostrarBotonDesasignar = false;
            MostrarBotonAnadirTarea = false;
            MostrarBotonAnadirRegistroHoraTecnico = false;
            MostrarBotoneraObjetos = false;
            MostrarBotoneraDocumentos = false;
            MostrarBotoneraMateriales = false;
            ActivarListaOtSubestado = false;
            //Mostrar campo motivo parada
            MostrarCampoMotivoParada = false;
            Operacion = OperacionFicha.Consulta;
        }
#endregion

#region Carga de datos General
        /// <summary>
        /// Copies the General tab values from the OT and derives which fields are shown and
        /// editable. When ListaOtSubestados is null, OTSubestado is left untouched and keeps its
        /// previous value.
        /// </summary>
        private void CargarDatosSolapaOTGeneral(OT ot)
        {
            Id = ot.Id;
            Asunto = ot.Asunto;

            PermiteCrearTareas = ot.PermiteCrearTareas;

            EstadoOT = ot.EstadoOT;
            if (ListaOtSubestados != null)
            {
                if (ot.OTSubestado?.Id != null)
                {
                    // First throws InvalidOperationException when no item in ListaOtSubestados has
                    // the OT's subestado Id. The selected value is therefore the same instance as
                    // an item of that list, not ot.OTSubestado.
                    OTSubestado = ListaOtSubestados.First(otSubestado => otSubestado.Id.Equals(ot.OTSubestado.Id.Value));
                }
                else
                {
                    OTSubestado = null;
                }
            }
            SolicitudTipo = ot.SolicitudTipo;

            Prioridad = ot.Prioridad;
            Periodicidad = ot.Periodicidad;

            FechaCreacion = ot.FechaCreacion;

            // Campos OT Programadas
            FechaInicioPrevista = ot.FechaInicioPrevista;
            FechaFinPrevista = ot.FechaFinPrevista;

            // Rutinaria or programmed OTs hide the service type, observations and creation date,
            // clearing their values, and only the programmed-OT selectable fields are editable.
            // Any other OT gets the opposite set with the values copied from the OT.
            if (EsRutinaria || ServicioOT.EsProgramada(ot))
            {
                MostrarCamposOTNoRutinariaOProgramada = false;
                ModificacionCamposSeleccionablesOTsProgramadas = true;
                ModificacionCamposSeleccionablesOTsNoProgramadas = false;
                IdTipoServicio = null;
                TipoServicio = null;
                Observaciones = null;
                MostrarFechaCreacion = false;
            }
            else
            {
                MostrarCamposOTNoRutinariaOProgramada = true;
                ModificacionCamposSeleccionablesOTsProgramadas = false;
                ModificacionCamposSeleccionablesOTsNoProgramadas = true;
                IdTipoServicio = ot.IdServicioTipo;
                TipoServicio = ot.NombreServicioTipo;
                Observaciones = ot.Observaciones;
                MostrarFechaCreacion = true;
            }

            IdEspacio = ot.IdEspacio;
            NombreIdentificadorEspacio = ot.NombreIdentificadorEspacio;

            IdZona = ot.IdZona;
            NombreIdentificadorZona = ot.NombreIdentificadorZona;

            NombreProveedor = ot.NombreProveedor;

            IdGrupoTecnicos = ot.IdGrupoTecnicos;
            NombreGrupoTecnicos = ot.NombreGrupoTecnicos;

            ComentariosGestor = ot.ComentariosGestor;
            ComentariosResponsable = ot.ComentariosResponsable;

            IdTecnicoResponsable = ot.IdTecnicoResponsable;
            NombreTecnicoResponsable = ot.NombreTecnicoResponsable;
            // The technician picker is enabled when the OT has no lock session, or when its lock
            // session equals Ajustes.IdSesion. Both are compared as strings, so an OT locked by
            // another session leaves it disabled.
            ActivarSeleccionableAsignarTecnicoOTBasico = ot.IdAppSesionBloq == null || ot.IdAppSesionBloq?.ToString() == Ajustes.IdSesion.ToString();
            ComentariosTecnico = ot.ComentariosTecnico;

            FechaInicioReal = ot.FechaInicioReal;
            FechaFinReal = ot.FechaFinReal;

            IdFamilia = ot.IdFamilia;
            NombreFamilia = ot.NombreFamilia;
            NombreRecursivoFamilia = ot.NombreRecursivoFamilia;

            AsociarObjetoObligatorio = ot.AsociarObjetoObligatorio;
            // The finalization state is copied only when the OT has one. Otherwise
            // IdEstadoFinalizacionOT and its name keep their earlier values.
            if (ot.IdEstadoFinalizacionOT != null)
            {
                IdEstadoFinalizacionOT = ot.IdEstadoFinalizacionOT;
                NombreEstadoFinalizacionOT = ot.NombreEstadoFinalizacionOT;
            }
            PendienteSincronizar = ot.PendienteSinc;

            MotivoParadaObligatorio = ot.MotivoParadaObligatorio;

            // ZonaObligatoria and TipoServicioObligatorio are copied only when the OT has no
            // IdGama. For an OT with one, the previous values remain.
            if (ot.IdGama == null)
            {
                ZonaObligatoria = ot.ZonaObligatoria;
                TipoServicioObligatorio = ot.TipoServicioObligatorio;
            }

            ComentarioTecnicosObligatorio = ot.ComentarioTecnicosObligatorio;
        }
#endregion

#region Carga de datos Tareas
        /// <summary>
        /// Wraps each OTTarea in an InterfazTarea that carries the OT-wide requirement flags, then
        /// sorts them. The flags come from InterfazOT.GetOT(), not from the tasks.
        /// </summary>
        private void CargarDatosSolapaOTTareas(List<OTTarea> OTTareas)
        {
            // Each nullable flag without a value counts as false. For example, a null
            // EstadoRealizacionObligatorio makes no task require a realization state through this
            // argument.
            bool estadoRealizacionObligatorio = InterfazOT.GetOT().EstadoRealizacionObligatorio.HasValue ? InterfazOT.GetOT().EstadoRealizacionObligatorio.Value : false;
            bool valorLecturaObligatorio = InterfazOT.GetOT().ValorLecturaObligatorio.HasValue ? InterfazOT.GetOT().ValorLecturaObligatorio.Value : false;
            bool observacionesObligadas = InterfazOT.GetOT().ObservacionesObligatorias.HasValue ? InterfazOT.GetOT().ObservacionesObligatorias.Value : false;
            bool observacionesTareaObligadas = InterfazOT.GetOT().ObservacionesTareaObligatorias.HasValue ? InterfazOT.GetOT().ObservacionesTareaObligatorias.Value : false;
            bool obligarCampoObservacionesEstadoIncorrecto = InterfazOT.GetOT().ObservacionesObligatoriasEstadoRealizacionIncorrecto.HasValue ? InterfazOT.GetOT().ObservacionesObligatoriasEstadoRealizacionIncorrecto.Value : false;
            // A missing default realization state is passed as -1.
            long idEstadoRealizacionDefecto = InterfazOT.GetOT().IdOtTareaRealizacion.HasValue ? InterfazOT.GetOT().IdOtTareaRealizacion.Value : -1;
            // Writes the field _Tareas directly. OrdenarTareas then builds the sorted collection
            // and assigns it through the Tareas property.
            _Tareas = new ObservableCollection<InterfazTarea>(OTTareas.Select(tarea => new InterfazTarea(tarea, this, estadoRealizacionObligatorio, valorLecturaObligatorio, observacionesObligadas, idEstadoRealizacionDefecto, obligarCampoObservacionesEstadoIncorrecto, observacionesTareaObligadas)));
            OrdenarTareas();
            // TareasVacia was just set inside OrdenarTareas, so this line has to stay after that
            // call. Locally the tab is always shown; online it appears only when there are tasks.
            MostrarPestanaTareas = EnLocal || !TareasVacia;
        }

        /// <summary>
        /// Rebuilds Tareas in display order. First come tasks without ValorLectura, by Orden. Then
        /// come tasks with a ValorLectura, by Elemento and by Orden within each Elemento. Example:
        /// B (no value, Orden 2), A (no value, Orden 1), D (value, same Elemento, Orden 4) and C
        /// (value, same Elemento, Orden 3) come out A, B, C, D. CargandoTareas is true while this
        /// runs.
        /// </summary>
        public void OrdenarTareas()
        {
            List<InterfazTarea> listaOrdenada = new List<InterfazTarea>();

            CargandoTareas = true;
            try
            {
                listaOrdenada.AddRange(Tareas.Where(tarea => !tarea.ValorLectura.HasValue).OrderBy(tarea => tarea.Orden));
                listaOrdenada.AddRange(Tareas.Where(tarea => tarea.ValorLectura.HasValue).OrderBy(tarea => tarea.Elemento).ThenBy(tarea => tarea.Orden));
            }
            catch(Exception e)
            {
                // If a comparison throws, the error goes to TratarExcepcion and execution
                // continues. The collection published below then holds only the tasks added before
                // the failure.
                TratarExcepcion(e, "Error al clasificar la lista de Tareas.");
            }
            // A new collection is assigned on every call instead of sorting in place.
            Tareas = new ObservableCollection<InterfazTarea>(listaOrdenada);
            TareasVacia = Tareas == null || !Tareas.Any();
            CargandoTareas = false;
        }
#endregion

#region Carga de datos AplicarA
        /// <summary>
        /// The AplicaA tab is shown for rutinaria or programmed OTs. Here this is judged from
        /// SolicitudTipo as last set by CargarDatosSolapaOTGeneral, whereas that method passes the
        /// whole OT to EsProgramada.
        /// </summary>
        private void CargarDatosSolapaOTAplicarA(List<OTOperacion> OTOperaciones)
        {
            MostrarPestanaAplicaA = EsRutinaria || ServicioOT.EsProgramada(SolicitudTipo);
            if (MostrarPestanaAplicaA)
            {
                // ListaAplicaA is replaced only when the tab is shown. Otherwise it and
                // ListaAplicaAVacia keep their earlier values.
                ListaAplicaA = new ObservableCollectionFast<OTOperacion>(OTOperaciones);
                ListaAplicaAVacia = ListaAplicaA == null || !ListaAplicaA.Any();
            }
        }
#endregion

#region Carga de datos Documentos        
        /// <summary>
        /// Deletes temporary files, then splits the OT's documents into documents, images and other
        /// files. Each part is wrapped in an InterfazClasificacionDocumento, and
        /// DocumentosClasificados is rebuilt from the non-empty groups.
        /// </summary>
        private void CargarDatosSolapaOTDocumentos(List<Nucleo.Modelo.Documento> documentos)
        {
            UtilidadesArchivos.EliminarArchivosEnTemporal();
            List<InterfazDocumento> listaDocumentos = new List<InterfazDocumento>();
            List<InterfazDocumento> listaImagenes = new List<InterfazDocumento>();
            List<InterfazDocumento> listaOtros = new List<InterfazDocumento>();
            ClasificarListaDocumentos(documentos, listaDocumentos, listaImagenes, listaOtros);

            // Expandido is taken from the previous group object, so a reload keeps each group
            // expanded or collapsed as before. On the first load there is no previous object and
            // the group starts expanded.
            ListaDocumentos = new InterfazClasificacionDocumento(Traductor.Traducir("fichaOT.documentos.documentos"), listaDocumentos, ListaDocumentos?.Expandido ?? true);
            ListaImagenes = new InterfazClasificacionDocumento(Traductor.Traducir("fichaOT.documentos.imagenes"), listaImagenes, ListaImagenes?.Expandido ?? true);
            ListaOtrosArchivos = new InterfazClasificacionDocumento(Traductor.Traducir("fichaOT.documentos.otros"), listaOtros, ListaOtrosArchivos?.Expandido ?? true);

            // The grouped collection is recreated empty and the handlers are attached to the new
            // group objects. The three direct calls then add each non-empty group, in the order
            // documents, images, others.
            DocumentosClasificados = new ObservableCollectionFast<InterfazClasificacionDocumento>();
            ListaDocumentos.CollectionChanged += OcultarMostrarListaDocumentos;
            ListaImagenes.CollectionChanged += OcultarMostrarListaImagenes;
            ListaOtrosArchivos.CollectionChanged += OcultarMostrarListaOtrosArchivos;
            OcultarMostrarListaDocumentos(null, null);
            OcultarMostrarListaImagenes(null, null);
            OcultarMostrarListaOtrosArchivos(null, null);
        }

        /// <summary>
        /// Keeps DocumentosClasificados in step with the documents group. It removes the group when
        /// it has no documents and appends it when it has some and is not listed yet, so it never
        /// appears twice. A group that becomes non-empty later is appended after the groups already
        /// listed.
        /// </summary>
        private void OcultarMostrarListaDocumentos(object sender = null, System.Collections.Specialized.NotifyCollectionChangedEventArgs e = null)
        {
            if (ListaDocumentos == null || ListaDocumentos.NumeroDocumentos == 0)
            {
                DocumentosClasificados.Remove(ListaDocumentos);
            }
            else if (!DocumentosClasificados.Contains(ListaDocumentos))
            {
                DocumentosClasificados.Add(ListaDocumentos);
            }

            // The sum covers all three groups. For example, 3 documents, 0 images and 1 other give
            // 4, so DocumentosVacio is false; it is true only when every count is 0.
            DocumentosVacio = ListaDocumentos.NumeroDocumentos + ListaImagenes.NumeroDocumentos + ListaOtrosArchivos.NumeroDocumentos == 0;
        }

        /// <summary>
        /// Same rule as OcultarMostrarListaDocumentos, applied to the images group.
        /// </summary>
        private void OcultarMostrarListaImagenes(object sender = null, System.Collections.Specialized.NotifyCollectionChangedEventArgs e = null)
        {
            if (ListaImagenes == null || ListaImagenes.NumeroDocumentos == 0)
            {
                DocumentosClasificados.Remove(ListaImagenes);
            }
            else if (!DocumentosClasificados.Contains(ListaImagenes))
            {
                DocumentosClasificados.Add(ListaImagenes);
            }

            DocumentosVacio = ListaDocumentos.NumeroDocumentos + ListaImagenes.NumeroDocumentos + ListaOtrosArchivos.NumeroDocumentos == 0;
        }

        /// <summary>
        /// Same rule, applied to the other-files group.
        /// </summary>
        private void OcultarMostrarListaOtrosArchivos(object sender = null, System.Collections.Specialized.NotifyCollectionChangedEventArgs e = null)
        {
            if (ListaOtrosArchivos == null || ListaOtrosArchivos.NumeroDocumentos == 0)
            {
                DocumentosClasificados.Remove(ListaOtrosArchivos);
            }
            else if (!DocumentosClasificados.Contains(ListaOtrosArchivos))
            {
                DocumentosClasificados.Add(ListaOtrosArchivos);
            }

            DocumentosVacio = ListaDocumentos.NumeroDocumentos + ListaImagenes.NumeroDocumentos + ListaOtrosArchivos.NumeroDocumentos == 0;
        }

        /// <summary>
        /// Same steps as CargarDatosSolapaOTDocumentos for the gama's documents. It uses separate
        /// group objects, the collection DocumentosGamaClasificados and the flag
        /// DocumentosGamaVacio, so the OT's own document groups are left untouched.
        /// </summary>
        private void CargarDatosSolapaOTDocumentosGama(List<Nucleo.Modelo.Documento> documentosGama)
        {
            UtilidadesArchivos.EliminarArchivosEnTemporal();
            List<InterfazDocumento> listaDocumentos = new List<InterfazDocumento>();
            List<InterfazDocumento> listaImagenes = new List<InterfazDocumento>();
            List<InterfazDocumento> listaOtros = new List<InterfazDocumento>();
            ClasificarListaDocumentos(documentosGama, listaDocumentos, listaImagenes, listaOtros);

            ListaDocumentosGama = new InterfazClasificacionDocumento(Traductor.Traducir("fichaOT.documentos.documentos"), listaDocumentos, ListaDocumentosGama?.Expandido ?? true);
            ListaImagenesGama = new InterfazClasificacionDocumento(Traductor.Traducir("fichaOT.documentos.imagenes"), listaImagenes, ListaImagenesGama?.Expandido ?? true);
            ListaOtrosArchivosGama = new InterfazClasificacionDocumento(Traductor.Traducir("fichaOT.documentos.otros"), listaOtros, ListaOtrosArchivosGama?.Expandido ?? true);

            DocumentosGamaClasificados = new ObservableCollectionFast<InterfazClasificacionDocumento>();
            ListaDocumentosGama.CollectionChanged += OcultarMostrarListaDocumentosGama;
            ListaImagenesGama.CollectionChanged += OcultarMostrarListaImagenesGama;
            ListaOtrosArchivosGama.CollectionChanged += OcultarMostrarListaOtrosArchivosGama;
            OcultarMostrarListaDocumentosGama(null, null);
            OcultarMostrarListaImagenesGama(null, null);
            OcultarMostrarListaOtrosArchivosGama(null, null);
        }

        /// <summary>
        /// Adds or removes the gama documents group in DocumentosGamaClasificados by the same rule
        /// as the OT's groups.
        /// </summary>
        private void OcultarMostrarListaDocumentosGama(object sender = null, System.Collections.Specialized.NotifyCollectionChangedEventArgs e = null)
        {
            if (ListaDocumentosGama == null || ListaDocumentosGama.NumeroDocumentos == 0)
            {
                DocumentosGamaClasificados.Remove(ListaDocumentosGama);
            }
            else if (!DocumentosGamaClasificados.Contains(ListaDocumentosGama))
            {
                DocumentosGamaClasificados.Add(ListaDocumentosGama);
            }

            // DocumentosGamaVacio is true only when the three gama groups all have 0 documents.
            DocumentosGamaVacio = ListaDocumentosGama.NumeroDocumentos + ListaImagenesGama.NumeroDocumentos + ListaOtrosArchivosGama.NumeroDocumentos == 0;
        }

        /// <summary>
        /// Same rule for the gama images group.
        /// </summary>
        private void OcultarMostrarListaImagenesGama(object sender = null, System.Collections.Specialized.NotifyCollectionChangedEventArgs e = null)
        {
            if (ListaImagenesGama == null || ListaImagenesGama.NumeroDocumentos == 0)
            {
                DocumentosGamaClasificados.Remove(ListaImagenesGama);
            }
            else if (!DocumentosGamaClasificados.Contains(ListaImagenesGama))
            {
                DocumentosGamaClasificados.Add(ListaImagenesGama);
            }

            DocumentosGamaVacio = ListaDocumentosGama.NumeroDocumentos + ListaImagenesGama.NumeroDocumentos + ListaOtrosArchivosGama.NumeroDocumentos == 0;
        }

        /// <summary>
        /// Same rule for the gama other-files group, also recomputing DocumentosGamaVacio.
        /// </summary>
        private void OcultarMostrarListaOtrosArchivosGama(object sender = null, System.Collections.Specialized.NotifyCollectionChangedEventArgs e = null)
        {
            if (ListaOtrosArchivosGama == null || ListaOtrosArchivosGama.NumeroDocumentos == 0)
            {
                DocumentosGamaClasificados.Remove(ListaOtrosArchivosGama);
            }
            else if (!DocumentosGamaClasificados.Contains(ListaOtrosArchivosGama))
            {
                DocumentosGamaClasificados.Add(ListaOtrosArchivosGama);
            }
            DocumentosGamaVacio = ListaDocumentosGama.NumeroDocumentos + ListaImagenesGama.NumeroDocumentos + ListaOtrosArchivosGama.NumeroDocumentos == 0;
        }

#endregion
    }
}
