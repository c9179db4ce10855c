/*
 * Backs a paged, searchable popup picker of document types. LoadDataAsync and the load and reload
 * commands run CargarLista, which clears the list, fixes the search text and fetches page 0 of
 * NumeroElementosPorPagina items from the server or the local store, depending on the Servidor
 * flag. CargarMasLista then appends the next page, but only while no search text is in force.
 * Choosing an item hands it to the constructor's callback and closes the popup. The busy flags and
 * ListaVacia are set around each load so the view can show spinners or an empty state.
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
    /// Modelo vista del selector de tipos de documento.
    /// </summary>
    public class ListaSelectorTipoDocumentoModeloVista : BaseModeloVista
    {
        /// <summary>
        /// Page size sent with every query, and also the list length CargarMasLista requires before
        /// it asks for more. A first page shorter than 50 items is treated as the whole result.
        /// </summary>
        private readonly int NumeroElementosPorPagina = 50;
        /// <summary>
        /// Zero-based index of the last page loaded. CargarLista resets it to 0, and CargarMasLista
        /// advances it only when it receives a non-empty page.
        /// </summary>
        private int Pagina;
        /// <summary>
        /// Search text captured at the last non-reload load, or null when that text was blank.
        /// Reloads and later pages reuse this value rather than the live TextoBusqueda, so typing
        /// alone does not change what is queried.
        /// </summary>
        private string TextoBusquedaActual;
        /// <summary>
        /// Caller-supplied callback that receives the chosen document type.
        /// </summary>
        private readonly System.Action<TipoDocumento> TipoDocumentoSeleccionado;
        /// <summary>
        /// True sends every page request to the server query, false to the local one.
        /// </summary>
        private readonly bool Servidor;

        /// <summary>
        /// Texto de búsqueda
        /// </summary>
        private string _TextoBusqueda;
        public string TextoBusqueda
        {
            // Returns the ITextoBusqueda value when that holder exists and yields non-null,
            // otherwise the backing field. The setter writes to both.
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
        /// Lista de tipos de documento
        /// </summary>
        private ObservableCollection<TipoDocumento> _lista;
        public ObservableCollection<TipoDocumento> Lista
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
                // Each read of this property builds a new command. The bound view passes the
                // tapped TipoDocumento as its parameter.
                return new Microsoft.Maui.Controls.Command<TipoDocumento>(SeleccionarElemento);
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
        /// Comando que permite cargar la lista de tipos de documento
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
                        // Reload path: reuses the previously captured TextoBusquedaActual instead
                        // of reading the search box again.
                        await CargarLista(true);
                    }
                );
            }
        }

        /// <summary>
        /// Comando que permite cargar la lista de documentos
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
        public ListaSelectorTipoDocumentoModeloVista(System.Action<TipoDocumento> documentoSeleccionado, bool servidor = false)
        {
            TipoDocumentoSeleccionado = documentoSeleccionado;
            Servidor = servidor;
        }

        /// <summary>
        /// Carga los datos de la página
        /// </summary>
        public override async System.Threading.Tasks.Task LoadDataAsync()
        {
            await base.LoadDataAsync();

            // Only one load is collected, but awaiting it through WhenAll lets the catch below log
            // each faulted subtask.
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
                // Only exceptions that escape CargarLista's own handling arrive here. The user
                // sees a generic error alert and the popup is closed.
                Log.e("Error al cargar los datos de la página", e);

                foreach (var t in tasks.Where(t => t.IsFaulted))
                {
                    Log.e("Error en la subtarea", t.Exception);
                }

                await UtilidadesDialogos.AlertaAsync(
                    Traductor.Traducir(key:"general.errorInterno")
                )!;

                BasePopup.PopPopup();
            }
        }

        /// <summary>
        /// Selecciona el tipo de documento mostrado.
        /// </summary>
        private void SeleccionarElemento(TipoDocumento tipoDocumento)
        {
            // The caller is notified before the close is attempted, so the callback runs even if
            // closing fails.
            TipoDocumentoSeleccionado!.Invoke(tipoDocumento);
            CerrarSelector();
        }

        /// <summary>
        /// Cierra el selector
        /// </summary>
        private void CerrarSelector()
        {
            // Nothing happens when DisableClick returns false. Otherwise EnableClick in the
            // finally block re-arms clicks whether or not PopPopup throws.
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
        /// Carga la lista de tipos de documento
        /// </summary>
        private async System.Threading.Tasks.Task CargarLista(bool recargar = false)
        {
            var servicioTipoDocumento = new ServicioTipoDocumento();

            // Clearing Lista first removes the old items from the view. On a reload it stays null
            // until results arrive, while a fresh load shows an empty collection.
            Lista = null;
            ListaVacia = false;

            if (recargar)
            {
                RecargandoLista = true;
            }
            else
            {
                Lista = new ObservableCollection<TipoDocumento>();
                // Blank or whitespace-only text becomes null, so "   " queries the same as having
                // no filter.
                TextoBusquedaActual = string.IsNullOrWhiteSpace(TextoBusqueda) ? null : TextoBusqueda;
                CargandoLista = true;
            }

            try
            {
                // Every full load restarts at page 0, discarding any pages that CargarMasLista
                // appended.
                Pagina = 0;

                var listaResultado = Servidor ? await servicioTipoDocumento.ObtenerPaginaTiposDocumentoServidor(
                    Pagina, NumeroElementosPorPagina, TextoBusquedaActual
                ) : await servicioTipoDocumento.ObtenerPaginaTiposDocumentoLocal(
                    Pagina, NumeroElementosPorPagina, TextoBusquedaActual
                );

                // A null result leaves Lista as it was set above (null on a reload, empty on a
                // fresh load), and ListaVacia then becomes true.
                if (listaResultado != null)
                {
                    Lista = new ObservableCollection<TipoDocumento>(listaResultado);
                }
            }
            catch (System.Exception e)
            {
                TratarExcepcion(e, "Error al cargar la lista de tipos de documento.");
            }

            // These flags are cleared after the try block, so they reset both on success and after
            // a handled failure.
            CargandoLista = RecargandoLista = false;
            ListaVacia = Lista == null || Lista.Count < 1;
        }

        /// <summary>
        /// Carga la siguiente página de tipos de documento de la lista
        /// </summary>
        private async System.Threading.Tasks.Task CargarMasLista()
        {
            var servicioTipoDocumento = new ServicioTipoDocumento();

            // Paging continues only when the list already holds a full page and no filter is
            // active. For example, 50 items with no search fetches page 1, while 37 items or any
            // non-blank search text does nothing.
            if (Lista.Count >= NumeroElementosPorPagina && (TextoBusquedaActual is null || TextoBusquedaActual.Trim().Count() == 0))
            {
                CargandoLista = true;

                try
                {
                    var listaResultado = Servidor ? await servicioTipoDocumento.ObtenerPaginaTiposDocumentoServidor(
                        Pagina + 1, NumeroElementosPorPagina, TextoBusquedaActual
                    ) : await servicioTipoDocumento.ObtenerPaginaTiposDocumentoLocal(
                        Pagina + 1, NumeroElementosPorPagina, TextoBusquedaActual
                    );

                    if (listaResultado != null && listaResultado.Count > 0)
                    {
                        // The page advances only on a non-empty result, so an empty or failed
                        // fetch asks for the same next page on the following call.
                        Pagina += 1;

                        foreach (var diagnosticoItem in listaResultado)
                        {
                            // Each addition is posted to the main thread because the observable
                            // collection feeds the UI. The posts are not awaited, so some may
                            // still be pending when CargandoLista turns false.
                            Microsoft.Maui.Controls.Device.BeginInvokeOnMainThread(() =>
                            {
                                Lista.Add(diagnosticoItem);
                            });
                        }
                    }
                }
                catch (System.Exception e)
                {
                    TratarExcepcion(e, "Error al cargar la lista de tipos de documento.");
                }

                CargandoLista = false;
            }
        }

        /// <summary>
        /// Borra el texto de los filtros de busqueda
        /// </summary>
        private void BorrarTextoBusqueda()
        {
            // Only the text is cleared. The list keeps the last results until another load runs
            // and captures the new, null filter.
            TextoBusqueda = null;
        }
    }
}
