/*
 * Backs a paged, searchable popup picker of service types that are loaded only from the server.
 * CargarLista, run by LoadDataAsync and by the load and reload commands, first checks server
 * connectivity. It then captures the search text and fetches page 0 of NumeroElementosPorPagina
 * items; without a connection it shows a toast and leaves the list null. CargarMasLista appends
 * the next page using the same captured search text. Picking an item hands it to the constructor's
 * callback and closes the popup, and the busy flags and ListaVacia track each load for the view.
 */
using RenleZa.Nucleo.Elementos;
using RenleZa.Nucleo.Modelo;
using RenleZa.Nucleo.Utilidades;
using RenleZa.Negocio.Servicio;
using RenleZa.Presentacion.Vista.Elemento;
using System.Collections.ObjectModel;
using RenleZa.Recursos.Diccionario;

namespace RenleZa.Presentacion.ModeloVista.Elemento.ListaSelector
{
    /// <summary>
    /// Modelo vista del selector de tipos de servicio.
    /// </summary>
    public class ListaSelectorTipoServicioModeloVista : BaseModeloVista
    {
        /// <summary>
        /// Page size for every query, and the minimum list length CargarMasLista requires before it
        /// asks for another page.
        /// </summary>
        private readonly int NumeroElementosPorPagina = 50;
        /// <summary>
        /// Zero-based index of the last loaded page. CargarLista resets it, and CargarMasLista
        /// advances it only on a non-empty page.
        /// </summary>
        private int Pagina;
        /// <summary>
        /// Filter frozen at the last non-reload load (null if blank). It is sent with every later
        /// page and every reload, including while paging.
        /// </summary>
        private string TextoBusquedaActual;
        /// <summary>
        /// Caller-supplied callback that receives the chosen service type.
        /// </summary>
        private readonly System.Action<TipoServicio> TipoServicioSeleccionado;

        /// <summary>
        /// Texto de búsqueda
        /// </summary>
        private string _TextoBusqueda;
        public string TextoBusqueda
        {
            // Prefers the ITextoBusqueda value when that holder exists and is non-null, falling
            // back to the backing field. The setter writes to both and then notifies.
            get => ITextoBusqueda?.Get() ?? _TextoBusqueda;
            set
            {
                _TextoBusqueda = value;
                ITextoBusqueda?.Set(value);
                OnPropertyChanged(nameof(TextoBusqueda));
            }
        }
        private readonly Interfaz<string> ITextoBusqueda;

        /// <summary>
        /// Flag indicador de Lista vacia
        /// </summary>
        private bool _listaVacia;
        public bool ListaVacia
        {
            get => _listaVacia;
            set => SetValue(ref _listaVacia, value);
        }

        /// <summary>
        /// Flag de carga de lista
        /// </summary>
        private bool _cargandoLista;
        public bool CargandoLista
        {
            get => _cargandoLista;
            set => SetValue(ref _cargandoLista, value);
        }

        /// <summary>
        /// Flag de recargar lista
        /// </summary>
        private bool _RecargandoLista;
        public bool RecargandoLista
        {
            get => _RecargandoLista;
            set => SetValue(ref _RecargandoLista, value);
        }

        /// <summary>
        /// Flag de carga de página adicional de la lista
        /// </summary>
        private bool _CargandoMasLista;
        public bool CargandoMasLista
        {
            get => _CargandoMasLista;
            set => SetValue(ref _CargandoMasLista, value);
        }

        /// <summary>
        /// Lista de tipos de servicio
        /// </summary>
        private ObservableCollection<TipoServicio> _lista;
        public ObservableCollection<TipoServicio> Lista
        {
            get => _lista;
            set => SetValue(ref _lista, value);
        }

        /// <summary>
        /// Comando que permite seleccionar un elemento de la lista.
        /// </summary>
        public System.Windows.Input.ICommand CommandSelectedItemLista
        {
            get
            {
                // Each read builds a new command. The view passes the tapped TipoServicio as its
                // parameter.
                return new Microsoft.Maui.Controls.Command<TipoServicio>(SeleccionarElemento);
            }
        }

        /// <summary>
        /// Comando que permite cerrar el Selector.
        /// </summary>
        public System.Windows.Input.ICommand CommandCerrarSelector
        {
            get
            {
                return new Microsoft.Maui.Controls.Command(CerrarSelector);
            }
        }

        /// <summary>
        /// Comando que permite cargar la lista de tipos de servicio
        /// </summary>
        public IAsyncCommand CommandCargarLista
        {
            get
            {
                return new AsyncCommand(
                    async () =>
                    {
                        await CargarLista();
                    }
                );
            }
        }

        /// <summary>
        /// Comando que permite borrar el texto de busqueda
        /// </summary>
        public System.Windows.Input.ICommand CommandBorrarTextoBusqueda
        {
            get
            {
                return new Microsoft.Maui.Controls.Command(BorrarTextoBusqueda);
            }
        }

        /// <summary>
        /// Comando que permite recargar la lista
        /// </summary>
        public IAsyncCommand CommandRecargarLista
        {
            get
            {
                return new AsyncCommand(
                    async () =>
                    {
                        // Reload path: keeps the captured TextoBusquedaActual rather than
                        // rereading the search box.
                        await CargarLista(true);
                    }
                );
            }
        }

