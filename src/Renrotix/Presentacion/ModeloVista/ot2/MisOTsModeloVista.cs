/*
 * Keeps a list of OTs loaded from local storage and shows it in named groups. CargarMisOTsAsync
 * fetches the OTs with the current Filtros and wraps each one in an InterfazOT. Assigning MisOTs
 * starts ClasificarListaMisOTs in the background, which splits the list into
 * InterfazClasificacionOT groups by the chosen Clasificacion and sorts each group with a Dynamic
 * LINQ string from OrderByOT. The popups edit Filtros, Ordenacion and Clasificacion through the
 * property setters, so each edit reloads or regroups the list, and Filtros and Ordenacion are also
 * stored in Ajustes. Each InterfazOT reports selection changes to ListaOTsOTSeleccionada, and
 * DesasignarOTsSeleccionadas runs DesasignarOT for the selected OTs with limited concurrency,
 * removing each one from MisOTs and regrouping.
 */
using RenleZa.Negocio.Servicio.ot2;
using RenleZa.Nucleo.Elementos;
using RenleZa.Nucleo.Modelo.ot2;
using RenleZa.Nucleo.Utilidades;
using RenleZa.Presentacion.Interfaz.ot2;
using RenleZa.Presentacion.Vista.ot2;
using RenleZa.Recursos.Diccionario;
using Microsoft.Maui.Controls;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Threading.Tasks;
using System.Windows.Input;
using static RenleZa.Nucleo.Elementos.TaskExtensions;
using RenleZa.Nucleo;

namespace RenleZa.Presentacion.ModeloVista.ot2
{
    public class MisOTsModeloVista : BaseModeloVista
    {
        private ClasificacionesMisOTS _Clasificacion;
        /// <summary>
        /// Setting this starts a regroup with Task.Run, which is not awaited, so the grouping
        /// finishes later on a thread-pool thread. Runs that overlap can finish in any order, and
        /// the last one to assign MisOTsClasificadas decides the result. The constructor writes
        /// _Clasificacion directly, so it does not start a regroup.
        /// </summary>
        public ClasificacionesMisOTS Clasificacion
        {
            get { return _Clasificacion; }
            set
            {
                SetValue(ref _Clasificacion, value);
                Task.Run(() => ClasificarListaMisOTs());
            }
        }

        private Dictionary<string, object> _Filtros;
        /// <summary>
        /// Besides notifying, the setter stores the dictionary in Ajustes.FiltrosMisOTs and starts
        /// CargarMisOTsAsync without awaiting it. The reload then assigns MisOTs, which regroups.
        /// Assigning the same dictionary instance again still triggers a reload, because that call
        /// does not depend on SetValue.
        /// </summary>
        public Dictionary<string, object> Filtros
        {
            get { return _Filtros; }
            set
            {
                SetValue(ref _Filtros, value);
                Ajustes.FiltrosMisOTs = value;
                CargarMisOTsAsync().SafeFireAndForget(false, null);
            }
        }

        private List<OrdenListaOT> _Ordenacion;
        /// <summary>
        /// Stored in Ajustes.OrdenMisOTs and followed by a background regroup. Sorting inside each
        /// group happens in ClasificarListaMisOTs through OrderByOT, not on MisOTs itself, so a new
        /// order needs a regroup to take effect.
        /// </summary>
        public List<OrdenListaOT> Ordenacion
        {
            get { return _Ordenacion; }
            set
            {
                SetValue(ref _Ordenacion, value);
                Ajustes.OrdenMisOTs = value;
                Task.Run(() => ClasificarListaMisOTs());
            }
        }

        /// <summary>
        /// These are plain fields, so changing them notifies nothing. The view sees them only
        /// through TextoContadorElementos, which ActualizarTextoContadorOTs rebuilds after each
        /// recount.
        /// </summary>
        public int ElementosEncontrados = 0;
        public int ElementosSeleccionados = 0;
        private bool _MisOTsVacia;
        /// <summary>
        /// Written both by CargarMisOTsAsync, from the size of MisOTs, and by
        /// ClasificarListaMisOTs, from the number of groups. Its final value depends on which of
        /// the two wrote last.
        /// </summary>
        public bool MisOTsVacia
        {
            get { return _MisOTsVacia; }
            set { SetValue(ref _MisOTsVacia, value); }
        }

        private bool _cargandoMisOTs;
        public bool CargandoMisOTs
        {
            get { return _cargandoMisOTs; }
            set { SetValue(ref _cargandoMisOTs, value); }
        }

        private ObservableCollection<InterfazOT> _MisOTs;
        /// <summary>
        /// Every assignment starts a background regroup. Changes made in place, such as Remove, do
        /// not pass through this setter, so DesasignarOT calls ClasificarListaMisOTs itself after
        /// removing an OT.
        /// </summary>
        public ObservableCollection<InterfazOT> MisOTs
        {
            get { return _MisOTs; }
            set
            {
                SetValue(ref _MisOTs, value);
                Task.Run(() => ClasificarListaMisOTs());
            }
        }

        /// <summary>
        /// Replaced as a whole on each regroup. ClaisficacionExtendida reads the previous instance
        /// by group name, so each group keeps its Expandido state in the new grouping.
        /// </summary>
        public ObservableCollection<InterfazClasificacionOT> _MisOTsClasificadas;
        public ObservableCollection<InterfazClasificacionOT> MisOTsClasificadas
        {
            get { return _MisOTsClasificadas; }
            set { SetValue(ref _MisOTsClasificadas, value); }
        }

        private bool _ModoSeleccion;
        public bool ModoSeleccion
        {
            get { return _ModoSeleccion; }
            set { SetValue(ref _ModoSeleccion, value); }
        }

        /// <summary>
        /// While false, ListaOTsOTSeleccionada returns without recounting. SeleccionarTodasLasOTs
        /// and DesasignarOT switch it off during bulk changes so per-item callbacks do not recount
        /// the whole list, then count once themselves.
        /// </summary>
        private bool ActualizarContadorOTsSeleccionadas = true;

        public bool MostrarFiltroAlerta
        {
            get { return _MostrarFiltroAlerta; }
            set { SetValue(ref _MostrarFiltroAlerta, value); }
        }

        /// <summary>
        /// Passed to PopupFiltrosVista as a callback, so the popup can turn the filter indicator on
        /// or off.
        /// </summary>
        private void MarcarFiltroAlerta(bool value)
        {
            MostrarFiltroAlerta = value;
        }

