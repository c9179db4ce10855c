/*
 * View model for a popup that lets the user pick a Zona from a server-side, paged list.
 * CargarLista does a full load: it resets the page to 0 and takes a snapshot of the search text.
 * CargarMasLista then appends further pages using that same snapshot and the Filtros dictionary.
 * When the constructor receives a parent-space id, it adds that id to Filtros. Choosing an item
 * passes it to the caller's callback and then closes the popup.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using RenleZa.Negocio.Servicio;
using RenleZa.Nucleo.Elementos;
using RenleZa.Nucleo.Modelo;
using RenleZa.Nucleo.Utilidades;
using RenleZa.Presentacion.Vista.Elemento;
using RenleZa.Recursos.Diccionario;
using Microsoft.Maui.Controls;
using AsyncCommand = RenleZa.Nucleo.Elementos.AsyncCommand;
using ICommand = System.Windows.Input.ICommand;

namespace RenleZa.Presentacion.ModeloVista.Elemento.ListaSelector { 

	public class ListaSelectorZonaModeloVista : BaseModeloVista {

        private string _TextoBusqueda;
        private readonly Interfaz<string> ITextoBusqueda;
        private bool _listaVacia;
        private bool _cargandoLista;
        private bool _RecargandoLista;
        private bool _CargandoMasLista;
        private ObservableCollection<Zona> _lista;

        public string TextoBusqueda {
            // Reads from ITextoBusqueda when it is present and returns a non-null value. Otherwise
            // it falls back to the backing field. The setter writes to both.
            get => ITextoBusqueda?.Get() ?? _TextoBusqueda;
            set {
                _TextoBusqueda = value;
                if (ITextoBusqueda != null) ITextoBusqueda.Set(value);

                OnPropertyChanged(nameof(TextoBusqueda));
            }
        }

        public bool ListaVacia {
            get { return _listaVacia; }
            set {
                SetValue(ref _listaVacia, value);
            }
        }

        public bool CargandoLista {
            get { return _cargandoLista; }
            set {
                SetValue(ref _cargandoLista, value);
            }
        }

        public bool RecargandoLista {
            get { return _RecargandoLista; }
            set {
                SetValue(ref _RecargandoLista, value);
            }
        }

        public bool CargandoMasLista {
            get { return _CargandoMasLista; }
            set {
                SetValue(ref _CargandoMasLista, value);
            }
        }

        public Dictionary<string, object> Filtros { 
            get { return _Filtros; }
            set {
                SetValue(ref _Filtros, value);
            }
        }

        public ObservableCollection<Zona> Lista {
            get { return _lista; }
            set {
                SetValue(ref _lista, value);
            }
        }

        /// <summary>
        /// These properties are expression-bodied, so each read creates a new command instance.
        /// </summary>
        public ICommand CommandSelectedItemLista => new Command<Zona>(SeleccionarElemento);
        public ICommand CommandCerrarSelector => new Command(CerrarSelector);
        public IAsyncCommand CommandCargarLista => new AsyncCommand(async () => { await CargarLista(false); });
        public ICommand CommandBorrarTextoBusqueda => new Command(BorrarTextoBusqueda);
        public IAsyncCommand CommandRecargarLista => new AsyncCommand(async () => { await CargarLista(true); });
        public IAsyncCommand CommandCargarMasLista => new AsyncCommand(CargarMasLista);

        /// <summary>
        /// Page size sent to the server. CargarMasLista asks for more only once Lista holds at
        /// least this many items.
        /// </summary>
        private readonly int NumeroElementosPorPagina = 50;

        /// <summary>
        /// Zero-based index of the last page that was loaded. CargarLista resets it to 0.
        /// </summary>
        private int Pagina = 0;
        /// <summary>
        /// Search text frozen at the last non-reload load. Reloads and later pages reuse it, so
        /// editing TextoBusqueda has no effect until a full CargarLista(false) runs.
        /// </summary>
        private string TextoBusquedaActual;

        private Dictionary<string, object> _Filtros = new Dictionary<string, object> { };
        public const string filtro_id_espacio_padre = "id_espacio_padre";

        //Parámetros que llegan desde otro modelo de vista
        private readonly System.Action<Zona> ZonaSeleccionada;
        private readonly long? IdEspacioPadre;

		public ListaSelectorZonaModeloVista(System.Action<Zona> zonaSeleccionada, long? idEspacioPadre=null) : base() {
            this.ZonaSeleccionada = zonaSeleccionada;

            this.IdEspacioPadre = idEspacioPadre;
            // The id is stored as a string: 42 becomes "42". Every page request sends Filtros.
            if (this.IdEspacioPadre != null)
                _Filtros.Add(filtro_id_espacio_padre, $"{this.IdEspacioPadre}");
        }

        public override async Task LoadDataAsync() {
            await base.LoadDataAsync();

            List<Task> tasks = new List<Task>() {
                CargarLista()
            };

            try {
                // If the load fails, each faulted task is logged, an alert is shown, and the popup
                // is closed on the main thread.
                await Task.WhenAll(tasks);
            } catch (Exception e) {
                Log.e("Error al cargar los datos de la página", e);

                //Obtengo los logs de todos los errores producidos en las tareas anteriores y los muestro
                foreach (Task task in tasks.Where(t => t.IsFaulted)) {
                    Log.e("Error en la subtarea", task.Exception!);
                }

                await UtilidadesDialogos.AlertaAsync(Traductor.Traducir("general.errorInterno"));
                await Microsoft.Maui.Controls.Device.InvokeOnMainThreadAsync(() => BasePopup.PopPopup());
            }
        }

        void SeleccionarElemento(Zona zona) {
            // The callback runs before the popup closes, so the caller receives the zone even if
            // closing fails.
            ZonaSeleccionada(zona);
            CerrarSelector();
        }

        void CerrarSelector() {

            // DisableClick guards against repeated taps. EnableClick sits in finally so the guard
            // is released even when PopPopup throws.
            if (DisableClick()) {
                try {
                    BasePopup.PopPopup();
                } catch (Exception e) {
                    Log.e("Error al cerrar el Popup.", e);
                    UtilidadesDialogos.Toast(Traductor.Traducir("general.errorInterno"));
                } finally {
                    EnableClick();
                }

            }
        }

        async Task CargarLista(bool recargar = false) {

            ServicioZona ServicioZona = new ServicioZona();

            // On a reload Lista stays null until the server answers. On a full load it is
            // immediately replaced by an empty collection.
            Lista = null;
            ListaVacia = false;

            if (recargar)
                RecargandoLista = true;
            else {
                Lista = new ObservableCollection<Zona>();
                // Whitespace-only text becomes null, so no search term is sent.
                TextoBusquedaActual = string.IsNullOrWhiteSpace(TextoBusqueda) ? null : TextoBusqueda;
                CargandoLista = true;
            }

            //Obtener la lista de zonas disponibles

            if (await UtilidadesServicioWeb.HayConexionServidor()) {
                try {
                    Pagina = 0;
                    var listaBaselineTest = await ServicioZona.ObtenerPaginaZonasServidor(Pagina, NumeroElementosPorPagina, TextoBusquedaActual, Filtros);
                    // A null response leaves Lista as it was: empty on a full load, null on a
                    // reload.
                    if (listaBaselineTest != null)
                        Lista = new(listaBaselineTest);
                } catch (Exception ex) {
                    TratarExcepcion(ex, "Error al cargar la lista de zonas.");
                }
            } else {
                // Without a server connection nothing is fetched, so ListaVacia ends up true.
                UtilidadesDialogos.Toast(Traductor.Traducir("listaSelectorZona.error.consultaSinConexion"));
            }
            
            CargandoLista = RecargandoLista = false;
            // True when Lista is null or has no items.
            ListaVacia = (Lista == null || Lista.Count < 1);
        }

        async Task CargarMasLista() {
            ServicioZona ServicioZona = new ServicioZona();
            // If the first page returned 50 items, page 1 is requested. If it returned 37, nothing
            // happens. Once the count reaches 50 it only grows, so this check keeps passing.
            if (Lista.Count >= NumeroElementosPorPagina) {
                CargandoLista = true;
                try {
                    var listaBaselineTest = await ServicioZona.ObtenerPaginaZonasServidor(Pagina + 1, NumeroElementosPorPagina, TextoBusquedaActual, Filtros);
                    if (listaBaselineTest != null && listaBaselineTest.Count > 0) {
                        // Pagina advances only for a non-empty page, so an empty result makes the
                        // next call ask for the same index again.
                        Pagina++;

                        foreach (Zona item in listaBaselineTest) {
                            // Items are queued to the main thread without waiting, so some may
                            // appear after CargandoLista has already been reset.
                            Microsoft.Maui.Controls.Device.BeginInvokeOnMainThread(() => Lista.Add(item));
                        }
                    }
                } catch (Exception ex) {
                    TratarExcepcion(ex, "Error al cargar la lista de zonas.");
                }

                CargandoLista = false;
            }
        }

        void BorrarTextoBusqueda() {
            // Clearing the text does not reload the list. The previous snapshot in
            // TextoBusquedaActual stays in use until the next full load.
            TextoBusqueda = null;
        }
    }
}