        /// <summary>
        /// Comando que permite cargar la lista de servicios
        /// </summary>
        public IAsyncCommand CommandCargarMasLista
        {
            get
            {
                return new AsyncCommand(
                    CargarMasLista
                );
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public ListaSelectorTipoServicioModeloVista(System.Action<TipoServicio> tipoServicioSeleccionado)
        {
            TipoServicioSeleccionado = tipoServicioSeleccionado;
        }

        /// <summary>
        /// Carga los datos de la página
        /// </summary>
        public override async System.Threading.Tasks.Task LoadDataAsync()
        {
            await base.LoadDataAsync();

            // A single load is wrapped in a list so the catch below can log whichever subtask
            // faulted.
            var tasks = new System.Collections.Generic.List<System.Threading.Tasks.Task>
            {
                CargarLista()
            };

            try
            {
                await System.Threading.Tasks.Task.WhenAll(tasks);
            }
            catch (System.Exception e)
            {
                Log.e("Error al cargar los datos de la página", e);

                foreach (var t in tasks.Where(t => t.IsFaulted))
                {
                    Log.e("Error en la subtarea", t.Exception);
                }

                await UtilidadesDialogos.AlertaAsync(
                    Traductor.Traducir(key:"general.errorInterno")
                )!;

                // After the alert, the popup is popped on the main thread, and that pop is awaited
                // before LoadDataAsync completes.
                await Microsoft.Maui.Controls.Device.InvokeOnMainThreadAsync(() => BasePopup.PopPopup());
            }
        }

        /// <summary>
        /// Selecciona el tipo de servicio mostrado.
        /// </summary>
        private void SeleccionarElemento(TipoServicio tipoServicio)
        {
            // The callback runs before the close attempt, so a failed close does not lose the
            // selection.
            TipoServicioSeleccionado!.Invoke(tipoServicio);
            CerrarSelector();
        }

        /// <summary>
        /// Cierra el selector
        /// </summary>
        private void CerrarSelector()
        {
            // When DisableClick returns false, the call does nothing. Otherwise EnableClick in the
            // finally block restores clicks whether or not the pop throws.
            if (DisableClick())
            {
                try
                {
                    _ = BasePopup.PopPopup();
                }
                catch (System.Exception e)
                {
                    Log.e("Error al cerrar el Popup.", e);
                    UtilidadesDialogos.Toast(Traductor.Traducir(key:"general.errorInterno"));
                }
                finally
                {
                    EnableClick();
                }
            }
        }

        /// <summary>
        /// Carga la lista de tipos de servicio
        /// </summary>
        private async System.Threading.Tasks.Task CargarLista(bool recargar = false)
        {
            var servicioTipoServicio = new ServicioTipoServicio();

            // Lista is cleared before the connectivity check, so with no connection it stays null
            // and ListaVacia ends up true.
            Lista = null;
            ListaVacia = false;

            // The server is the only data source, so no query is made when it is unreachable and a
            // toast is shown instead.
            if (await UtilidadesServicioWeb.HayConexionServidor())
            {
                if (recargar)
                {
                    RecargandoLista = true;
                }
                else
                {
                    Lista = new ObservableCollection<TipoServicio>();
                    // Whitespace-only text is stored as null, meaning no filter.
                    TextoBusquedaActual = string.IsNullOrWhiteSpace(TextoBusqueda) ? null : TextoBusqueda;
                    CargandoLista = true;
                }

                try
                {
                    // Every full load starts again at page 0, dropping any appended pages.
                    Pagina = 0;

                    var listaResultado = await servicioTipoServicio.ObtenerPaginaTipoServicioServidor(
                        Pagina, NumeroElementosPorPagina, TextoBusquedaActual
                    );

                    // On a null result, Lista stays null on a reload or empty on a fresh load.
                    if (listaResultado != null)
                    {
                        Lista = new ObservableCollection<TipoServicio>(listaResultado);
                    }
                }
                catch (System.Exception e)
                {
                    TratarExcepcion(e, "Error al cargar la lista de tipos de servicio.");
                }
            }
            else
            {
                UtilidadesDialogos.Toast(Traductor.Traducir(key:"listaSelectorTipoServicio.error.consultaSinConexion"));
            }

            // Both flags are reset on every path, whether connected or not and whether the query
            // succeeded or failed.
            CargandoLista = RecargandoLista = false;
            ListaVacia = Lista == null || Lista.Count < 1;
        }

        /// <summary>
        /// Carga la siguiente página de tipos de servicio de la lista
        /// </summary>
        private async System.Threading.Tasks.Task CargarMasLista()
        {
            var servicioTipoServicio = new ServicioTipoServicio();

            // Requires at least one full page on screen. For example, 50 items asks for page 1,
            // then 100 items asks for page 2, while fewer than 50 is treated as complete. Search
            // text does not block paging here.
            if (Lista.Count >= NumeroElementosPorPagina)
            {
                CargandoLista = true;

                try
                {
                    var listaResultado = await servicioTipoServicio.ObtenerPaginaTipoServicioServidor(
                        Pagina + 1, NumeroElementosPorPagina, TextoBusquedaActual
                    );

                    if (listaResultado != null && listaResultado.Count > 0)
                    {
                        // The page advances only when items arrive, so an empty or failed fetch
                        // requests the same page next time.
                        Pagina += 1;

                        foreach (var diagnosticoItem in listaResultado)
                        {
                            // Additions are posted, not awaited, to the main thread that owns the
                            // bound collection, so they may still be pending when CargandoLista
                            // turns false.
                            Microsoft.Maui.Controls.Device.BeginInvokeOnMainThread(() =>
                            {
                                Lista.Add(diagnosticoItem);
                            });
                        }
                    }
                }
                catch (System.Exception e)
                {
                    TratarExcepcion(e, "Error al cargar la lista de tipos de servicio.");
                }

                CargandoLista = false;
            }
        }

        /// <summary>
        /// Borra el texto de los filtros de busqueda
        /// </summary>
        private void BorrarTextoBusqueda()
        {
            // Clears only the text. The current results remain until another load captures the
            // null filter.
            TextoBusqueda = null;
        }
    }
}