        private string _TextoContadorElementos;
        public string TextoContadorElementos
        {
            get { return _TextoContadorElementos; }
            set { SetValue(ref _TextoContadorElementos, value); }
        }

        /// <summary>
        /// Each command property here builds a new command object every time it is read.
        /// </summary>
        public ICommand CommandAbrirVistaPopupClasificar { get { return new Command(AbrirVistaPopupClasificar); } }

        public ICommand CommandAbrirVistaPopupFiltros { get { return new Command(AbrirPopupFiltros); } }

        public ICommand CommandAbrirVistaPopupOrden { get { return new Command(AbrirPopupOrden); } }

        public IAsyncCommand<InterfazOT> CommandAbrirFichaOT { get { return new AsyncCommand<InterfazOT>(SeleccionarOT); } }

        public IAsyncCommand CommandRecargarMisOTs { get { return new AsyncCommand(CargarMisOTsAsync); } }

        public IAsyncCommand CommandDesasignarOTsSeleccionada { get { return new AsyncCommand(DesasignarOTsSeleccionadas); } }

        public ICommand CommandSeleccionarTodasLasOTs { get { return new Command(SeleccionarTodasLasOTs); } }

        /// <summary>
        /// Starts true, but the constructor overwrites it from the stored filters.
        /// </summary>
        private bool _MostrarFiltroAlerta = true;

        /// <summary>
        /// Establece los filtros predeterminados de las OTs.
        /// </summary>
        public MisOTsModeloVista() : base()
        {
            // Default filters are built only when Ajustes holds none, so filters already stored
            // are reused as they are. The defaults start with the estado_ot key set to a value
            // taken from PopupFiltrosModeloVista.
            if (Ajustes.FiltrosMisOTs == null)
            {
                Ajustes.FiltrosMisOTs = new Dictionary<string, object>
                {
                    ["estado_ot"] = PopupFiltrosModeloVista.valor_estado_agrupado_en_curso
                };

                // The default zone is stored as a pair of entries: its Id under id_espacio_zona
                // and its NombreIdentificador under nombre_referencia_espacio_zona.
                if (Ajustes.Preferencias.InmuebleFiltroPorDefecto != null)
                {
                    Ajustes.FiltrosMisOTs.Add(
                        "id_espacio_zona",
                        Ajustes.Preferencias.InmuebleFiltroPorDefecto.Id
                    );
                    Ajustes.FiltrosMisOTs.Add(
                        "nombre_referencia_espacio_zona",
                        Ajustes.Preferencias.InmuebleFiltroPorDefecto.NombreIdentificador
                    );
                }

                // A predefined date choice takes precedence. The explicit from and to bounds are
                // used only when FechaVisualizacion is null, and each bound is added only if it is
                // set, so a range with only one end is possible.
                if (Ajustes.Preferencias.FechaVisualizacion != null)
                {
                    Ajustes.FiltrosMisOTs.Add(
                        "fecha_predefinida",
                        Ajustes.Preferencias.FechaVisualizacion.Id
                    );
                } 
                else if (Ajustes.Preferencias.FechaVisualizacionDesde != null || Ajustes.Preferencias.FechaVisualizacionHasta != null)
                {
                    if (Ajustes.Preferencias.FechaVisualizacionDesde != null)
                    {
                        Ajustes.FiltrosMisOTs.Add(
                            "fecha_prevista_desde",
                            Ajustes.Preferencias.FechaVisualizacionDesde
                        );
                    }
                    if (Ajustes.Preferencias.FechaVisualizacionHasta != null)
                    {
                        Ajustes.FiltrosMisOTs.Add(
                            "fecha_prevista_hasta",
                            Ajustes.Preferencias.FechaVisualizacionHasta
                        );
                    }
                }
            }
            
            // An empty list means no explicit order, and OrderByOT then sorts by Id descending.
            if (Ajustes.OrdenMisOTs == null)
            {
                Ajustes.OrdenMisOTs = new List<OrdenListaOT>();
            }

            // The fields are written directly here to avoid the regroup in the setters. Filtros,
            // by contrast, is assigned through its property, which writes the same dictionary back
            // to Ajustes and starts the first load without awaiting it.
            _Clasificacion = Ajustes.ClasificacionMisOTs.Value;
            Filtros = Ajustes.FiltrosMisOTs;
            // The alert shows only for a non-empty filter set that filtrosPorDefecto does not
            // report as the default one.
            MostrarFiltroAlerta = Ajustes.FiltrosMisOTs.Count > 0 && !PopupFiltrosModeloVista.filtrosPorDefecto(Ajustes.FiltrosMisOTs, false);
            // _Ordenacion is set after the load has already been started. If a regroup runs before
            // this line, OrderByOT finds it null and sorts by Id descending.
            _Ordenacion = Ajustes.OrdenMisOTs;
        }

        /// <summary>
        /// Awaits a load tied to VistaCancellationToken through CheckFire. This load is separate
        /// from the one the constructor starts through the Filtros setter.
        /// </summary>
        public override async Task LoadDataAsync()
        {
            await CargarMisOTsAsync().CheckFire(VistaCancellationToken);
        }

        private void AbrirVistaPopupClasificar()
        {
            // The click guard, plus the check that no PopupClasificacionVista is already on top,
            // stops repeated taps from stacking popups. Clicks are enabled again in finally even
            // if pushing the popup throws.
            if (CanClick() && !UtilidadesPresentacion.PaginaModalEstaEnTop(typeof(PopupClasificacionVista)))
            {
                try
                {
                    DisableClick();
                    // The popup receives a getter and setter bound to the Clasificacion property,
                    // so a choice made there goes through the setter and regroups the list.
                    Vista.Elemento.BasePopup.PushPopup(new PopupClasificacionVista(
                        new Nucleo.Elementos.Interfaz<ClasificacionesMisOTS>(
                            () => { return Clasificacion; },
                            (ClasificacionesMisOTS value) => { Clasificacion = value; })
                    ));
                }
                catch (Exception excepcion)
                {
                    TratarExcepcion(excepcion, "Error al abrir PopupClasificacionVista.");
                }
                finally
                {
                    EnableClick();
                }
            }
        }

