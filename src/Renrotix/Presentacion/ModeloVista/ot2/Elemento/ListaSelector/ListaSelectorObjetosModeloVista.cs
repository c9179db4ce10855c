/*
 * Drives a paged, searchable and filterable list of objects from which the user picks one, and
 * hands the picked object to a callback supplied by the caller. The constructor seeds the filter
 * dictionary from the work-order context and starts the first load. CargarLista resets the page
 * counter and replaces Lista with page 0 from ServicioObjeto. CargarMasLista appends the next page
 * only when the list already holds a full page. Assigning Filtros, which the filters popup does
 * through a getter/setter pair, starts a fresh load; the busy flags and ListaVacia are set around
 * each load for the view to bind to.
 */
using RenleZa.Nucleo.Elementos;
using RenleZa.Negocio.Servicio.ot2;
using RenleZa.Nucleo.Modelo;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using RenleZa.Presentacion.Vista.ot2.Elemento.ListaSelector;
using RenleZa.Nucleo.Utilidades;
using RenleZa.Negocio;
using RenleZa.Presentacion.Vista.Elemento;
using RenleZa.Recursos.Diccionario;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;

namespace RenleZa.Presentacion.ModeloVista.ot2.Elemento.ListaSelector
{
    public class ListaSelectorObjetosModeloVista : BaseModeloVista
    {
        /// <summary>
        /// Keys of the Filtros dictionary sent to ServicioObjeto.ObtenerPaginaObjetos; the values
        /// stored under them here are strings.
        /// </summary>
        public const string filtro_id_espacio = "id_espacio";
        public const string filtro_nombre_referencia_espacio = "nombre_referencia_espacio";
        public const string filtro_id_familia = "id_familia";
        public const string filtro_nombre_referencia_familia = "nombre_referencia_familia";
        public const string filtro_ids_objetos_ot = "ids_objetos_ot";
        public const string filtro_id_clasificacion = "id_clasificacion";
        public const string filtro_nombre_referencia_clasificacion = "nombre_referencia_clasificacion";
        public const string filtro_nombre_catalogo = "nombre_catalogo";


        /// <summary>
        /// Zero-based index of the last page loaded; CargarLista resets it to 0 and CargarMasLista
        /// advances it only after a non-empty page arrives.
        /// </summary>
        int Pagina;
        readonly int NumeroElementosPorPagina;
        readonly bool Local;
        /// <summary>
        /// Search text captured on the last non-reload load; extra pages and reloads query with it
        /// rather than the live TextoBusqueda, so later pages match the first.
        /// </summary>
        String TextoBusquedaActual;
        /// <summary>
        /// Receives the picked object; its boolean result decides whether the selector closes
        /// afterwards.
        /// </summary>
        readonly Func<Objeto, Task<bool>> ObjetoSeleccionado;

        #region Propiedades
        string _Titulo;
        public string Titulo
        {
            get => _Titulo;
            set => SetValue(ref _Titulo, value);
        }

        string _TextoBusqueda;
        readonly Interfaz<string> ITextoBusqueda;
        public string TextoBusqueda
        {
            // Reads through ITextoBusqueda when one is present, otherwise from the backing field.
            get => ITextoBusqueda?.Get() ?? _TextoBusqueda;
            set
            {
                _TextoBusqueda = value;
                ITextoBusqueda?.Set(value);
                OnPropertyChanged();
            }
        }

        bool _listaVacia;
        public bool ListaVacia
        {
            get => _listaVacia;
            set => SetValue(ref _listaVacia, value);
        }
        
        bool _cargandoLista;
        public bool CargandoLista
        {
            get => _cargandoLista;
            set => SetValue(ref _cargandoLista, value);
        }

        bool _RecargandoLista;
        public bool RecargandoLista
        {
            get => _RecargandoLista;
            set => SetValue(ref _RecargandoLista, value);
        }

        bool _CargandoMasLista;
        public bool CargandoMasLista
        {
            get => _CargandoMasLista;
            set => SetValue(ref _CargandoMasLista, value);
        }

        ObservableCollection<Objeto> _lista;
        public ObservableCollection<Objeto> Lista
        {
            get => _lista;
            set => SetValue(ref _lista, value);
        }

        bool _MostrarFiltroAlerta = true;
        public bool MostrarFiltroAlerta
        {
            get => _MostrarFiltroAlerta;
            set => SetValue(ref _MostrarFiltroAlerta, value);
        }
        /// <summary>
        /// Passed to the filters popup as a callback so the popup can set the filter indicator
        /// directly.
        /// </summary>
        void MarcarFiltroAlerta(bool value)
        {
            MostrarFiltroAlerta = value;
        }

        Dictionary<string, object> _Filtros = new Dictionary<string, object>();
        public Dictionary<string, object> Filtros
        {
            get => _Filtros;
            // Any assignment, even of the same dictionary, reloads from page 0; the load is
            // fire-and-forget, so the setter returns before it finishes.
            set
            {
                SetValue(ref _Filtros, value);
                CargarLista().SafeFireAndForget(false);
            }
        }

