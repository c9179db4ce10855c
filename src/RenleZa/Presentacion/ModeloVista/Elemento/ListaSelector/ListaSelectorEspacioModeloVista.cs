/*
 * Backs a popup picker that lists Espacio items fetched from the server 50 at a time, with a
 * search filter, pull-to-refresh and load-more on scroll. CargarLista and CargarMasLista share the
 * page index and the filter snapshot, so CargarLista must run first (LoadDataAsync does this) to
 * reset both before more pages are appended. Choosing an item passes it to the callback given in
 * the constructor and then closes the popup.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using RenleZa.Negocio.Servicio;
using RenleZa.Nucleo.Elementos;
using RenleZa.Nucleo.Modelo;
using RenleZa.Nucleo.Utilidades;
using RenleZa.Presentacion.Vista.Elemento;
using RenleZa.Recursos.Diccionario;
using Microsoft.Maui.Controls;
using Task = System.Threading.Tasks.Task;

namespace RenleZa.Presentacion.ModeloVista.Elemento.ListaSelector
{
    public class ListaSelectorEspacioModeloVista : BaseModeloVista
    {
        /// <summary>
        /// Reads through ITextoBusqueda when it is set and otherwise from the backing field; the
        /// setter writes to both before raising the change.
        /// </summary>
        public string TextoBusqueda
        {
            get => ITextoBusqueda?.Get() ?? _TextoBusqueda;
            set { _TextoBusqueda = value; ITextoBusqueda?.Set(value); OnPropertyChanged(nameof(TextoBusqueda)); }
        }
        private string _TextoBusqueda;
        private readonly Interfaz<string> ITextoBusqueda;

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


        /// <summary>
        /// These command properties are expression-bodied, so each read creates a new command
        /// instance.
        /// </summary>
        public ICommand CommandSelectedItemLista => new Command<Espacio>(SeleccionarElemento);
        public ICommand CommandCerrarSelector => new Command(CerrarSelector);

        public IAsyncCommand CommandCargarLista => new AsyncCommand(async () => await CargarLista());

        public ICommand CommandBorrarTextoBusqueda => new Command(BorrarTextoBusqueda);

        public IAsyncCommand CommandRecargarLista { get => new AsyncCommand(async () => await CargarLista(recargar: true)); }

        public IAsyncCommand CommandCargarMasLista => new AsyncCommand(CargarMasLista);

        /// <summary>
        /// Pagina is the zero-based index of the last page loaded. TextoBusquedaActual is the
        /// filter captured on a fresh load, so later pages and refreshes keep using it even after
        /// the search box changes.
        /// </summary>
        private int Pagina = 0;
        private readonly int NumeroElementosPorPagina = 50;
        private string TextoBusquedaActual;
        private readonly Action<Espacio> EspacioSeleccionado;

        public ListaSelectorEspacioModeloVista(Action<Espacio> espacioSeleccionado)
        {
            EspacioSeleccionado = espacioSeleccionado;
        }

        /// <summary>
        /// CargarLista handles service errors itself through TratarExcepcion, so this catch only
        /// sees what escapes it. It then shows an alert and closes the popup on the main thread.
        /// </summary>
        public override async Task LoadDataAsync()
        {
            await base.LoadDataAsync();

            var tasks = new[] { CargarLista() };

            try
            {
                // Nos aseguramos de que todas las tareas se completen
                await Task.WhenAll(tasks.ToList());
            }
            catch (Exception ex)
            {
                Log.e("Error al cargar los datos de la página", ex);

                // Manejar errores individuales de cada tarea
                foreach (var task in tasks.Where(t => t.IsFaulted))
                {
                    Log.e("Error en la subtarea", task.Exception);
                }
                await UtilidadesDialogos.AlertaAsync(Traductor.Traducir("general.errorInterno"));
                await Device.InvokeOnMainThreadAsync(() => BasePopup.PopPopup());
            }
        }
        /// <summary>
        /// The callback runs before the popup closes, so the caller receives the item while the
        /// picker is still on screen.
        /// </summary>
        private void SeleccionarElemento(Espacio espacio)
        {
            EspacioSeleccionado(espacio);
            CerrarSelector();
        }

        private void CerrarSelector()
        {
            // DisableClick guards against double taps, and the finally block re-enables clicks
            // even when closing the popup throws.
            if (DisableClick())
            {
                try
                {
                    BasePopup.PopPopup();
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
        }

        /// <summary>
        /// A plain load snapshots the search text and shows CargandoLista; a reload (recargar)
        /// shows RecargandoLista and reuses the earlier snapshot. For example, load with "sala",
        /// change the box to "aula", then pull to refresh: the query still uses "sala".
        /// Whitespace-only text becomes null, meaning no filter.
        /// </summary>
        async Task CargarLista(bool recargar = false)
        {                
            ServicioEspacio modeloEspacio = new ServicioEspacio();
            // Lista is cleared before the connection check, so without a connection it stays null
            // and ListaVacia ends up true.
            Lista = null;
            ListaVacia = false;
            if (await UtilidadesServicioWeb.HayConexionServidor())
            {
                if (recargar)
                    RecargandoLista = true;
                else
                {
                    Lista = new ObservableCollection<Espacio>();
                    TextoBusquedaActual = string.IsNullOrWhiteSpace(TextoBusqueda) ? null : TextoBusqueda;
                    CargandoLista = true;
                }
                try
                {
                    // Resetting to page 0 lets CargarMasLista continue with page 1.
                    Pagina = 0;
                    var lista = await modeloEspacio.ObtenerPaginaEspaciosServidor(Pagina, NumeroElementosPorPagina, TextoBusquedaActual);
                    // A null result leaves Lista empty on a fresh load or null on a reload; the
                    // check at the end treats both as empty.
                    if (lista != null)
                        Lista = new ObservableCollection<Espacio>(lista);
                }
                catch (Exception ex)
                {
                    TratarExcepcion(ex, "Error al cargar la lista de espacios.");
                }
            }
            else
                UtilidadesDialogos.Toast(Traductor.Traducir("listaSelectorEspacio.error.consultaSinConexion"));
            // Both busy flags are cleared on every path, including no connection and a caught
            // error.
            CargandoLista = RecargandoLista = false;
            ListaVacia = Lista == null || Lista.Count < 1;
        }

        private async Task CargarMasLista()
        {
            ServicioEspacio modeloEspacio = new ServicioEspacio();
            // More pages are requested only once at least one full page is shown; a first page
            // shorter than 50 items means no more exist. Example: 50 items request page 1; if that
            // returns 20, Pagina becomes 1 with 70 items, and the next call requests page 2.
            if (Lista.Count >= NumeroElementosPorPagina)
            {
                CargandoLista = true;
                try
                {
                    var lista = await modeloEspacio.ObtenerPaginaEspaciosServidor(Pagina+1, NumeroElementosPorPagina, TextoBusquedaActual);
                    // Pagina advances only on a non-empty page, so an empty or failed page is
                    // requested again on the next call.
                    if(lista != null && lista.Count > 0)
                    {
                        Pagina++;
                        foreach (var item in lista)
                        {
                            // Each Add is posted to the main thread because the collection is
                            // bound to the UI.
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                Lista.Add(item);
                            });
                        }
                    }                    
                }
                catch (Exception ex)
                {
                    TratarExcepcion(ex, "Error al cargar la lista de espacios.");
                }
                CargandoLista = false;
            }
        }

        private void BorrarTextoBusqueda()
        {
            // Clears the text only; the list is not reloaded until a load command runs.
            TextoBusqueda = null;
        }
    }
}
