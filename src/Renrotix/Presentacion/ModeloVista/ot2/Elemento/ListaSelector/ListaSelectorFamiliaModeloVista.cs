using System.Collections.ObjectModel;
using System.Windows.Input;
using RenleZa.Nucleo.Modelo;
using Microsoft.Maui.Controls;
using RenleZa.Nucleo.Elementos;
using RenleZa.Nucleo.Utilidades;
using RenleZa.Recursos.Diccionario;
using RenleZa.Negocio.Servicio;
using RenleZa.Presentacion.Vista.Elemento;
using Microsoft.Maui.ApplicationModel;

namespace RenleZa.Presentacion.ModeloVista.ot2.Elemento.ListaSelector
{
    /// <summary>
    /// View model for the pop-up that searches product families on the server, loads them 50 at a
    /// time and hands the chosen Familia back through the callback given to the constructor.
    /// </summary>
    public class ListaSelectorFamiliaModeloVista : BaseModeloVista
    {
        // Gestión de la información descargada del servidor
        int Pagina = 0;

        /// <summary>
        /// Page size sent to the server. It is also the threshold in CargarMasLista: another page
        /// is only asked for once Lista holds at least 50 items.
        /// </summary>
        readonly int NumeroElementosPorPagina = 50;
        /// <summary>
        /// Search text frozen at the last full load. Paging and reloads reuse it, so typing without
        /// a new load does not change what the next page filters by.
        /// </summary>
        string TextoBusquedaActual;

        readonly Action<Familia> ObjetoSeleccionado;

        #region Propiedades

        string _TextoBusqueda;
        readonly Interfaz<string> ITextoBusqueda;

        public string TextoBusqueda
        {
            // When ITextoBusqueda is present its value wins over the backing field, and the setter
            // writes to both so they stay in step.
            get { return ITextoBusqueda?.Get() ?? _TextoBusqueda; }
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
            get { return _listaVacia; }
            set { SetValue(ref _listaVacia, value); }
        }

        bool _cargandoLista;
        public bool CargandoLista
        {
            get { return _cargandoLista; }
            set { SetValue(ref _cargandoLista, value); }
        }

        bool _RecargandoLista;
        public bool RecargandoLista
        {
            get { return _RecargandoLista; }
            set { SetValue(ref _RecargandoLista, value); }
        }

        bool _CargandoMasLista;
        public bool CargandoMasLista
        {
            get { return _CargandoMasLista; }
            set { SetValue(ref _CargandoMasLista, value); }
        }

        ObservableCollection<Familia> _lista = null;
        public ObservableCollection<Familia> Lista
        {
            get { return _lista; }
            set { SetValue(ref _lista, value); }
        }

        /// <summary>
        /// Each read of these properties builds a new command instance bound to the same method.
        /// </summary>
        public ICommand CommandSelectedItemLista => new Command<Familia>(SeleccionarElemento);

        public ICommand CommandCerrarSelector => new Command(CerrarSelector);

        public IAsyncCommand CommandCargarLista => new AsyncCommand(async () => await CargarLista());

        public ICommand CommandBorrarTextoBusqueda => new Command(BorrarTextoBusqueda);

        public IAsyncCommand CommandRecargarLista => new AsyncCommand(async () => await CargarLista(true));

        public IAsyncCommand CommandCargarMasLista => new AsyncCommand(CargarMasLista);
        #endregion Propiedades

        #region Constructores e inicializadores/destructores
        public ListaSelectorFamiliaModeloVista(Action<Familia> objetoSeleccionado)
        {
            ObjetoSeleccionado = objetoSeleccionado;

            // Not awaited, so the first page starts loading while the constructor returns.
            // Failures are handled inside LoadDataAsync, which alerts and closes the pop-up.
            LoadDataAsync();
        }

        public override void OnStart()
        {
            base.OnStart();
        }

        public override void OnResume()
        {
            base.OnResume();
        }

        public override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        public override async Task LoadDataAsync()
        {
            await base.LoadDataAsync();

            // Cargo los datos en paralelo para optimizar el rendimiento
            // Creo una lista de Tasks
            var tasks = new List<Task>
            {
                // Cargo la primera página de familias
                CargarLista()
            };

            // Envuelvo todas las tareas en una sola para que se ejecuten en paralelo
            try
            {
                // Espero a que todas terminen
                await Task.WhenAll(tasks);
            }
            catch (Exception ex)
            {
                // Registro el error en el log
                Log.e("Error al cargar los datos de la página", ex);

                // Capturadas en Task.WhenAll
                foreach (var t in tasks.Where(t => t.IsFaulted))
                {
                    // CargarLista handles its own request errors through TratarExcepcion. Only
                    // exceptions outside that try, such as from the connection check or the
                    // assignments, reach this catch.
                    Log.e("Error en la subtarea", t.Exception);
                }

                // Muestro mensaje de error en la página
                await UtilidadesDialogos.AlertaAsync(Traductor.Traducir("general.errorInterno"));
                await MainThread.InvokeOnMainThreadAsync(() => BasePopup.PopPopup());
            }
        }
        #endregion Constructores e inicializadores/destructores

