/*
 * Backs a popup that lists technicians (Operario rows) page by page, lets the user pick one and
 * hands it back through a callback. The constructor stores the callback, the technician already on
 * the record, an optional group filter and an optional work-order id. It then starts LoadDataAsync
 * without awaiting it, and that runs CargarLista. CargarLista reads page 0 from the server when it
 * is reachable, and otherwise from local storage on new enough versions. CargarMasLista appends
 * later pages, and Lista_CollectionChanged preselects the record's technician once rows arrive.
 * Tapping a row only toggles ActivarBotonAsignar; the callback runs when the assign command fires,
 * and then the popup closes.
 */
using RenleZa.Negocio.Servicio.ot2;
using RenleZa.Nucleo;
using RenleZa.Nucleo.Elementos;
using RenleZa.Nucleo.Modelo.ot2;
using RenleZa.Nucleo.Utilidades;
using RenleZa.Presentacion.Vista.Elemento;
using RenleZa.Recursos.Diccionario;
using Microsoft.Maui.ApplicationModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace RenleZa.Presentacion.ModeloVista.ot2.Elemento.ListaSelector
{
    public class ListaSelectorTecnicoModeloVista : BaseModeloVista
    {
        /// <summary>
        /// Key under which the group id is stored in Filtros. The same dictionary is passed to both
        /// the local query and the server query.
        /// </summary>
        public const string filtro_id_grupo_tecnicos = "id_grupo_tecnicos";
        public const string filtro_id_ot = "id_ot";

        /// <summary>
        /// Zero-based index of the last page appended. CargarLista resets it to 0, and
        /// CargarMasLista asks for Pagina + 1 but advances it only when that page returns rows.
        /// </summary>
        private int Pagina = 0;
        private readonly int NumeroElementosPorPagina = 50;
        /// <summary>
        /// Search text frozen when a fresh load starts, so reloads and further pages keep querying
        /// the same text even if TextoBusqueda is edited in the meantime. Blank or whitespace input
        /// is stored as null.
        /// </summary>
        private string TextoBusquedaActual;
        private readonly Action<Operario> TecnicoSeleccionadoAction;
        private Dictionary<string, object> _Filtros = new Dictionary<string, object>();
        /// <summary>
        /// Id of the technician already on the record. It is used to preselect that row and to keep
        /// the assign button off while that row is the one tapped.
        /// </summary>
        private long? IdTecnicoFicha;
        /// <summary>
        /// Work-order id that is passed only to the server query; the offline query does not
        /// receive it.
        /// </summary>
        private readonly long? IdOt;

        public ListaSelectorTecnicoModeloVista(Action<Operario> tecnicoSeleccionadoAction, long? idTecnicoFicha, long? idGrupoTecnicos, long? idOT)
        {
            this.TecnicoSeleccionadoAction = tecnicoSeleccionadoAction;
            this.IdTecnicoFicha = idTecnicoFicha;

            this._Filtros = new Dictionary<string, object>();

            if (idGrupoTecnicos.HasValue)
            {
                // The id is stored as its decimal text, so group 12 becomes the string "12".
                this._Filtros.Add(filtro_id_grupo_tecnicos, (string)idGrupoTecnicos.ToString());
            }
            if (idOT.HasValue)
            {
                this.IdOt = idOT;
            }

            // Not awaited, so the constructor returns before the first page arrives.
            LoadDataAsync();
        }

        private string _TextoBusqueda;
        public string TextoBusqueda
        {
            // Reads through ITextoBusqueda when it is set and falls back to the backing field
            // otherwise; the setter writes to both and raises the change notification.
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
        private ObservableCollectionFast<Operario> _lista;
        public ObservableCollectionFast<Operario> Lista { get => _lista; set => SetValue(ref _lista, value); }
        private Operario _TecnicoSeleccionado;
        public Operario TecnicoSeleccionado
        {
            get => _TecnicoSeleccionado;
            set => SetValue(ref _TecnicoSeleccionado, value);
        }
        private bool _ActivarBotonAsignar;
        public bool ActivarBotonAsignar
        {
            get => _ActivarBotonAsignar;
            set => SetValue(ref _ActivarBotonAsignar, value);
        }

        public Dictionary<string, object> Filtros { get => _Filtros; set => SetValue(ref _Filtros, value); }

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
            // The load is wrapped in a task list so that each faulted subtask can be logged. Only
            // exceptions that escape CargarLista's own catch reach this handler, which shows a
            // generic alert and closes the popup on the main thread.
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

        /// <summary>
        /// Each read of these expression-bodied command properties builds a new Command instance.
        /// </summary>
        public ICommand CommandSelectedItemLista => new Command<Operario>(SeleccionarElemento);

        public ICommand CommandAsignarTecnicoSeleccionado => new Command(AsignarTecnicoSeleccionado);

        public ICommand CommandCerrarSelector => new Command(CerrarSelector);

        private void SeleccionarElemento(Operario operario)
        {
            // Turns the assign button on only when the tapped row's Id does not equal
            // IdTecnicoFicha. When the record has no technician, any row with an Id turns it on.
            // This method does not set TecnicoSeleccionado itself.
            this.ActivarBotonAsignar = !this.IdTecnicoFicha.Equals(operario?.Id);
        }

        private void AsignarTecnicoSeleccionado()
        {
            // Passes the current TecnicoSeleccionado property to the callback, not the argument of
            // the last tap, and then closes the popup.
            this.TecnicoSeleccionadoAction.Invoke(this.TecnicoSeleccionado);
            CerrarSelector();
        }

        private void CerrarSelector()
        {
            // Closing runs only when DisableClick returns true. The finally block calls
            // EnableClick even when PopPopup throws, and that failure is logged and shown as a
            // toast.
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

        /// <summary>
        /// A reload keeps the current collection and the frozen search text, and replaces the rows
        /// in place.
        /// </summary>
        public IAsyncCommand CommandRecargarLista => new AsyncCommand(async () => await CargarLista(true));
        
        private async Task CargarLista(bool recargar = false)
        {
            var servicio = new ServicioOperario();
            List<Operario> lista = null;
            // A fresh load swaps in an empty collection first, so the previous rows vanish at
            // once, and it re-freezes the search text; a reload only raises RecargandoLista.
            if (recargar)
            {
                RecargandoLista = true;
            }
            else
            {
                Lista = new ObservableCollectionFast<Operario>();
                TextoBusquedaActual = string.IsNullOrWhiteSpace(TextoBusqueda) ? null : TextoBusqueda;
                CargandoLista = true;
            }
            try
            {
                // Both paths restart from page 0, so a following CargarMasLista asks for page 1.
                Pagina = 0;
                if (!await UtilidadesServicioWeb.HayConexionServidor())
                {
                    // When offline, the list is read from local storage only if the app version is
                    // at least Constantes.VERSION_RENROTIX_12_6. Otherwise an alert is shown and
                    // lista stays null.
                    if (UtilidadesSeguridad.ComprobarVersionRenrotixMayorIgual(Ajustes.VersionRenrotix, Constantes.VERSION_RENROTIX_12_6))
                    {
                        lista = await servicio.ObtenerPaginaOperariosLocal(Pagina, NumeroElementosPorPagina, TextoBusquedaActual, this.Filtros);
                    }
                    else
                    {
                        UtilidadesDialogos.Alerta(Traductor.Traducir("alerta.conexionNecesariaListaTecnicos"), Traductor.Traducir("tituloAlerta.conexionNecesariaListaTecnicos"));
                    }
                }
                else
                {
                    lista = await servicio.ObtenerPaginaOperariosServidor(Pagina, NumeroElementosPorPagina, TextoBusquedaActual, this.Filtros, this.IdOt);
                }

                // Subscribes before the rows are added, so the first page already preselects the
                // record's technician. Each call subscribes again, so a reload adds one more
                // handler to the same collection.
                Lista.CollectionChanged += Lista_CollectionChanged;

                // A null result leaves the existing rows untouched, so a reload that gets nothing
                // keeps the old list. Clear runs only on reload, because a fresh load already
                // holds an empty collection.
                if (lista != null)
                {
                    if (recargar)
                    {
                        Lista.Clear();
                    }
                    Lista.AddRange(lista);
                }

            }
            catch (Exception ex)
            {
                TratarExcepcion(ex, "Error al cargar la lista de operarios.");
            }
            // The flags are reset after the catch block. Because the catch swallows the exception,
            // they are also cleared when loading fails. ListaVacia ends true when no row was
            // loaded, for example after an offline load on an older version.
            CargandoLista = RecargandoLista = false;
            ListaVacia = Lista == null || Lista.Count < 1;
        }

        public IAsyncCommand CommandCargarMasLista => new AsyncCommand(CargarMasLista);
        private async Task CargarMasLista()
        {
            var servicio = new ServicioOperario();
            // Further pages are requested only when at least 50 rows are showing, so with 30 rows
            // nothing happens. The check counts all rows, so after 50 + 10 rows the next call
            // still requests page 2.
            if (Lista.Count >= NumeroElementosPorPagina)
            {
                List<Operario> lista = null;
                CargandoLista = true;
                try
                {
                    if (!await UtilidadesServicioWeb.HayConexionServidor())
                    {
                        if (UtilidadesSeguridad.ComprobarVersionRenrotixMayorIgual(Ajustes.VersionRenrotix, Constantes.VERSION_RENROTIX_12_6))
                        {
                            lista = await servicio.ObtenerPaginaOperariosLocal(Pagina + 1, NumeroElementosPorPagina, TextoBusquedaActual, this.Filtros);
                        }
                        else
                        {
                            // When offline on an older version, this path shows a toast rather
                            // than the alert used for the first page.
                            UtilidadesDialogos.Toast(Traductor.Traducir("alerta.conexionNecesariaListaTecnicos"));
                        }
                    }
                    else
                    {
                        lista = await servicio.ObtenerPaginaOperariosServidor(Pagina + 1, NumeroElementosPorPagina, TextoBusquedaActual, this.Filtros, this.IdOt);
                    }
                    // Pagina advances only when rows come back, so an empty page is requested
                    // again on the next call.
                    if (lista != null && lista.Count > 0)
                    {
                        Pagina++;
                        Lista.AddRange(lista);
                    }
                }
                catch (Exception ex)
                {
                    TratarExcepcion(ex, "Error al cargar la lista de operarios.");
                }
                CargandoLista = false;
            }
        }

        private void Lista_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // This local variable shadows the Lista property. If the sender is not an
            // ObservableCollection<Operario>, the cast yields null and the handler does nothing.
            var Lista = sender as ObservableCollection<Operario>;

            // Acts only while no technician is chosen and the record has one. The scan is queued
            // on the main thread and picks the first row whose Id equals IdTecnicoFicha, so a
            // later page can still supply the match.
            if (Lista != null && Lista.Count > 0 && this.TecnicoSeleccionado == null && this.IdTecnicoFicha.HasValue)
            {
                MainThread.BeginInvokeOnMainThread(() => {
                    foreach (var row in Lista)
                    {
                        if (row.Id.Equals(this.IdTecnicoFicha))
                        {
                            this.TecnicoSeleccionado = row;
                            break;
                        }
                    }
                });
            }

        }

        public ICommand CommandBorrarTextoBusqueda => new Command(BorrarTextoBusqueda);
        
        private void BorrarTextoBusqueda()
        {
            // Clears the text only; the list is not reloaded here.
            TextoBusqueda = null;
        }

    }
}