        public void AbrirPopupFiltros()
        {
            if (CanClick() && !UtilidadesPresentacion.PaginaModalEstaEnTop(typeof(PopupFiltrosVista)))
            {
                try
                {
                    DisableClick();
                    // The getter and setter pair sends edits through the Filtros setter, which
                    // stores the filters and reloads. MarcarFiltroAlerta lets the popup update the
                    // filter indicator.
                    Vista.Elemento.BasePopup.PushPopup(new PopupFiltrosVista(
                        false,
                        new Nucleo.Elementos.Interfaz<Dictionary<string, object>>(
                            () => { return Filtros; },
                            (Dictionary<string, object> value) => { Filtros = value; }),
                        new Action<bool>(MarcarFiltroAlerta),
                        false
                    ));
                }
                catch (Exception excepcion)
                {
                    TratarExcepcion(excepcion, "Error al abrir PopupFiltrosVista.");
                }
                finally
                {
                    EnableClick();
                }
            }
        }

        private void AbrirPopupOrden()
        {
            if (CanClick() && !UtilidadesPresentacion.PaginaModalEstaEnTop(typeof(PopupOrdenVista)))
            {
                try
                {
                    DisableClick();
                    // Edits go through the Ordenacion setter, which stores the order and regroups.
                    Vista.Elemento.BasePopup.PushPopup(new PopupOrdenVista(
                        false,
                        new Nucleo.Elementos.Interfaz<List<OrdenListaOT>>(
                            () => { return Ordenacion; },
                            (List<OrdenListaOT> value) => { Ordenacion = value; }
                        ))
                    );
                }
                catch (Exception excepcion)
                {
                    TratarExcepcion(excepcion, "Error al abrir PopupOrdenVista.");
                }
                finally
                {
                    EnableClick();
                }
            }
        }


        private async Task SeleccionarOT(InterfazOT interfazOT)
        {
            // Opens the detail page for the tapped OT unless a FichaOTVista is already the top
            // page. Navigation is awaited before clicks are enabled again.
            if (CanClick() && !UtilidadesPresentacion.PaginaEstaEnTop(typeof(FichaOTVista)))
            {
                try
                {
                    DisableClick();
                    await Application.Current.MainPage.Navigation.PushAsync(new FichaOTVista(interfazOT));
                }
                catch (Exception excepcion)
                {
                    TratarExcepcion(excepcion, "Error al abrir FichaOTVista.");
                }
                finally
                {
                    EnableClick();
                }
            }
        }

        /// <summary>
        /// Obtiene las OTs locales según los filtros y actualiza el contador.
        /// </summary>
        private async Task CargarMisOTsAsync()
        {
            ServicioOT servicioOT = new ServicioOT();
            List<OT> lstOTs;
            // The busy flag is set before the try and cleared after the catch, so it is reset both
            // on success and after a failure the catch has reported.
            CargandoMisOTs = true;

            try
            {
                // The view's cancellation token is passed through CheckFire. On failure the catch
                // reports the error and MisOTs keeps its previous collection.
                lstOTs = await servicioOT.ObtenerOTsLocal(Filtros, true).CheckFire(VistaCancellationToken);
                // Each wrapper receives CargarMisOTsAsync as a reload callback and
                // ListaOTsOTSeleccionada for selection changes. Assigning MisOTs here also starts
                // the background regroup.
                MisOTs = new ObservableCollection<InterfazOT>(lstOTs.Select(ot => new InterfazOT(ot, CargarMisOTsAsync, ListaOTsOTSeleccionada)));
                // The handler is attached only to this new collection. Later removals from it,
                // such as those in DesasignarOT, raise a change notification for
                // MisOTsClasificadas.
                MisOTs.CollectionChanged += (sender, e) =>
                {
                    OnPropertyChanged("MisOTsClasificadas");
                };
                ElementosEncontrados = MisOTs.Count();
                // A reload leaves selection mode, so the counter text switches to the found-count
                // form.
                ModoSeleccion = false;
                ActualizarTextoContadorOTs();
            }
            catch (Exception excepcion)
            {
                TratarExcepcion(excepcion, "Error al cargar la lista de OTs");
            }

            CargandoMisOTs = false;
            // True when loading failed before any list existed, or when the loaded list is empty.
            MisOTsVacia = MisOTs == null || MisOTs.Count < 1;
        }