        #region Métodos privados
        void SeleccionarElemento(Familia familia)
        {
            // The callback runs before the close attempt. It still runs even if DisableClick
            // blocks the close.
            ObjetoSeleccionado(familia);
            CerrarSelector();
        }

        void CerrarSelector()
        {
            // DisableClick guards against a double tap closing more than one pop-up. EnableClick
            // in finally restores it even when PopPopup throws synchronously.
            if (DisableClick())
            {
                try
                {
                    // Discarded task: errors raised after the first await of PopPopup do not reach
                    // this catch.
                    _ = BasePopup.PopPopup();
                }
                catch (Exception ex)
                {
                    // Registro el error en el log
                    Log.e("Error al cerrar el Popup.", ex);
                    UtilidadesDialogos.Toast(Traductor.Traducir("general.errorInterno"));
                }
                finally
                {
                    EnableClick();
                }
            }
        }

        /// <summary>
        /// Método para cargar la lista de familias.
        /// </summary>
        /// <returns>Tarea asíncrona.</returns>
        async Task CargarLista(bool recargar = false)
        {
            // Instancio el servicio para obtener las familias
            var servicioFamilia = new ServicioFamilia();

            // Reinicio la lista de familias y la variable que dice que la lista está vacía
            Lista = null;
            // Clearing the empty flag first hides the empty message while loading. It is
            // recomputed at the end from the final Lista.
            ListaVacia = false;

            // Compruebo si hay conexión
            if (await UtilidadesServicioWeb.HayConexionServidor())
            {
                // A pull-to-refresh keeps the previous TextoBusquedaActual and sets only the
                // refresh indicator. A normal load captures the current search box text, blank
                // becoming null.
                if (recargar)
                {
                    RecargandoLista = true;
                }
                else
                {
                    // Igualo la lista de familias variable para que la vaya viendo el usuario desde la primera fila
                    Lista = [];

                    // Guardo el texto de búsqueda
                    TextoBusquedaActual = string.IsNullOrWhiteSpace(TextoBusqueda) ? null : TextoBusqueda;

                    // Igualo el booleano de cargando lista a verdadero
                    CargandoLista = true;
                }

                // He descargando la página 0
                try
                {
                    // Every full load restarts from page 0, so a following CargarMasLista asks for
                    // page 1.
                    Pagina = 0;

                    var familiasEnPagina = await servicioFamilia.ObtenerPaginaFamiliasServidor(Pagina, NumeroElementosPorPagina, TextoBusquedaActual);

                    // Compruebo que venga una respuesta
                    if (familiasEnPagina != null)
                    {
                        // A null response leaves the empty collection from a normal load, or null
                        // after a reload. Both end with ListaVacia true.
                        Lista = new ObservableCollection<Familia>(familiasEnPagina);
                    }
                }
                catch (Exception ex)
                {
                    TratarExcepcion(ex, "Error al cargar la lista de familias.");
                }
            }
            else
            {
                // No hay conexión
                UtilidadesDialogos.Toast(Traductor.Traducir("listaSelectorFamilia.error.consultaSinConexion"));
            }

            // Igualo el booleano de cargando lista y el de recargando lista a falso
            CargandoLista = RecargandoLista = false;

            // Si es null o tiene menos de 1 familia, muestro el mensaje de que la lista está vacía
            ListaVacia = Lista == null || Lista.Count < 1;
        }

        /// <summary>
        /// Comando para descargar más familias.
        /// </summary>
        /// <returns></returns>
        async Task CargarMasLista()
        {
            // Instancio el servicio para obtener las familias
            var servicioFamilia = new ServicioFamilia();

            // Compruebo que haya descargado página 0
            if (Lista.Count >= NumeroElementosPorPagina)
            {
                // Igualo el parámetro de comprobación de que está cargando las familias a verdadero
                CargandoLista = true;

                // Descargo la siguiente página de familias
                try
                {
                    // Pagina advances only when the server returns at least one item. For example,
                    // after pages 0 and 1 of 50 each, Pagina is 1 and page 2 is requested. An
                    // empty reply keeps Pagina, so the same page is asked for again next time.
                    var familiasEnPagina = await servicioFamilia.ObtenerPaginaFamiliasServidor(Pagina + 1, NumeroElementosPorPagina, TextoBusquedaActual);

                    // Si ha descargado más familias
                    if (familiasEnPagina != null && familiasEnPagina.Count > 0)
                    {
                        // Añado las familias
                        Pagina++;

                        foreach (var fam in familiasEnPagina)
                        {
                            // Each item is queued to the UI thread, since ObservableCollection
                            // changes drive the bound list. The adds may land after CargandoLista
                            // is already false. foreach gives each lambda its own fam.
                            MainThread.BeginInvokeOnMainThread(() =>
                            {
                                Lista.Add(fam);
                            });
                        }
                    }
                }
                catch (Exception ex)
                {
                    TratarExcepcion(ex, "Error al cargar la lista de familias.");
                }

                // Igualo el parámetro de comprobación de que está cargando las familias a falso
                CargandoLista = false;
            }
        }

        /// <summary>
        /// Función para borrar el texto de búsqueda.
        /// </summary>
        void BorrarTextoBusqueda()
        {
            TextoBusqueda = null;
        }
        #endregion Métodos privados
    }
}
