/*
 * Backs a popup that lists hour types (TipoHora) page by page from ServicioTipoHora and returns
 * the tapped one through a callback. The constructor starts LoadDataAsync without awaiting it, and
 * that runs CargarLista, which fetches page 0 for the frozen search text into a new collection.
 * CargarMasLista appends the next page once at least a full page is showing, and adds each item
 * through the main thread. Tapping a row invokes the callback at once and closes the popup, with
 * no separate confirm step.
 */
using RenleZa.Negocio.Servicio;
using RenleZa.Nucleo;
using RenleZa.Nucleo.Elementos;
using RenleZa.Nucleo.Modelo;
using RenleZa.Nucleo.Utilidades;
using RenleZa.Presentacion.Vista.Elemento;
using RenleZa.Recursos.Diccionario;
using Microsoft.Maui.ApplicationModel;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace RenleZa.Presentacion.ModeloVista.ot2.Elemento.ListaSelector
{
    public class ListaSelectorTipoHoraModeloVista : BaseModeloVista
    {
        /// <summary>
        /// Zero-based index of the last page appended. Only a non-empty further page advances it.
        /// </summary>
        private int Pagina = 0;
        private readonly int NumeroElementosPorPagina = 50;
        /// <summary>
        /// Search text frozen on a fresh load, with whitespace stored as null. Reloads and further
        /// pages reuse it.
        /// </summary>
        private string TextoBusquedaActual;
        private readonly Action<TipoHora> TipoHoraSeleccionada;

        public ListaSelectorTipoHoraModeloVista(Action<TipoHora> tipoHoraSeleccionada)
        {
            this.TipoHoraSeleccionada = tipoHoraSeleccionada;

            // Not awaited, so the constructor returns before any hour type is loaded.
            LoadDataAsync();
        }

        private string _TextoBusqueda;
        public string TextoBusqueda
        {
            get => ITextoBusqueda?.Get() ?? _TextoBusqueda;
            set
            {
                _TextoBusqueda = value;
                ITextoBusqueda?.Set(value);
                OnPropertyChanged();
            }
        }
        private readonly Interfaz<string> ITextoBusqueda;

        private bool _listaVacia = false;
        public bool ListaVacia { get => _listaVacia; set => SetValue(ref _listaVacia, value); }
        private bool _cargandoLista = false;
        public bool CargandoLista { get => _cargandoLista; set => SetValue(ref _cargandoLista, value); }
        private bool _RecargandoLista;
        public bool RecargandoLista { get => _RecargandoLista; set => SetValue(ref _RecargandoLista, value); }
        private bool _CargandoMasLista;
        public bool CargandoMasLista { get => _CargandoMasLista; set => SetValue(ref _CargandoMasLista, value); }
        private ObservableCollection<TipoHora> _lista;
        public ObservableCollection<TipoHora> Lista { get => _lista; set => SetValue(ref _lista, value); }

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
            // Only exceptions that escape CargarLista's own catch arrive here. They are logged per
            // faulted subtask, and the popup is closed after a generic alert.
            var tasks = new[]
            {
                CargarLista(),
            }.ToList();
            try
            {
                await Task.WhenAll(tasks);
            }
            catch (Exception ex)
            {
                Log.e("Error al cargar los datos de la página", ex);
                foreach (var task in tasks.Where(t => t.IsFaulted))
                {
                    Log.e("Error en la subtarea", task.Exception);
                }
                await UtilidadesDialogos.AlertaAsync(Traductor.Traducir("general.errorInterno"));
                await MainThread.InvokeOnMainThreadAsync(() => BasePopup.PopPopup());
            }
        }

        public ICommand CommandSelectedItemLista => new Command<TipoHora>(SeleccionarElemento);

        public ICommand CommandCerrarSelector => new Command(CerrarSelector);

        private void SeleccionarElemento(TipoHora tipoHora)
        {
            // The callback runs before closing, so it fires even if CerrarSelector then skips the
            // close because DisableClick returned false.
            this.TipoHoraSeleccionada.Invoke(tipoHora);

            CerrarSelector();
        }

        private void CerrarSelector()
        {
            if (DisableClick())
            {
                try
                {
                    BasePopup.PopPopup();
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

        public IAsyncCommand CommandCargarLista => new AsyncCommand(async () => await CargarLista());

        public IAsyncCommand CommandRecargarLista => new AsyncCommand(async () => await CargarLista(true));

        private async Task CargarLista(bool recargar = false)
        {
            var servicioTipoHora = new ServicioTipoHora();

            // Lista is nulled and ListaVacia cleared first, so during a reload the bound list
            // shows no stale rows. A fresh load then installs an empty collection.
            Lista = null;
            ListaVacia = false;
            if (recargar)
            {
                RecargandoLista = true;
            }
            else
            {
                Lista = new ObservableCollection<TipoHora>();
                TextoBusquedaActual = string.IsNullOrWhiteSpace(TextoBusqueda) ? null : TextoBusqueda;
                CargandoLista = true;
            }
            try
            {
                Pagina = 0;
                // Page 0 is fetched with the frozen search text. The result replaces Lista as a
                // new collection rather than being added to the existing one.
                var tipos_hora = await servicioTipoHora.ObtenerListaHoras(Pagina, NumeroElementosPorPagina, TextoBusquedaActual);
                if (tipos_hora != null)
                {
                    Lista = new ObservableCollection<TipoHora>(tipos_hora);
                }
            }
            catch (Exception ex)
            {
                TratarExcepcion(ex, "Error al cargar la lista de tipos de hora.");
            }
            CargandoLista = RecargandoLista = false;
            // If the call throws or returns null after a reload, Lista stays null and ListaVacia
            // becomes true.
            ListaVacia = Lista == null || Lista.Count < 1;
        }

        public IAsyncCommand CommandCargarMasLista => new AsyncCommand(CargarMasLista);
        private async Task CargarMasLista()
        {
            var servicio = new ServicioTipoHora();
            // More items are requested only when at least 50 are showing. This reads Lista.Count,
            // so Lista must be non-null when this command runs.
            if (Lista.Count >= NumeroElementosPorPagina)
            {
                CargandoLista = true;
                try
                {
                    var lista = await servicio.ObtenerListaHoras(Pagina + 1, NumeroElementosPorPagina, TextoBusquedaActual);
                    if (lista != null && lista.Count > 0)
                    {
                        Pagina++;
                        foreach (var th in lista)
                        {
                            // Each item is queued on the main thread separately, and the foreach
                            // variable is fresh per iteration, so every lambda adds its own item.
                            // The items may land after CargandoLista has already been set to
                            // false.
                            MainThread.BeginInvokeOnMainThread(() => {
                                Lista.Add(th);
                            });
                        }
                    }
                }
                catch (Exception ex)
                {
                    TratarExcepcion(ex, "Error al cargar la lista de tipos de hora.");
                }
                CargandoLista = false;
            }
        }

        public ICommand CommandBorrarTextoBusqueda => new Command(BorrarTextoBusqueda);
        private void BorrarTextoBusqueda()
        {
            // Clears the text only; no reload follows.
            TextoBusqueda = null;
        }

    }
}