        /// <summary>
        /// Rebuilds MisOTsClasificadas from MisOTs. It runs through Task.Run from the setters and
        /// synchronously from DesasignarOT. Any exception is passed to TratarExcepcion, and the
        /// groups built up to that point are still published. Such exceptions include a null
        /// MisOTs, an unhandled Clasificacion or an unknown sort field.
        /// </summary>
        private void ClasificarListaMisOTs()
        {
            List<InterfazClasificacionOT> otsClasificadas = new List<InterfazClasificacionOT>();
            // Name of the catch-all group for OTs whose grouping value is null. After the switch
            // it is also used to move that group to the end.
            String nombreClasificacionSinClasificar = Traductor.Traducir("misOTs.sinClasificar");
            try
            {
                List<InterfazOT> otsParaClasificar;
                switch (Clasificacion)
                {
                    case ClasificacionesMisOTS.estado:
                        // The key-based cases all follow one pattern. They sort by the key, map
                        // each OT to its display name or the catch-all name, and take the Distinct
                        // names in first-seen order, so the groups follow the sort. Then they
                        // collect the OTs that match each name. Grouping is by translated name, so
                        // two states whose names translate to the same text share one group. Each
                        // name scans the whole list, so the cost grows with groups times OTs.
                        otsParaClasificar = MisOTs?.OrderBy(interfazOT => interfazOT.EstadoOT?.Id).ToList();
                        otsClasificadas = otsParaClasificar
                            .Select(interfazOT => Traductor.Traducir(interfazOT.EstadoOT?.TagNombre) ?? nombreClasificacionSinClasificar)
                            .Distinct()
                            .Select((nombreEstado) => new InterfazClasificacionOT(
                                    nombreEstado,
                                    otsParaClasificar.Where(interfazOT => nombreEstado.Equals(Traductor.Traducir(interfazOT.EstadoOT?.TagNombre) ?? nombreClasificacionSinClasificar)).ToList(),
                                    ClaisficacionExtendida(nombreEstado))
                                ).ToList();
                        break;
                    case ClasificacionesMisOTS.edificioPlanta:
                        // OrderBy puts null space names first, but their catch-all group is moved
                        // to the end after the switch.
                        otsParaClasificar = MisOTs?.OrderBy(interfazOT => interfazOT.NombreIdentificadorEspacio).ToList();
                        otsClasificadas = otsParaClasificar
                            .Select(interfazOT => interfazOT.NombreIdentificadorEspacio ?? nombreClasificacionSinClasificar)
                            .Distinct()
                            .Select((nombreIdentificadorEspacio) => new InterfazClasificacionOT(
                                    nombreIdentificadorEspacio,
                                    otsParaClasificar.Where(interfazOT => nombreIdentificadorEspacio.Equals(interfazOT.NombreIdentificadorEspacio ?? nombreClasificacionSinClasificar)).ToList(),
                                    ClaisficacionExtendida(nombreIdentificadorEspacio))
                                ).ToList();
                        break;
                    case ClasificacionesMisOTS.fecha:
                        // Date grouping uses five fixed buckets created up front, so all five
                        // exist even when some are empty.
                        otsParaClasificar = MisOTs?.ToList();
                        String nombreGrupoAntiguas = Traductor.Traducir("misOTs.grupoAntiguas");
                        InterfazClasificacionOT grupoAntiguas = new InterfazClasificacionOT(nombreGrupoAntiguas, ClaisficacionExtendida(nombreGrupoAntiguas));
                        String nombreGrupoSemanaAnterior = Traductor.Traducir("misOTs.grupoSemanaAnterior");
                        InterfazClasificacionOT semanaAnterior = new InterfazClasificacionOT(nombreGrupoSemanaAnterior, ClaisficacionExtendida(nombreGrupoSemanaAnterior));
                        String nombreGrupoSemanaActual = Traductor.Traducir("misOTs.grupoSemanaActual");
                        InterfazClasificacionOT semanaActual = new InterfazClasificacionOT(nombreGrupoSemanaActual, ClaisficacionExtendida(nombreGrupoSemanaActual));
                        String nombreSemanaSiguiente = Traductor.Traducir("misOTs.grupoSemanaSiguiente");
                        InterfazClasificacionOT semanaSiguiente = new InterfazClasificacionOT(nombreSemanaSiguiente, ClaisficacionExtendida(nombreSemanaSiguiente));
                        String nombreFuturas = Traductor.Traducir("misOTs.grupoFuturas");
                        InterfazClasificacionOT futuras = new InterfazClasificacionOT(nombreFuturas, ClaisficacionExtendida(nombreFuturas));

                        // The bucket edges are the week starts that InicioDeSemana returns for the
                        // dates one week back, today, one week ahead and two weeks ahead. For
                        // example, if the current week starts on day d, the edges are d-7, d, d+7
                        // and d+14. An OT dated d+2 then goes to semanaActual, and one dated d+14
                        // goes to futuras.
                        DateTime primerDiaSemanaAnterior = UtilidadesFecha.InicioDeSemana(UtilidadesFecha.ObtenerFechaActual().AddDays(-7));
                        DateTime primerDiaSemanaActual = UtilidadesFecha.InicioDeSemana(UtilidadesFecha.ObtenerFechaActual());
                        DateTime primerDiaSiguienteSemana = UtilidadesFecha.InicioDeSemana(UtilidadesFecha.ObtenerFechaActual().AddDays(7));
                        DateTime primerDiaFutura = UtilidadesFecha.InicioDeSemana(UtilidadesFecha.ObtenerFechaActual().AddDays(14));

                        // Comparisons are strict, so an OT dated exactly on an edge falls in the
                        // later bucket, and an OT that passes none of the tests goes to futuras.
                        foreach (InterfazOT interfazOT in otsParaClasificar)
                        {
                            if (interfazOT.Fecha < primerDiaSemanaAnterior)
                            {
                                grupoAntiguas.Lista.Add(interfazOT);
                            }
                            else if (interfazOT.Fecha < primerDiaSemanaActual)
                            {
                                semanaAnterior.Lista.Add(interfazOT);
                            }
                            else if (interfazOT.Fecha < primerDiaSiguienteSemana)
                            {
                                semanaActual.Lista.Add(interfazOT);
                            }
                            else if (interfazOT.Fecha < primerDiaFutura)
                            {
                                semanaSiguiente.Lista.Add(interfazOT);
                            }
                            else
                            {
                                futuras.Lista.Add(interfazOT);
                            }
                        }

                        // The buckets are added in chronological order. AnadirGruposFaltantes
                        // later restores this order after the catch-all sort.
                        otsClasificadas.Add(grupoAntiguas);
                        otsClasificadas.Add(semanaAnterior);
                        otsClasificadas.Add(semanaActual);
                        otsClasificadas.Add(semanaSiguiente);
                        otsClasificadas.Add(futuras);
                        break;
                    case ClasificacionesMisOTS.prioridad:
                        // Groups with a higher priority Id come first, and Distinct keeps that
                        // order.
                        otsParaClasificar = MisOTs?.OrderByDescending(interfazOT => interfazOT.Prioridad?.Id).ToList();
                        otsClasificadas = otsParaClasificar
                            .Select(interfazOT => interfazOT.Prioridad?.Nombre ?? nombreClasificacionSinClasificar)
                            .Distinct()
                            .Select((nombrePrioridad) => new InterfazClasificacionOT(
                                        nombrePrioridad,
                                        otsParaClasificar
                                            .Where(interfazOT => nombrePrioridad.Equals(interfazOT.Prioridad?.Nombre ?? nombreClasificacionSinClasificar))
                                            .ToList(),
                                        ClaisficacionExtendida(nombrePrioridad))
                                ).ToList();
                        break;
                    case ClasificacionesMisOTS.grupoTecnicos:
                        otsParaClasificar = MisOTs?.OrderBy(interfazOT => interfazOT.NombreGrupoTecnicos).ToList();
                        otsClasificadas = otsParaClasificar
                            .Select(interfazOT => interfazOT?.NombreGrupoTecnicos ?? nombreClasificacionSinClasificar)
                            .Distinct()
                            .Select((nombreGrupoTecnicos) => new InterfazClasificacionOT(
                                        nombreGrupoTecnicos,
                                        otsParaClasificar
                                            .Where(interfazOT => nombreGrupoTecnicos.Equals(interfazOT.NombreGrupoTecnicos ?? nombreClasificacionSinClasificar))
                                            .ToList(),
                                        ClaisficacionExtendida(nombreGrupoTecnicos))
                                ).ToList();
                        break;
                    case ClasificacionesMisOTS.gama:
                        otsParaClasificar = MisOTs?.OrderBy(interfazOT => interfazOT.NombreGama).ToList();
                        otsClasificadas = otsParaClasificar
                            .Select(interfazOT => interfazOT.NombreGama ?? nombreClasificacionSinClasificar)
                            .Distinct()
                            .Select((nombreGama) => new InterfazClasificacionOT(
                                        nombreGama,
                                        otsParaClasificar.Where(interfazOT => nombreGama.Equals(interfazOT.NombreGama ?? nombreClasificacionSinClasificar)).ToList(),
                                        ClaisficacionExtendida(nombreGama))
                                ).ToList();
                        break;
                    case ClasificacionesMisOTS.tipoServicio:
                        otsParaClasificar = MisOTs?.OrderBy(interfazOT => interfazOT.NombreServicioTipo).ToList();
                        otsClasificadas = otsParaClasificar
                            .Select(interfazOT => interfazOT.NombreServicioTipo ?? nombreClasificacionSinClasificar)
                            .Distinct()
                            .Select((nombreServicioTipo) => new InterfazClasificacionOT(
                                        nombreServicioTipo,
                                        otsParaClasificar
                                            .Where(interfazOT => nombreServicioTipo.Equals(interfazOT.NombreServicioTipo ?? nombreClasificacionSinClasificar))
                                            .ToList(),
                                        ClaisficacionExtendida(nombreServicioTipo))
                                ).ToList();
                        break;
                    case ClasificacionesMisOTS.SolicitudTipo:
                        // Groups appear in the order of the wrapper's SolicitudTipo Id, while
                        // group names are read from the OT returned by GetOT().
                        otsParaClasificar = MisOTs?.OrderBy(interfazOT => interfazOT.SolicitudTipo?.Id).ToList();
                        otsClasificadas = otsParaClasificar
                            .Select(interfazOT => interfazOT.GetOT().SolicitudTipo?.Nombre ?? nombreClasificacionSinClasificar)
                            .Distinct()
                            .Select((nombreSolicitudTipo) => new InterfazClasificacionOT(
                                        nombreSolicitudTipo,
                                        otsParaClasificar
                                            .Where(interfazOT => nombreSolicitudTipo.Equals(interfazOT.GetOT().SolicitudTipo?.Nombre ?? nombreClasificacionSinClasificar))
                                            .ToList(),
                                        ClaisficacionExtendida(nombreSolicitudTipo))
                                ).ToList();
                        break;
                    case ClasificacionesMisOTS.familia:
                        otsParaClasificar = MisOTs?.OrderBy(interfazOT => interfazOT.NombreFamilia).ToList();
                        otsClasificadas = otsParaClasificar
                            .Select(interfazOT => interfazOT.GetOT().NombreFamilia ?? nombreClasificacionSinClasificar)
                            .Distinct()
                            .Select((nombreFamilia) => new InterfazClasificacionOT(
                                        nombreFamilia,
                                        otsParaClasificar
                                            .Where(interfazOT => nombreFamilia.Equals(interfazOT.GetOT().NombreFamilia ?? nombreClasificacionSinClasificar))
                                            .ToList(),
                                        ClaisficacionExtendida(nombreFamilia))
                                ).ToList();
                        break;
                    case ClasificacionesMisOTS.tipoGama:
                        otsParaClasificar = MisOTs?.OrderBy(interfazOT => interfazOT.NombreTipoGama).ToList();
                        otsClasificadas = otsParaClasificar
                            .Select(interfazOT => interfazOT.GetOT().NombreTipoGama ?? nombreClasificacionSinClasificar)
                            .Distinct()
                            .Select((nombreTipoGama) => new InterfazClasificacionOT(
                                        nombreTipoGama,
                                        otsParaClasificar
                                            .Where(interfazOT => nombreTipoGama.Equals(interfazOT.GetOT().NombreTipoGama ?? nombreClasificacionSinClasificar))
                                            .ToList(),
                                        ClaisficacionExtendida(nombreTipoGama))
                                ).ToList();
                        break;
                    case ClasificacionesMisOTS.categoriaSolicitud:
                        otsParaClasificar = MisOTs?.OrderBy(interfazOT => interfazOT.NombreCategoriaSolicitud).ToList();
                        otsClasificadas = otsParaClasificar
                            .Select(interfazOT => interfazOT.NombreCategoriaSolicitud ?? nombreClasificacionSinClasificar)
                            .Distinct()
                            .Select((nombreCategoriaSolicitud) => new InterfazClasificacionOT(
                                        nombreCategoriaSolicitud,
                                        otsParaClasificar
                                            .Where(interfazOT => nombreCategoriaSolicitud.Equals(interfazOT.NombreCategoriaSolicitud ?? nombreClasificacionSinClasificar))
                                            .ToList(),
                                        ClaisficacionExtendida(nombreCategoriaSolicitud))
                                ).ToList();
                        break;
                    case ClasificacionesMisOTS.objeto:
                        // Object grouping builds groups one by one instead of with Distinct. An OT
                        // joins one group for each operation with an IdObjeto, named by
                        // NombreObjeto, and one for each entry in OTObjetos. So an OT can appear
                        // in several groups, and more than once in a group when entries share a
                        // name.
                        otsParaClasificar = MisOTs?.ToList();
                        foreach (InterfazOT interfazOT in otsParaClasificar)
                        {
                            bool otClasificada = false;
                            // Any() sets the flag only when at least one operation qualifies,
                            // which matches the filtered loop below.
                            if (interfazOT.GetOT().OTOperaciones != null && interfazOT.GetOT().OTOperaciones.Any(operacion => operacion.IdObjeto != null))
                            {
                                otClasificada = true;
                                foreach (OTOperacion operacion in interfazOT.GetOT().OTOperaciones.Where(operacion => operacion.IdObjeto != null))
                                {
                                    InterfazClasificacionOT clasificacionOT = otsClasificadas.FirstOrDefault(clasificacion => clasificacion.Nombre.Equals(operacion.NombreObjeto));

                                    if (clasificacionOT != null)
                                    {
                                        clasificacionOT.Lista.Add(interfazOT);
                                    }
                                    else
                                    {
                                        clasificacionOT = new InterfazClasificacionOT(operacion.NombreObjeto, ClaisficacionExtendida(operacion.NombreObjeto));
                                        clasificacionOT.Lista.Add(interfazOT);
                                        otsClasificadas.Add(clasificacionOT);
                                    }
                                }
                            }

                            if (interfazOT.GetOT().OTObjetos != null && interfazOT.GetOT().OTObjetos.Count > 0)
                            {
                                otClasificada = true;
                                foreach (Nucleo.Modelo.Objeto objeto in interfazOT.GetOT().OTObjetos)
                                {
                                    InterfazClasificacionOT clasificacionOT = otsClasificadas.FirstOrDefault(clasificacion => clasificacion.Nombre.Equals(objeto.Nombre));

                                    if (clasificacionOT != null)
                                    {
                                        clasificacionOT.Lista.Add(interfazOT);
                                    }
                                    else
                                    {
                                        clasificacionOT = new InterfazClasificacionOT(objeto.Nombre, ClaisficacionExtendida(objeto.Nombre));
                                        clasificacionOT.Lista.Add(interfazOT);
                                        otsClasificadas.Add(clasificacionOT);
                                    }
                                }
                            }
                            
                            // Only OTs with neither object-linked operations nor OTObjetos go to
                            // the catch-all group.
                            if (!otClasificada)
                            {
                                InterfazClasificacionOT clasificacionOT = otsClasificadas.FirstOrDefault(clasificacion => clasificacion.Nombre.Equals(nombreClasificacionSinClasificar));

                                if (clasificacionOT != null)
                                {
                                    clasificacionOT.Lista.Add(interfazOT);
                                }
                                else
                                {
                                    clasificacionOT = new InterfazClasificacionOT(nombreClasificacionSinClasificar, ClaisficacionExtendida(nombreClasificacionSinClasificar));
                                    clasificacionOT.Lista.Add(interfazOT);
                                    otsClasificadas.Add(clasificacionOT);
                                }
                            }
                        }

                        // Groups are first sorted by name. The stable descending sort on "is not
                        // the popupFichaObjeto.noAplica name" then moves that group after the
                        // others while keeping them alphabetical. The catch-all sort after the
                        // switch puts the catch-all group last. For example, B, noAplica, A and
                        // catch-all end up as A, B, noAplica, catch-all.
                        otsClasificadas = otsClasificadas.OrderBy(clasificacion => clasificacion.Nombre).ToList();
                        otsClasificadas = otsClasificadas.OrderByDescending(clasificacion => !clasificacion.Nombre.Equals(Traductor.Traducir("popupFichaObjeto.noAplica"))).ToList();
                        break;
                    default:
                        // Thrown inside the try, so an unhandled Clasificacion is reported and
                        // leaves the group list empty.
                        throw new NotImplementedException("Clasificación no implementada: " + Clasificacion.ToString() + ".");
                }

                // OrderByDescending on a bool puts true first and keeps the existing order among
                // equal keys. So every group except the catch-all stays in place, and the
                // catch-all goes last.
                otsClasificadas = otsClasificadas.OrderByDescending(clasificacion => !clasificacion.Nombre.Equals(nombreClasificacionSinClasificar)).ToList();
                // Only date grouping is changed here; it rebuilds the five buckets in their fixed
                // order.
                otsClasificadas = AnadirGruposFaltantes(otsClasificadas);

                otsClasificadas?.ForEach(clasificacion =>
                {
                    // Each group's list is re-sorted with the Dynamic LINQ string from OrderByOT
                    // and wrapped in a new ObservableCollectionFast. If a sort field is unknown,
                    // OrderByOT throws on the first group and no group gets sorted.
                    clasificacion.Lista = new ObservableCollectionFast<InterfazOT>(
                        clasificacion.Lista.ToList().AsQueryable().OrderBy(OrderByOT()).ToList());
                });
            }
            catch (Exception excepcion)
            {
                TratarExcepcion(excepcion, "Error al clasificar la lista de OTs");
            }

            // With date grouping, a run that gets past AnadirGruposFaltantes yields five buckets,
            // so this stays false even with no OTs. For the other groupings it is true when MisOTs
            // is empty.
            MisOTsVacia = otsClasificadas == null || otsClasificadas.Count < 1;
            // The new collection replaces the old one only at the end, after
            // ClaisficacionExtendida has read the old one for expansion states.
            MisOTsClasificadas = new ObservableCollection<InterfazClasificacionOT>(otsClasificadas);
        }

