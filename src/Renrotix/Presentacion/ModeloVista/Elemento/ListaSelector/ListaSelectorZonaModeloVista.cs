/*
 * Drives a popup for picking a Zona from the server, with text search, pages of 50 items and an
 * optional parent-space filter. The constructor stores the selection callback, builds Filtros and
 * starts LoadDataAsync, which runs CargarLista and closes the popup with an alert if it faults.
 * CargarLista fetches page 0 and replaces Lista, while CargarMasLista appends later pages; both
 * use the shared Pagina, TextoBusquedaActual and Filtros. Choosing an item passes it to the
 * callback and then closes the popup.
 */
using System.Windows.Input;
using Renrotix.Nucleo.Elementos;
using Renrotix.Nucleo.Modelo;
using Renrotix.Recursos.Diccionario;
using Renrotix.Nucleo.Utilidades;
using Renrotix.Negocio.Servicio;
using Renrotix.Presentacion.Vista.Elemento;
using System.Collections.ObjectModel;

namespace Renrotix.Presentacion.ModeloVista.Elemento.ListaSelector
{
    public class ListaSelectorZonaModeloVista : BaseModeloVista
    {
        /// <summary>
        /// Key under which the parent id, as text, is stored in Filtros.
        /// </summary>
        public const string filtro_id_espacio_padre = "id_espacio_padre";

        #region Propiedades

        /// <summary>
        /// Index of the last page loaded. CargarLista resets it to 0, and it advances only when
        /// CargarMasLista receives items.
        /// </summary>
        private int Pagina;
        private readonly int NumeroElementosPorPagina = 50;

        /// <summary>
        /// Search text in effect for the loaded pages. It is captured on a fresh load, so paging
        /// keeps using it even if TextoBusqueda is edited meanwhile.
        /// </summary>
        string? TextoBusquedaActual = null;

        private readonly Action<Zona?> ZonaSeleccionada;

        private readonly long? IdEspacioPadre;

        private string? _TextoBusqueda;
        private readonly Interfaz<string>? ITextoBusqueda;
        /// <summary>
        /// A non-null value from ITextoBusqueda takes precedence; otherwise _TextoBusqueda is
        /// returned. The setter writes both so they stay aligned.
        /// </summary>
        public string? TextoBusqueda
        {
            get => ITextoBusqueda?.Get() ?? _TextoBusqueda;
            set
            {
                _TextoBusqueda = value;
                ITextoBusqueda?.Set(value);
                OnPropertyChanged();
            }
        }

        private bool _listaVacia = false;
        public bool ListaVacia
        {
            get => _listaVacia;
            set => SetValue(ref _listaVacia, value);
        }

        private bool _cargandoLista = false;
        public bool CargandoLista
        {
            get => _cargandoLista;
            set => SetValue(ref _cargandoLista, value);
        }

        private bool _RecargandoLista = false;
        public bool RecargandoLista
        {
            get => _RecargandoLista;
            set => SetValue(ref _RecargandoLista, value);
        }

        private bool _CargandoMasLista = false;
        public bool CargandoMasLista
        {
            get => _CargandoMasLista;
            set => SetValue(ref _CargandoMasLista, value);
        }

        private Dictionary<string, object> _Filtros = new Dictionary<string, object>();
        public Dictionary<string, object> Filtros
        {
            get => _Filtros;
            set => SetValue(ref _Filtros, value);
        }

        private ObservableCollection<Zona>? _lista;
        public ObservableCollection<Zona> Lista
        {
            get => _lista;
            set => SetValue(ref _lista, value);
        }



        /// <summary>
        /// Each command is created anew every time its property is read.
        /// </summary>
        public ICommand CommandSelectedItemLista => new Microsoft.Maui.Controls.Command<Zona>(SeleccionarElemento);
        public ICommand CommandCerrarSelector => new Microsoft.Maui.Controls.Command(CerrarSelector);
        public IAsyncCommand CommandCargarLista => new AsyncCommand(async () => { await CargarLista(); }, null);
        public ICommand CommandBorrarTextoBusqueda => new Microsoft.Maui.Controls.Command(BorrarTextoBusqueda);
        public IAsyncCommand CommandRecargarLista => new AsyncCommand(async () => { await CargarLista(true); }, null);
        public IAsyncCommand CommandCargarMasLista => new AsyncCommand(CargarMasLista, null);
        #endregion

        public ListaSelectorZonaModeloVista(Action<Zona?> zonaSeleccionada, long? idEspacioPadre)
        {
            _Filtros = new Dictionary<string, object>();

            ZonaSeleccionada = zonaSeleccionada;
            IdEspacioPadre = idEspacioPadre;
            // string.Join with the single id yields its text, so 42 becomes "42". With no parent
            // the key is simply absent from Filtros.
            if (IdEspacioPadre != null)
                _Filtros.Add(filtro_id_espacio_padre, string.Join(",", IdEspacioPadre));


            // Not awaited: loading continues after the constructor returns, and its failures are
            // handled inside LoadDataAsync.
            LoadDataAsync();
        }

