/*
 * A popup view model that lets the user pick an Espacio from a paged list on the server, filtered
 * by text, and passes the chosen item to the callback given at construction. Construction starts
 * the first load through LoadDataAsync. CargarLista resets to page 0 and fetches one page, and
 * CargarMasLista appends the next page. Every request reuses the filter captured in
 * TextoBusquedaActual, so later pages match the filter that produced page 0. Selecting an item
 * runs the callback and then closes the popup under the shared click guard.
 */
using Renrotix.Nucleo.Elementos;
using Renrotix.Nucleo.Modelo;
using Renrotix.Negocio.Servicio;
using Renrotix.Nucleo.Utilidades;
using Renrotix.Presentacion.Vista.Elemento;
using Renrotix.Recursos.Diccionario;
using Microsoft.Maui.ApplicationModel;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Microsoft.Maui.Controls;

namespace Renrotix.Presentacion.ModeloVista.Elemento.ListaSelector
{
    public class ListaSelectorEspacioModeloVista : BaseModeloVista
    {
        /// <summary>
        /// Zero-based index of the last page held in Lista. CargarLista resets it to 0, and
        /// CargarMasLista advances it only when it receives a non-empty page.
        /// </summary>
        private int Pagina;
        /// <summary>
        /// Filter sent with every server request, or null when the search box is blank or
        /// whitespace. Only a non-reload CargarLista refreshes it, so a reload keeps the previous
        /// filter even if the box has changed.
        /// </summary>
        private string TextoBusquedaActual;
        /// <summary>
        /// Page size, and also the threshold in CargarMasLista: with 50 per page, a list of 37
        /// items means the last page came back short, so no further page is requested.
        /// </summary>
        private readonly int NumeroElementosPorPagina = 50;

        #region Parámetros

        private readonly Action<Espacio> EspacioSeleccionado;

        #endregion

        #region Propiedades

        private string _TextoBusqueda;
        private readonly Interfaz<string> ITextoBusqueda;
        public string TextoBusqueda
        {
            // Reads from ITextoBusqueda when it is non-null and falls back to the backing field
            // otherwise; the setter writes both, so either source returns the new value.
            get { return ITextoBusqueda?.Get() ?? _TextoBusqueda; }
            set
            {
                _TextoBusqueda = value;
                ITextoBusqueda?.Set(value);
                OnPropertyChanged(nameof(TextoBusqueda));
            }
        }

        private bool _listaVacia;
        public bool ListaVacia
        {
            get => _listaVacia;
            set => SetValue(ref _listaVacia, value);
        }

        private bool _cargandoLista;
        public bool CargandoLista
        {
            get => _cargandoLista;
            set => SetValue(ref _cargandoLista, value);
        }

        private bool _RecargandoLista;
        public bool RecargandoLista
        {
            get => _RecargandoLista;
            set => SetValue(ref _RecargandoLista, value);
        }

        private bool _CargandoMasLista;
        public bool CargandoMasLista
        {
            get => _CargandoMasLista;
            set => SetValue(ref _CargandoMasLista, value);
        }

        private ObservableCollection<Espacio> _lista;
        public ObservableCollection<Espacio> Lista
        {
            get => _lista;
            set => SetValue(ref _lista, value);
        }

        #endregion

        #region Comandos

        public ICommand CommandSelectedItemLista => new Command<Espacio>(SeleccionarElemento);
        public ICommand CommandCerrarSelector => new Command(CerrarSelector);
        public IAsyncCommand CommandCargarLista => new AsyncCommand(async () => await CargarLista());
        public ICommand CommandBorrarTextoBusqueda => new Command(BorrarTextoBusqueda);
        public IAsyncCommand CommandRecargarLista => new AsyncCommand(async () => await CargarLista(true));
        public IAsyncCommand CommandCargarMasLista => new AsyncCommand(CargarMasLista);

        #endregion

        public ListaSelectorEspacioModeloVista(Action<Espacio> espacioSeleccionado) : base()
        {
            EspacioSeleccionado = espacioSeleccionado;

            // The constructor returns before the list arrives, and failures are handled inside
            // LoadDataAsync, which alerts the user and closes the popup.
            LoadDataAsync();
        }

        #region Métodos