        Dictionary<string, object> _IdsObjetosExistentes;
        public Dictionary<string, object> IdsObjetosExistentes
        {
            get => _IdsObjetosExistentes;
            set => SetValue(ref _IdsObjetosExistentes, value);
        }



        #endregion

        #region Commands
        public IAsyncCommand<Objeto> CommandSelectedItemLista => new AsyncCommand<Objeto>(SeleccionarElemento);

        public ICommand CommandAbrirPopupFiltrosObjetos => new Command(AbrirPopupFiltrosObjetos);

        public IAsyncCommand CommandCerrarSelector => new AsyncCommand(CerrarSelector);

        public IAsyncCommand CommandCargarLista => new AsyncCommand(async () => await CargarLista());

        public ICommand CommandBorrarTextoBusqueda => new Command(BorrarTextoBusqueda);

        public IAsyncCommand CommandRecargarLista => new AsyncCommand(async () => await CargarLista(true));

        public IAsyncCommand CommandCargarMasLista => new AsyncCommand(CargarMasLista);
        #endregion

        /// <summary>
        /// idsObjetosEnOT is joined with commas, e.g. [3, null, 7] becomes "3,,7" because a null
        /// element joins as an empty string.
        /// </summary>
        public ListaSelectorObjetosModeloVista(Func<Objeto, Task<bool>> objetoSeleccionado, bool local, List<long?> idsObjetosEnOT, Espacio espacioOT, Familia familiaOT)
        {
            // Page size for every request, and also the threshold CargarMasLista uses to decide
            // whether a full page was loaded.
            NumeroElementosPorPagina = 50;
            ObjetoSeleccionado = objetoSeleccionado;
            Titulo = Traductor.Traducir("listaSelectorObjetos.titulo");
            Local = local;
            // Written to the field rather than the property so that no load starts before
            // LoadDataAsync.
            _Filtros = new Dictionary<string, object>();
            if (idsObjetosEnOT != null)
            {
                _Filtros.Add(filtro_ids_objetos_ot, string.Join(",", idsObjetosEnOT));
            }
            if (espacioOT != null)
            {
                if (espacioOT.Id != null)
                {
                    _Filtros.Add(filtro_id_espacio, espacioOT.Id.ToString());
                }
            }
            // The reference name is added whether or not the space has an Id.
            if (espacioOT?.NombreIdentificador != null)
            {
                _Filtros.Add(filtro_nombre_referencia_espacio, espacioOT.NombreIdentificador);
            }      
            // && binds tighter than ||, so search text alone shows the indicator; with only
            // ids_objetos_ot set and filtrosPorDefecto returning true, the result is false.
            MostrarFiltroAlerta = _Filtros.Count > 0 && !PopupFiltrosObjetosModeloVista.filtrosPorDefecto(_Filtros) || !string.IsNullOrWhiteSpace(_TextoBusqueda);
            // Not awaited; the constructor returns while the first page loads.
            LoadDataAsync();
        }

        public override async Task LoadDataAsync()
        {
            await base.LoadDataAsync();
            // Wrapped in an array for WhenAll so that each faulted subtask can be logged;
            // CargarLista catches its own service errors, so this path covers errors outside those
            // try blocks.
            Task cargarLista = CargarLista();

            var tasks = new[] { cargarLista };
            try
            {
                await Task.WhenAll(tasks.ToList());
            }
            catch (Exception ex)
            {
                Log.e("Error al cargar los datos de la página", ex);
                foreach (var e in tasks.Where(t => t.IsFaulted))
                {
                    Log.e("Error en la subtarea", e.Exception);
                }
                // On failure the user is alerted and the page is popped from the navigation stack
                // on the main thread.
                await UtilidadesDialogos.AlertaAsync(Traductor.Traducir("general.errorInterno"));
                // Volvemos a la ventana anterior
                await MainThread.InvokeOnMainThreadAsync(async () => await Application.Current.MainPage.Navigation.PopAsync());
            }
        }

        async Task SeleccionarElemento(Objeto objeto)
        {
            // Flagged as pending sync before the callback runs, so the caller receives it already
            // marked.
            objeto.PendienteSinc = true;
            var cerrarSelector = await ObjetoSeleccionado(objeto);
            // The toast appears whatever the callback returns; only closing depends on that
            // result.
            UtilidadesDialogos.Toast(Traductor.Traducir("mensajes.objeto.anadido", objeto.Id.ToString()));
            if (cerrarSelector)
            {
                await CerrarSelector();
            }
        }