        /// <summary>
        /// Añade los grupos que faltan cuando se clasifica por fecha.
        /// </summary>
        private List<InterfazClasificacionOT> AnadirGruposFaltantes(List<InterfazClasificacionOT> otsClasificadas)
        {
            // For date grouping, each bucket is found by its translated name and returned in
            // chronological order. A name that is not found gets a new, collapsed, empty bucket.
            // For every other grouping the input list is returned unchanged.
            List<InterfazClasificacionOT> nuevasClasificaciones = new List<InterfazClasificacionOT>();

            if (Clasificacion == ClasificacionesMisOTS.fecha)
            {
                String nombreGrupoAntiguas = Traductor.Traducir("misOTs.grupoAntiguas");
                String nombreGrupoSemanaAnterior = Traductor.Traducir("misOTs.grupoSemanaAnterior");
                String nombreGrupoSemanaActual = Traductor.Traducir("misOTs.grupoSemanaActual");
                String nombreSemanaSiguiente = Traductor.Traducir("misOTs.grupoSemanaSiguiente");
                String nombreFuturas = Traductor.Traducir("misOTs.grupoFuturas");

                var grupoAntiguas = otsClasificadas.FirstOrDefault(g => g.Nombre.Equals(nombreGrupoAntiguas)) ?? new InterfazClasificacionOT(nombreGrupoAntiguas, false);
                var semanaAnterior = otsClasificadas.FirstOrDefault(g => g.Nombre.Equals(nombreGrupoSemanaAnterior)) ?? new InterfazClasificacionOT(nombreGrupoSemanaAnterior, false);
                var semanaActual = otsClasificadas.FirstOrDefault(g => g.Nombre.Equals(nombreGrupoSemanaActual)) ?? new InterfazClasificacionOT(nombreGrupoSemanaActual, false);
                var semanaSiguiente = otsClasificadas.FirstOrDefault(g => g.Nombre.Equals(nombreSemanaSiguiente)) ?? new InterfazClasificacionOT(nombreSemanaSiguiente, false);
                var futuras = otsClasificadas.FirstOrDefault(g => g.Nombre.Equals(nombreFuturas)) ?? new InterfazClasificacionOT(nombreFuturas, false);

                nuevasClasificaciones.Add(grupoAntiguas);
                nuevasClasificaciones.Add(semanaAnterior);
                nuevasClasificaciones.Add(semanaActual);
                nuevasClasificaciones.Add(semanaSiguiente);
                nuevasClasificaciones.Add(futuras);
            }
            else
            {
                nuevasClasificaciones = otsClasificadas;
            }

            return nuevasClasificaciones;
        }

