/*
 * Backs a popup selector listing TipoDocumento entries from ServicioTipoDocumento, fetched in
 * pages of 50 and optionally filtered by search text, and passes the picked entry to a
 * caller-supplied callback. Loading begins in the constructor through LoadDataAsync and
 * CargarLista, which fetch page 0. CargarMasLista appends later pages only while no filter is
 * active, tracking progress in Pagina. Choosing an entry invokes the callback and then closes the
 * popup via CerrarSelector, while flags for binding report first load, refresh and an empty
 * result.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using RenleZa.Nucleo.Elementos;
using RenleZa.Nucleo.Modelo;
using RenleZa.Nucleo.Utilidades;
using RenleZa.Presentacion.Vista.Elemento;
using RenleZa.Negocio.Servicio;
using RenleZa.Recursos.Diccionario;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;

namespace RenleZa.Presentacion.ModeloVista.ot2.Elemento.ListaSelector
{
    public class ListaSelectorDocumentosModeloVista : BaseModeloVista
    {
        #region Constructores

        /// <summary>
        /// LoadDataAsync is started without being awaited, so construction finishes before the
        /// first page arrives.
        /// </summary>
        public ListaSelectorDocumentosModeloVista(Action<TipoDocumento> documentoSeleccionado)
        {
            TipoDocumentoSeleccionado = documentoSeleccionado;
            LoadDataAsync();
        }

        #endregion

        #region Clases

        #endregion

        #region Atributos

        /// <summary>
        /// Page size for each request, and the minimum list size CargarMasLista needs before it
        /// asks for more.
        /// </summary>
        private readonly int NumeroElementosPorPagina = 50;
        /// <summary>
        /// Zero-based index of the most recent page loaded; reset to 0 by CargarLista and
        /// incremented only when a further page returns items.
        /// </summary>
        private int Pagina;
        /// <summary>
        /// Filter captured from TextoBusqueda at the last normal load, or null for blank or
        /// whitespace input, so paging stays tied to what was actually searched.
        /// </summary>
        private string TextoBusquedaActual;

        private readonly Action<TipoDocumento> TipoDocumentoSeleccionado;

        #endregion

        #region Propiedades

        private string _TextoBusqueda;

        private readonly Nucleo.Elementos.Interfaz<string> ITextoBusqueda;

        public string TextoBusqueda
        {
            // Prefers a non-null value from ITextoBusqueda and falls back to the backing field;
            // the setter updates both and notifies bindings explicitly.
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

        private ObservableCollection<TipoDocumento> _lista;

        public ObservableCollection<TipoDocumento> Lista
        {
            get => _lista;
            set => SetValue(ref _lista, value);
        }

        #endregion

        #region Comandos

        /// <summary>
        /// Every read of these properties constructs a fresh command object.
        /// </summary>
        public ICommand CommandSelectedItemLista => new Command<TipoDocumento>(SeleccionarElemento);

        public ICommand CommandCerrarSelector => new Command(CerrarSelector);

        public IAsyncCommand CommandCargarLista => new AsyncCommand(async () => await CargarLista());

        public ICommand CommandBorrarTextoBusqueda => new Command(BorrarTextoBusqueda);

        /// <summary>
        /// Refreshing keeps the filter captured by the last normal load rather than reading
        /// TextoBusqueda again.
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

        /// <summary>
        /// Runs CargarLista as the only task. Because Task.WhenAll surfaces just the first
        /// exception, each faulted task's AggregateException is logged separately, then an alert is
        /// awaited and the popup is popped directly on the current context.
        /// </summary>
        [SuppressMessage("ReSharper", "RedundantCatchClause")]
        public override async Task LoadDataAsync()
        {
            await base.LoadDataAsync();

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
                BasePopup.PopPopup(); // Cerramos el Popup (Selector)
            }
        }

        private void SeleccionarElemento(TipoDocumento tipoDocumento)
        {
            // The callback receives the entry first, so it is delivered even if the popup then
            // fails to close.
            TipoDocumentoSeleccionado(tipoDocumento);
            CerrarSelector();
        }

        private void CerrarSelector()
        {
            // Leaves the popup open when DisableClick() returns false; past this point,
            // EnableClick in finally runs after both a successful and a failing PopPopup.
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
        /// Fetches page 0 and replaces Lista. On a normal load an empty collection and
        /// CargandoLista are shown first, while on a refresh Lista is null and RecargandoLista is
        /// set. A null result keeps that earlier value, and errors go to TratarExcepcion. Both
        /// flags are cleared afterwards, and ListaVacia is recomputed.
        /// </summary>
        private async Task CargarLista(bool recargar = false)
        {
            var servicioTipoDocumento = new ServicioTipoDocumento();

            // Limpiaremos los datos devueltos
            Lista = null;
            ListaVacia = false;

            if (recargar)
            {
                RecargandoLista = true;
            }
            else
            {
                Lista = new ObservableCollection<TipoDocumento>();
                // Accionamos los estados de carga
                TextoBusquedaActual = string.IsNullOrWhiteSpace(TextoBusqueda) ? null : TextoBusqueda;
                CargandoLista = true;
            }

            try
            {
                // Cargamos la lista de items
                Pagina = 0;
                var lista = await servicioTipoDocumento.ObtenerPaginaTiposDocumentoLocal(Pagina, NumeroElementosPorPagina, TextoBusquedaActual);

                // Tratamos los datos devueltos
                if (lista != null)
                {
                    Lista = new ObservableCollection<TipoDocumento>(lista);
                }
            }
            catch (Exception e)
            {
                TratarExcepcion(e, "Error al cargar la lista de documentos.");
            }

            // Desactivamos los estados de carga
            CargandoLista = RecargandoLista = false;
            // For example, a refresh whose call returns null leaves Lista null, so ListaVacia
            // becomes true.
            ListaVacia = (Lista == null || Lista.Count < 1);
        }

        private async Task CargarMasLista()
        {
            var servicioTipoDocumento = new ServicioTipoDocumento();

            // Compares the whole list against the page size, so a first page of 20 entries never
            // pages further, while 50 or more asks for page Pagina + 1.
            if (Lista.Count < NumeroElementosPorPagina)
                return;

            // With a filter active no further pages are requested, so filtered results stay
            // limited to the first page.
            if (string.IsNullOrWhiteSpace(TextoBusquedaActual) || TextoBusquedaActual.Trim().Count() == 0)
            {
                // Accionamos el estado de carga
                CargandoLista = true;

                try
                {
                    // Cargamos la lista de items
                    var lista = await servicioTipoDocumento.ObtenerPaginaTiposDocumentoLocal(Pagina + 1, NumeroElementosPorPagina, TextoBusquedaActual);

                    // Tratamos los datos devueltos
                    if (lista != null && lista.Count > 0)
                    {
                        // Incrementing only after a non-empty page means an empty reply or an
                        // exception leaves the same page to be requested next time.
                        Pagina++;
                        // Additions are posted to the main thread one by one so the collection the
                        // view shows changes on the UI thread; they can complete after
                        // CargandoLista is reset.
                        foreach (var item in lista)
                            MainThread.BeginInvokeOnMainThread(() => Lista.Add(item));
                    }
                }
                catch (Exception e)
                {
                    TratarExcepcion(e, "Error al cargar la lista de documentos.");
                }

                // Desactivamos los estados de carga
                CargandoLista = false;
            }
        }

        #endregion Métdos async

        /// <summary>
        /// Clears the search box only; the list keeps its current contents until another load runs.
        /// </summary>
        private void BorrarTextoBusqueda()
        {
            TextoBusqueda = null;
        }

        #endregion Métodos
    }
}