        public async Task CerrarSelector()
        {
            // DisableClick blocks repeated taps, and EnableClick in finally releases the block
            // even if popping throws.
            if (DisableClick())
            {
                try
                {
                    await Application.Current.MainPage.Navigation.PopAsync();
                }
                catch (Exception ex)
                {
                    Log.e("Error al cerrar el Popup.", ex);
                    UtilidadesDialogos.Toast(Traductor.Traducir("general.errorInterno"));
                }
                finally
                {
                    EnableClick();
                }
            }
        }

        #region CargarListaAsync
        /// <summary>
        /// A reload keeps the current list and search snapshot on screen while it fetches. A normal
        /// load clears the list and recaptures the search text. Both then request page 0.
        /// </summary>
        async Task CargarLista(bool recargar = false)
        {
            var servicio = new ServicioObjeto();
            ListaVacia = false;
            // Without a server connection nothing is fetched: the busy flags are cleared, a toast
            // is shown and Lista keeps its contents.
            if (await UtilidadesServicioWeb.HayConexionServidor())
            {
                if (recargar)
                {
                    RecargandoLista = true;
                }
                else
                {
                    Lista = new ObservableCollection<Objeto>();
                    TextoBusquedaActual = string.IsNullOrWhiteSpace(TextoBusqueda) ? null : TextoBusqueda;
                    CargandoLista = true;
                }
                Pagina = 0;
                try
                {
                    // Evaluated against the captured search text, so the indicator matches the
                    // query actually sent.
                    MostrarFiltroAlerta = _Filtros.Count > 0 && !PopupFiltrosObjetosModeloVista.filtrosPorDefecto(_Filtros) || !string.IsNullOrWhiteSpace(TextoBusquedaActual);
                    var listaObjetos = await servicio.ObtenerPaginaObjetos(Local, Pagina, NumeroElementosPorPagina, TextoBusquedaActual, Filtros);
                    // If the call throws, Lista keeps its earlier value: empty for a normal load,
                    // the old contents for a reload.
                    Lista = new ObservableCollection<Objeto>(listaObjetos);
                }
                catch (Exception e)
                {
                    TratarExcepcion(e, "Error al cargar la lista de objetos.");
                }
                CargandoLista = RecargandoLista = false;
                // A service returning zero objects, or a failed normal load, leaves ListaVacia
                // true.
                ListaVacia = Lista == null || Lista.Count < 1;
            }
            else
            {
                CargandoLista = RecargandoLista = false;
                UtilidadesDialogos.Toast(Traductor.Traducir("fichaOT.error.consultaObjetosSinConexion"));
            }
        }
        #endregion

        #region CargarMasLista
        async Task CargarMasLista()
        {
            var servicio = new ServicioObjeto();
            // A list shorter than one page means the last page is already loaded, e.g. 37 items at
            // 50 per page sends no request.
            if (Lista.Count >= NumeroElementosPorPagina)
            {
                CargandoLista = true;
                try
                {
                    var masListaObjetos = await servicio.ObtenerPaginaObjetos(Local, Pagina + 1, NumeroElementosPorPagina, TextoBusquedaActual, Filtros);
                    // Pagina is advanced only on a non-empty result, so after an empty or failed
                    // response the next call asks for the same page again.
                    if (masListaObjetos != null && masListaObjetos.Count > 0)
                    {
                        Pagina++;
                        foreach (var o in masListaObjetos)
                        {
                            // Each item is posted to the main thread separately because the
                            // collection is bound to the UI; these adds can run after
                            // CargandoLista is cleared.
                            MainThread.BeginInvokeOnMainThread(() =>
                            {
                                Lista.Add(o);
                            });
                        }
                    }
                }
                catch (Exception e)
                {
                    TratarExcepcion(e, "Error al cargar la lista de objetos.");
                }
                CargandoLista = false;
            }
        }
        #endregion

        private void BorrarTextoBusqueda()
        {
            // Goes through the setter, so ITextoBusqueda and bindings see the cleared text; the
            // list is not reloaded until the next load.
            TextoBusqueda = null;
        }

        private void AbrirPopupFiltrosObjetos()
        {
            // Skips opening when clicks are blocked or the filters popup is already on top, which
            // avoids stacking a duplicate.
            if (CanClick() && !UtilidadesPresentacion.PaginaModalEstaEnTop(typeof(PopupFiltrosObjetosVista)))
            {
                try
                {
                    // The popup gets live accessors: applying filters assigns Filtros and triggers
                    // a reload, and MarcarFiltroAlerta lets the popup set the indicator.
                    BasePopup.PushPopup(new PopupFiltrosObjetosVista(new Interfaz<Dictionary<string, object>>(() => Filtros, value => Filtros = value),
                        new Interfaz<string>(() => TextoBusqueda, value => TextoBusqueda = value), MarcarFiltroAlerta), null);
                }
                catch (Exception e)
                {
                    TratarExcepcion(e, "Error al abrir PopupFiltrosObjetosVista.");
                }
                finally
                {
                    // Clicks are re-enabled whether or not the push succeeded.
                    EnableClick();
                }
            }
        }
    }
}