        public override async Task LoadDataAsync()
        {
            await base.LoadDataAsync();

            var tasks = new List<Task>
            {
                CargarLista()
            };

            try
            {
                await Task.WhenAll(tasks.ToList());
            }
            catch (Exception ex)
            {
                // Server errors inside CargarLista's own try block are handled there by
                // TratarExcepcion, so failures reaching here come from outside that block.
                Log.e($"Error al cargar los datos de la página", ex);
                foreach (var f in tasks.Where(t => t.IsFaulted))
                {
                    Log.e($"Error en la subtarea", ex: f.Exception);
                }

                await UtilidadesDialogos.AlertaAsync(Traductor.Traducir("general.errorInterno"));
                // The popup is closed only after the alert task completes, and the close is run on
                // the main thread.
                await MainThread.InvokeOnMainThreadAsync(() => BasePopup.PopPopup(null));
            }
        }

        /// <summary>
        /// The callback runs before closing, so it receives the chosen zone, or null, while the
        /// popup is still open.
        /// </summary>
        private void SeleccionarElemento(Zona? zona)
        {
            ZonaSeleccionada.Invoke(zona);
            CerrarSelector();
        }

        private void CerrarSelector()
        {
            // A false result from DisableClick skips the close. EnableClick in finally re-enables
            // clicks whether PopPopup succeeded or threw.
            if (!DisableClick())
                return;

            try
            {
                BasePopup.PopPopup(null);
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

        /// <summary>
        /// A fresh load resets Lista to an empty collection and re-captures the search text. A
        /// reload leaves Lista null during the fetch and keeps the previous TextoBusquedaActual, so
        /// a refresh repeats the last search. In both cases Pagina restarts at 0 and the first page
        /// replaces Lista.
        /// </summary>
        private async Task CargarLista(bool recargar = false)
        {
            ServicioZona servicioZona = new ServicioZona();
            Lista = null;
            ListaVacia = false;

            if (recargar)
            {
                RecargandoLista = true;
            }
            else
            {
                Lista = new ObservableCollection<Zona>();
                TextoBusquedaActual = string.IsNullOrWhiteSpace(TextoBusqueda) ? null : TextoBusqueda;

                CargandoLista = true;
            }

            if (await UtilidadesServicioWeb.HayConexionServidor())
            { //Cargar desde el servidor
                try
                {
                    Pagina = 0;
                    var lzona = await servicioZona.ObtenerPaginaZonasServidor(Pagina, NumeroElementosPorPagina, TextoBusquedaActual, Filtros);
                    // A null result keeps Lista as it was set above: empty on a fresh load, null
                    // on a reload.
                    if (lzona != null)
                    {
                        Lista = new ObservableCollection<Zona>(lzona);
                    }
                }
                catch (Exception ex)
                {
                    TratarExcepcion(ex, "Error al cargar la lista de zonas.");
                }
            }
            else
            {
                // Without a connection nothing is fetched, so a fresh load ends with an empty list
                // and ListaVacia true.
                UtilidadesDialogos.Toast(Traductor.Traducir("listaSelectorZona.error.consultaSinConexion"));
            }

            // Both flags are cleared even after a caught error. ListaVacia is then true for a null
            // or empty Lista.
            CargandoLista = RecargandoLista = false;
            ListaVacia = (Lista == null || Lista.Count < 1);
        }

        /// <summary>
        /// Only runs once Lista holds at least a full page. For example, with 50 items and Pagina 0
        /// it asks for page 1; if 20 come back, Pagina becomes 1 and Lista grows to 70, so the next
        /// call asks for page 2.
        /// </summary>
        private async Task CargarMasLista()
        {
            ServicioZona servicioZona = new ServicioZona();
            if (Lista != null && Lista.Count >= NumeroElementosPorPagina)
            {
                CargandoLista = true;
                try
                {
                    var lzona = await servicioZona.ObtenerPaginaZonasServidor(Pagina + 1, NumeroElementosPorPagina, TextoBusquedaActual, Filtros);
                    // A null or empty page leaves Pagina unchanged, so the next call requests the
                    // same page again.
                    if (lzona != null && lzona.Count > 0)
                    {
                        ++Pagina;
                        foreach (var c in lzona)
                        {

                            // Each add is queued to the main thread, so items may appear after
                            // this method has returned and CargandoLista is already false.
                            MainThread.BeginInvokeOnMainThread(() => Lista.Add(c));
                        }
                    }
                }
                catch (Exception ex)
                {
                    TratarExcepcion(ex, "Error al cargar la lista de zonas.");
                }

                CargandoLista = false;
            }
        }

        private void BorrarTextoBusqueda()
        {
            // Clears the text only; this method triggers no reload, so Lista keeps its contents
            // until another load runs.
            TextoBusqueda = null;
        }
    }
}