        /// <summary>
        /// Devuelve un string con una ordenación para System.Linq.Dynamic.Core.
        /// </summary>
        private string OrderByOT()
        {
            // Builds a comma-separated Dynamic LINQ order string from Ordenacion, mapping each
            // Campo key to an InterfazOT property path. For example, prioridad descending then
            // fecha_inicio_prevista ascending gives "Prioridad.Id DESC,Fecha ASC". A null or empty
            // Ordenacion gives "Id DESC".
            string orderByOT;
            if (Ordenacion != null && Ordenacion.Count > 0)
            {
                List<string> orderByList = new List<string>();
                foreach (OrdenListaOT ordenarListaOT in Ordenacion)
                {
                    string orderBy;

                    switch (ordenarListaOT.Campo)
                    {
                        case "id":
                            orderBy = nameof(InterfazOT.Id);
                            break;
                        case "identificador_inmueble":
                            orderBy = nameof(InterfazOT.NombreIdentificadorEspacio);
                            break;
                        case "prioridad":
                            // nameof on a member access yields only the last name, so the path is
                            // assembled by hand as Prioridad.Id.
                            orderBy = nameof(InterfazOT.Prioridad) + "." + nameof(InterfazOT.Prioridad.Id);
                            break;
                        case "fecha_inicio_prevista":
                            orderBy = nameof(InterfazOT.Fecha);
                            break;
                        case "estado_ot":
                            orderBy = nameof(InterfazOT.EstadoOT) + "." + nameof(InterfazOT.EstadoOT.Id);
                            break;
                        case "periodicidad":
                            orderBy = nameof(InterfazOT.HorasPeriodicidad);
                            break;
                        default:
                            // An unknown Campo throws here, and the catch in ClasificarListaMisOTs
                            // reports it.
                            throw new NotImplementedException("Orden no implementado: " + ordenarListaOT.Campo + ".");
                    }
                    orderBy = orderBy + " " + (ordenarListaOT.Ascendente ? "ASC" : "DESC");
                    orderByList.Add(orderBy);
                }

                orderByOT = String.Join(",", orderByList);
            }
            else
            {
                orderByOT = nameof(InterfazOT.Id) + " DESC";
            }

            return orderByOT;
        }