        public override async Task LoadDataAsync()
        {
            await base.LoadDataAsync();
            var tasks = new Task[]{
                CargarLista()
            };
            try {
                // CargarLista routes service errors to TratarExcepcion itself, so this catch
                // handles what escapes it, such as a failing connection check.
                await Task.WhenAll(tasks.ToList());
            } catch (Exception e) {
                Log.e("Error al cargar los datos de la página", e);
                foreach (var t in tasks.Where(t => t.IsFaulted)) {
                    Log.e("Error en la subtarea", t.Exception);
                }
                await UtilidadesDialogos.AlertaAsync(Traductor.Traducir("general.errorInterno"));
                await MainThread.InvokeOnMainThreadAsync(() => BasePopup.PopPopup());
            }
        }

        private void SeleccionarElemento(Espacio espacio)
        {
            // The callback runs before the close, so the caller gets the choice even if closing
            // the popup fails.
            EspacioSeleccionado.Invoke(espacio);
            CerrarSelector();
        }

        private void CerrarSelector()
        {
            // DisableClick guards against repeated taps; the finally block reopens the guard even
            // when PopPopup throws.
            if (DisableClick()) {
                try {
                    BasePopup.PopPopup();
                }
                catch (Exception err) {
                    Log.e("Error al cerrar el Popup.", err);
                    UtilidadesDialogos.Toast(Traductor.Traducir("general.errorInterno"));
                }
                finally {
                    EnableClick();
                }
            }
        }

        private async Task CargarLista(bool recargar = false)
        {
            var servicioEspacio = new ServicioEspacio();
            // On a reload Lista stays null until the server replies, and it also stays null when
            // offline or on error, so ListaVacia ends up true in those cases.
            Lista = null;

            ListaVacia = false;
            if (await UtilidadesServicioWeb.HayConexionServidor())
            {
                // A reload only shows the refresh indicator and keeps the old filter. A normal
                // load shows an empty list with the main spinner and captures the current search
                // text.
                if (recargar)
                {
                    RecargandoLista = true;
                }
                else
                {
                    Lista = new ObservableCollection<Espacio>();
                    TextoBusquedaActual = (string.IsNullOrWhiteSpace(TextoBusqueda)) ? null : TextoBusqueda;
                    CargandoLista = true;
                }
                try
                {
                    Pagina = 0;
                    var listaEspacios = await servicioEspacio.ObtenerPaginaEspaciosServidor(Pagina, NumeroElementosPorPagina,
                        TextoBusquedaActual);
                    if (listaEspacios != null)
                    {
                        // A null result leaves Lista as it was set above: an empty collection on a
                        // normal load or null on a reload, and both count as empty below.
                        Lista = new ObservableCollection<Espacio>(listaEspacios);
                    }
                }
                catch (Exception e) {
                    TratarExcepcion(e, "Error al cargar la lista de espacios.");
                }
            }
            else
            {
                UtilidadesDialogos.Toast(Traductor.Traducir("listaSelectorEspacio.error.consultaSinConexion"));
            }

            // Reached on every path, including offline and error, so no loading indicator stays
            // on.
            CargandoLista = RecargandoLista = false;
            ListaVacia = (Lista == null || Lista.Count < 1);
        }

        private async Task CargarMasLista()
        {
            var servicioEspacio = new ServicioEspacio();
            // More is fetched only when Lista holds at least one full page. For example, after a
            // first page of 50, the request asks for page Pagina + 1 = 1.
            if (Lista.Count >= NumeroElementosPorPagina) {
                CargandoLista = true;
                try {
                    var listaEspacios = await servicioEspacio.ObtenerPaginaEspaciosServidor(Pagina + 1, NumeroElementosPorPagina, TextoBusquedaActual);
                    if (listaEspacios != null && listaEspacios.Count > 0) {
                        // The counter advances only on a non-empty response, so an empty or failed
                        // request asks for the same page again next time.
                        Pagina++;
                        // Each add is queued on the main thread because the collection is bound to
                        // the UI; the adds are not awaited.
                        foreach (var item in listaEspacios)
                            MainThread.BeginInvokeOnMainThread(() => Lista.Add(item));
                    };
                }
                catch (Exception e) {
                    TratarExcepcion(e, "Error al cargar la lista de espacios.");
                }
                CargandoLista = false;
            }
        }

        private void BorrarTextoBusqueda()
        {
            // Only clears the box; the list is not refiltered until the next load.
            TextoBusqueda = null;
        }

        #endregion
    }
}
