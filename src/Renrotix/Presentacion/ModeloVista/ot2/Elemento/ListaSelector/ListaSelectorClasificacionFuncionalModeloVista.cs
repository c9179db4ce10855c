/*
 * Backs a popup selector that pages ClasificacionFuncional items from
 * ServicioClasificacionFuncional in blocks of 50, optionally filtered by search text, and hands
 * the chosen item to a callback supplied by the caller. The constructor starts LoadDataAsync,
 * which runs CargarLista for page 0. CargarMasLista then appends the following pages using the
 * same captured filter and the Pagina counter, and CargarLista(true) refreshes page 0. Selecting
 * an item invokes the callback and then closes the popup through CerrarSelector, while the loading
 * flags and ListaVacia are exposed for binding.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using RenleZa.Nucleo.Elementos;
using RenleZa.Nucleo.Modelo.ot2;
using RenleZa.Nucleo.Utilidades;
using RenleZa.Presentacion.Vista.Elemento;
using RenleZa.Negocio.Servicio.ot2;
using RenleZa.Recursos.Diccionario;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;

namespace RenleZa.Presentacion.ModeloVista.ot2.Elemento.ListaSelector
{
    public class ListaSelectorClasificacionFuncionalModeloVista : BaseModeloVista
    {
        #region Constructores

        /// <summary>
        /// The constructor does not await LoadDataAsync, so it returns while the first page is
        /// still loading.
        /// </summary>
        public ListaSelectorClasificacionFuncionalModeloVista(Action<ClasificacionFuncional> objetoSeleccionado)
        {
            ObjetoSeleccionado = objetoSeleccionado;
            LoadDataAsync();
        }

        #endregion

        #region Clases

        #endregion

        #region Atributos

        /// <summary>
        /// Page size sent to the service, and also the threshold CargarMasLista uses to decide
        /// whether to ask for another page.
        /// </summary>
        private readonly int NumeroElementosPorPagina = 50;
        /// <summary>
        /// Zero-based index of the last page loaded; CargarLista resets it to 0 and CargarMasLista
        /// advances it only when a page comes back with items.
        /// </summary>
        private int Pagina;
        /// <summary>
        /// Filter the loaded pages were fetched with, copied from TextoBusqueda on a normal load so
        /// later pages use the same filter even if the box is edited; null when the box is blank or
        /// whitespace.
        /// </summary>
        private string TextoBusquedaActual;

        private readonly Action<ClasificacionFuncional> ObjetoSeleccionado;

        #endregion

        #region Propiedades

        private string _TextoBusqueda;

        private readonly Nucleo.Elementos.Interfaz<string> ITextoBusqueda;

        public string TextoBusqueda
        {
            // Reads ITextoBusqueda when it exists and yields a non-null value, otherwise the
            // backing field; the setter writes both and raises the change notification itself.
            get => ITextoBusqueda?.Get() ?? _TextoBusqueda;
            set { _TextoBusqueda = value; ITextoBusqueda?.Set(value); OnPropertyChanged(); }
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

        private ObservableCollection<ClasificacionFuncional> _lista;

        public ObservableCollection<ClasificacionFuncional> Lista
        {
            get => _lista;
            set => SetValue(ref _lista, value);
        }

        #endregion

        #region Comandos

        /// <summary>
        /// Each read of these expression-bodied properties builds a new command instance.
        /// </summary>
        public ICommand CommandSelectedItemLista => new Command<ClasificacionFuncional>(SeleccionarElemento);

        public ICommand CommandCerrarSelector => new Command(CerrarSelector);

        public IAsyncCommand CommandCargarLista => new AsyncCommand(async () => await CargarLista());

        public ICommand CommandBorrarTextoBusqueda => new Command(BorrarTextoBusqueda);

        /// <summary>
        /// A refresh reuses TextoBusquedaActual from the previous load instead of re-reading
        /// TextoBusqueda.
        /// </summary>
        public IAsyncCommand CommandRecargarLista => new AsyncCommand(async () => await CargarLista(true));

        public IAsyncCommand CommandCargarMasLista => new AsyncCommand(CargarMasLista);

        #endregion

        #region Métodos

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

            // Task.WhenAll rethrows only the first exception, so the catch walks the faulted tasks
            // to log each one's AggregateException before alerting the user and closing the
            // selector.
            var tasks = new[]
            {
                CargarLista()
            }.ToList();

            try
            {
                await Task.WhenAll(tasks);
            }
            catch (Exception ex)
            {
                // Log the exception from the failed task
                Log.e("Error al cargar los datos de la página", ex);

                // Log exceptions from all failed tasks
                var failedTasks = tasks.Where(t => t.IsFaulted);
                foreach (var failedTask in failedTasks)
                {
                    Log.e("Error en la subtarea", failedTask.Exception);
                }

                // Optionally, handle the error in the UI
                await UtilidadesDialogos.AlertaAsync(Traductor.Traducir("general.errorInterno"));
                // The close is marshalled through InvokeOnMainThreadAsync so the popup navigation
                // runs on the UI thread after the awaited alert.
                await MainThread.InvokeOnMainThreadAsync(() => BasePopup.PopPopup()); // Cerramos el Popup (Selector)
            }
        }

        private void SeleccionarElemento(ClasificacionFuncional clasificacionFuncional)
        {
            // The callback runs before the popup closes, so the caller receives the item even if
            // closing is skipped or throws.
            ObjetoSeleccionado(clasificacionFuncional);
            CerrarSelector();
        }

        private void CerrarSelector()
        {
            // Returns without closing when DisableClick() returns false; once past this guard,
            // finally calls EnableClick whether PopPopup succeeds or throws.
            if (!DisableClick())
                return;

            try
            {
                BasePopup.PopPopup(); // Cerramos el Popup (Selector)
            }
            catch (Exception e)
            {
                Log.e("Error al cerrar el Popup.", e);
                UtilidadesDialogos.Toast(Traductor.Traducir("general.errorInterno"));
            }
            finally
            {
                EnableClick();
            }
        }

        #region Métodos async

        /// <summary>
        /// Loads page 0 and replaces Lista. A normal load shows an empty collection with
        /// CargandoLista set, whereas a refresh leaves Lista null while RecargandoLista is set. If
        /// the service returns null, Lista keeps that earlier value and ListaVacia ends true.
        /// Exceptions go to TratarExcepcion, and the flags are cleared afterwards either way.
        /// </summary>
        private async Task CargarLista(bool recargar = false)
        {
            var servicioClasificacionFuncional = new ServicioClasificacionFuncional();

            // Limpiaremos los datos devueltos
            Lista = null;
            ListaVacia = false;

            if (recargar)
            {
                RecargandoLista = true;
            }
            else
            {
                Lista = new ObservableCollection<ClasificacionFuncional>();
                // Accionamos los estados de carga
                TextoBusquedaActual = string.IsNullOrWhiteSpace(TextoBusqueda) ? null : TextoBusqueda;
                CargandoLista = true;
            }

            try
            {
                // Cargamos la lista de items
                Pagina = 0;
                var lista = await servicioClasificacionFuncional.ObtenerPaginaClasificacionFuncionalServidor(Pagina, NumeroElementosPorPagina, TextoBusquedaActual);

                // Tratamos los datos devueltos
                if (lista != null)
                {
                    Lista = new ObservableCollection<ClasificacionFuncional>(lista);
                }
            }
            catch (Exception e)
            {
                TratarExcepcion(e, "Error al cargar la lista de clasificaciones funcionales.");
            }

            // Desactivamos los estados de carga
            CargandoLista = RecargandoLista = false;
            // True for a null list or zero items, for example after a refresh whose call failed,
            // where Lista stays null.
            ListaVacia = (Lista == null || Lista.Count < 1);
        }

        private async Task CargarMasLista()
        {
            var servicioClasificacionFuncional = new ServicioClasificacionFuncional();

            // The guard checks the size of the whole list. A first page of 30 items stops here, 50
            // items requests page 1, and 80 items after that requests page 2.
            if (Lista.Count < NumeroElementosPorPagina)
                return;

            // Accionamos el estado de carga
            CargandoLista = true;

            try
            {
                // Cargamos la lista de items
                var lista = await servicioClasificacionFuncional.ObtenerPaginaClasificacionFuncionalServidor(Pagina + 1, NumeroElementosPorPagina, TextoBusquedaActual);

                // Tratamos los datos devueltos
                if (lista != null && lista.Count > 0)
                {
                    // Pagina advances only for a non-empty page, so an empty result or an
                    // exception means the same page is requested again on the next call.
                    Pagina++;
                    // Each item is queued to the main thread so the collection changes seen by the
                    // view happen on the UI thread; the additions may land after CargandoLista has
                    // already been cleared below.
                    foreach (var item in lista)
                        MainThread.BeginInvokeOnMainThread(() => Lista.Add(item));
                }
            }
            catch (Exception e)
            {
                TratarExcepcion(e, "Error al cargar la lista de clasificaciones funcionales.");
            }

            // Desactivamos los estados de carga
            CargandoLista = false;
        }

        #endregion Métdos async

        /// <summary>
        /// Only clears the text; the list is not reloaded until a load command runs.
        /// </summary>
        private void BorrarTextoBusqueda()
        {
            TextoBusqueda = null;
        }

        #endregion Métodos
    }
}