        private bool ClaisficacionExtendida(String nombreClasificacion)
        {
            // Returns whether a group with exactly this name was expanded in the current
            // MisOTsClasificadas. It returns false when there is no previous grouping or no group
            // with that name, so expansion carries across regroups only while the names stay the
            // same.
            return MisOTsClasificadas?.FirstOrDefault((clasificacion) => clasificacion.Nombre.Equals(nombreClasificacion))?.Expandido ?? false;
        }

        /// <summary>
        /// Ignores its argument and recounts the selected OTs across all of MisOTs, so the count
        /// stays correct however many callbacks arrive. Selection mode stays on while at least one
        /// OT is selected.
        /// </summary>
        public void ListaOTsOTSeleccionada(bool otSeleccionada)
        {
            if (ActualizarContadorOTsSeleccionadas)
            {
                ElementosSeleccionados = MisOTs.Count((ot) => ot.Seleccionada);
                ModoSeleccion = ElementosSeleccionados > 0;
                ActualizarTextoContadorOTs();
            }
        }

        /// <summary>
        /// Toggles the whole list: if every OT is selected, all are cleared; otherwise all are
        /// selected. For example, 3 OTs with 1 selected end with 3 selected. With an empty list
        /// nothing is set, the count is 0 and selection mode turns off.
        /// </summary>
        private void SeleccionarTodasLasOTs()
        {
            // Callbacks from the loop return without recounting, so the count is taken once
            // afterwards.
            ActualizarContadorOTsSeleccionadas = false;
            bool todasSeleccionadas = !MisOTs.ToList().Exists(ot => !ot.Seleccionada);
            MisOTs.ToList().ForEach(interfazOT => interfazOT.Seleccionada = !todasSeleccionadas);
            ElementosSeleccionados = MisOTs.Count(ot => ot.Seleccionada);
            ModoSeleccion = ElementosSeleccionados > 0;
            ActualizarContadorOTsSeleccionadas = true;
            ElementosEncontrados = MisOTs.Count();
            ActualizarTextoContadorOTs();
        }


        /// <summary>
        /// In selection mode the text shows selected out of found, filled into a translation
        /// template. Otherwise it shows the found count, or null when that count is zero.
        /// </summary>
        private void ActualizarTextoContadorOTs()
        {
            if (ModoSeleccion)
            {
                TextoContadorElementos = Traductor.Traducir("misOTs.elementosSeleccionados", ElementosSeleccionados.ToString(), ElementosEncontrados.ToString());
            }
            else
            {
                TextoContadorElementos = ElementosEncontrados > 0 ? Traductor.Traducir("misOTs.elementosEncontrados", ElementosEncontrados.ToString()) : null;
            }
        }

        /// <summary>
        /// Progress counters for unassigning, reset at the start of each DesasignarOTsSeleccionadas
        /// run.
        /// </summary>
        private int _OTsPendientesDesasignar;
        public int OTsPendientesDesasignar
        {
            get { return _OTsPendientesDesasignar; }
            set { SetValue(ref _OTsPendientesDesasignar, value); }
        }

        private int _OTsDesasignadas;
        public int OTsDesasignadas
        {
            get { return _OTsDesasignadas; }
            set { SetValue(ref _OTsDesasignadas, value); }
        }

        /// <summary>
        /// Asks for confirmation showing the selected count and stops if there is no server
        /// connection. Otherwise it shows a loading dialog and runs DesasignarOT for each selected
        /// OT.
        /// </summary>
        private async Task DesasignarOTsSeleccionadas()
        {
            ServicioOT servicioOT = new ServicioOT();

            if (await UtilidadesDialogos.Pregunta(Traductor.Traducir("mensajes.ot.desasignarMensaje"), Traductor.Traducir("misOTs.desasignarOTs", ElementosSeleccionados.ToString())))
            {

                // Checked before the loading dialog exists, so the early return has nothing to
                // dispose.
                if (!await UtilidadesServicioWeb.HayConexionServidor())
                {
                    await UtilidadesDialogos.AlertaAsync(Traductor.Traducir("misOTs.error.desasignarSinConexion"));
                    return;
                }

                var dialog = Controls.UserDialogs.Maui.UserDialogs.Instance.Loading(Traductor.Traducir("fichaOT.desasignando"), null, true, Controls.UserDialogs.Maui.MaskType.Black);
                try
                {

                Log.i("**************************************************************************************************************************");
                Log.i("Inicio proceso de desasignar OTs.");
                Stopwatch timer = new Stopwatch();
                timer.Start();

                // Se obtiene la lista de las OTs de forma síncrona, para que no salga afectada por si el usuario va deseleccionando.
                List<InterfazOT> misOTsSeleccionadas = MisOTs.Where((interfazOT) => interfazOT.Seleccionada).ToList();

                // establece los valores iniciales
                List<long> otsDesasignadas = new List<long>();
                List<(long, Exception)> otsDesasignarError = new List<(long, Exception)>();
                OTsPendientesDesasignar = misOTsSeleccionadas.Count();
                OTsDesasignadas = 0;

                // Runs once before any per-OT task starts. An exception here skips all unassigning
                // and leaves the method once the finally has disposed the dialog.
                await servicioOT.ObtenerYComprobarFechaActualServidor(true);

                Log.i("Número de OTs a desasignar = " + misOTsSeleccionadas.Count() + ".");

                // Concurrency is limited: tasks holds only the work in flight, while
                // desasignarOTsTasks keeps every task started. When tasks reaches concurrencia,
                // the loop waits for one to finish before starting the next. For example, with
                // concurrencia 3 and 5 OTs, three start, then one finishes before each of the
                // fourth and fifth starts. After the fifth starts, one more finishes, and the last
                // two are awaited below.
                int concurrencia = Ajustes.NumeroConcurrenciaOTs;
                List<Task> desasignarOTsTasks = new List<Task>();
                List<Task> tasks = new List<Task>();
                for (int index = 0; index < misOTsSeleccionadas.Count(); index++)
                {
                    InterfazOT interfazOT = misOTsSeleccionadas[index];
                    Task task = DesasignarOT(interfazOT);
                    tasks.Add(task);
                    desasignarOTsTasks.Add(task);
                    // The test is for equality, so a value of 0 or less never triggers the wait
                    // and every task starts at once.
                    if (tasks.Count == concurrencia)
                    {
                        // Awaiting WhenAny completes when any task ends, whether it failed or not,
                        // and does not rethrow, so one failure does not stop the loop.
                        Task completedTask = await Task.WhenAny(tasks);
                        tasks.Remove(completedTask);
                    }
                }

                try
                {
                    // Exceptions from the remaining tasks are swallowed here; failures are found
                    // below by checking every started task instead.
                    await Task.WhenAll(tasks);
                }
                catch (Exception)
                {
                }

                // Checks every started task, including those already removed from tasks, and
                // reports only the inner exception of the first failure. OTs whose tasks succeeded
                // have already been removed from the list.
                if (desasignarOTsTasks.Any(task => task.IsFaulted))
                {
                    Task faultedTask = desasignarOTsTasks.FirstOrDefault(task => task.IsFaulted);
                    await TratarExcepcionAsync(faultedTask.Exception.InnerException, "Error al cargar mas la lista de OTs");
                }

                timer.Stop();
                Log.i("Proceso de desasignar OTs terminado en " + timer.Elapsed.TotalSeconds + "s.");
                Log.i("**************************************************************************************************************************");

                // The DesasignarOT tasks recount ElementosSeleccionados as they remove OTs, so
                // selection mode ends once no selected OT remains.
                ModoSeleccion = ElementosSeleccionados > 0;
                ActualizarTextoContadorOTs();

                }
                finally
                {
                    // The dialog is disposed on every path once it has been created.
                    dialog.Dispose();
                }
            }
        }

        /// <summary>
        /// Unassigns one OT. It reloads the OT from local storage by Id and does nothing if none is
        /// found. Otherwise it gets the server date, passes it to
        /// CumplimentarRegistroHorasTecnicosSinFechaFin, and sends any pending local changes before
        /// calling DesasignarOTYEliminarLocal.
        /// </summary>
        private async Task DesasignarOT(InterfazOT interfazOT)
        {
            ServicioOT servicioOT = new ServicioOT();
            Stopwatch taskTimer = new Stopwatch();
            taskTimer.Start();
            OT ot = await servicioOT.ObtenerOTLocal(interfazOT.Id.Value);
            if (ot != null)
            {

                // Each OT fetches the server date itself, in addition to the single check the
                // caller made for the batch.
                DateTime fechaActual = await servicioOT.ObtenerFechaActualServidor();

                servicioOT.CumplimentarRegistroHorasTecnicosSinFechaFin(ot, fechaActual);

                // Pending changes are saved locally and sent to the server first. The wrapper is
                // then updated with the returned OT, so the unassign call below uses that copy.
                if (interfazOT.PendienteSinc)
                {
                    servicioOT.GuardarLocal(ot);
                    ot = await servicioOT.ActualizarOTServidor(ot, ot.IdTecnicoResponsable);
                    interfazOT.SetOT(ot);
                }

                Log.v("Desasignar OT.");
                // Uses the wrapper's current OT, which is the server copy when the sync branch
                // above ran.
                await servicioOT.DesasignarOTYEliminarLocal(interfazOT.GetOT(), fechaActual);

                // The flag is off during the removal, so any selection callback triggered then
                // returns without recounting; the counts are taken right after.
                ActualizarContadorOTsSeleccionadas = false;

                // The removal raises CollectionChanged, which signals MisOTsClasificadas. It does
                // not go through the MisOTs setter, so the regroup below is called directly.
                MisOTs.Remove(interfazOT);

                ActualizarContadorOTsSeleccionadas = true;
                ElementosSeleccionados = MisOTs.Count(a => a.Seleccionada);
                ElementosEncontrados = MisOTs.Count();
                ActualizarTextoContadorOTs();

                // Runs synchronously in this task, so every unassigned OT triggers a full regroup
                // of the remaining list.
                ClasificarListaMisOTs();

                taskTimer.Stop();
                Log.i("OT " + interfazOT.Id + " desasignada correctamente en " + taskTimer.Elapsed.TotalSeconds + "s.");
            }
        }



    }
}
