using System.Collections.ObjectModel;
using System.Windows.Input;
using Microsoft.Maui.Controls;
using RenleZa.Nucleo.Elementos;
using RenleZa.Nucleo.Utilidades;
using RenleZa.Recursos.Diccionario;
using RenleZa.Presentacion.Vista.Elemento;
using Microsoft.Maui.ApplicationModel;
using RenleZa.Presentacion.Interfaz.ot2;
using RenleZa.Negocio.Servicio.ot2;

namespace RenleZa.Presentacion.ModeloVista.ot2.Elemento.ListaSelector
{
    /// <summary>
    /// View model for the pop-up that searches materials on the server, filtered by work order,
    /// materials already on it and currency, and returns the chosen InterfazMaterial.
    /// </summary>
    public class ListaSelectorMaterialesModeloVista : BaseModeloVista
    {
        // Nombre de los filtros
        public const string filtro_ids_materiales_ot = "ids_materiales_ot";
        /// <summary>
        /// Keys of the Filtros dictionary sent with every page request. Values are comma-joined
        /// strings.
        /// </summary>
        public const string filtro_id_ot = "id_ot";
        public const string filtro_codigo_divisa = "codigo_divisa";

        // Gestión de la información descargada del servidor
        int Pagina = 0;

        /// <summary>
        /// Page size, and the minimum Lista count before CargarMasLista requests another page.
        /// </summary>
        readonly int NumeroElementosPorPagina = 50;
        /// <summary>
        /// Search text captured at the last non-refresh load. Reloads and paging reuse it.
        /// </summary>
        string TextoBusquedaActual;

        readonly Action<InterfazMaterial> MaterialSeleccionado;

        readonly List<long?> IdsMaterialesOt;
        readonly long? IdOt;

        #region Propiedades
        string _TextoBusqueda;
        readonly Interfaz<string> ITextoBusqueda;

        public string TextoBusqueda
        {
            // ITextoBusqueda, when set, takes precedence over the field. The setter writes both.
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

        ObservableCollection<InterfazMaterial> _lista = null;
        public ObservableCollection<InterfazMaterial> Lista
        {
            get { return _lista; }
            set { SetValue(ref _lista, value); }
        }

        /// <summary>
        /// Replacing the whole dictionary through the setter starts a fresh first-page load in the
        /// background. Adding to it in place does not.
        /// </summary>
        Dictionary<string, object> _Filtros = [];
        public Dictionary<string, object> Filtros
        {
            get { return _Filtros; }
            set
            {
                SetValue(ref _Filtros, value);
                // Fire-and-forget: the caller is not held up, and the load may overlap one already
                // running.
                CargarLista().SafeFireAndForget(false);
            }
        }

        public ICommand CommandSelectedItemLista => new Command<InterfazMaterial>(SeleccionarElemento);

        public ICommand CommandCerrarSelector => new Command(CerrarSelector);

        public IAsyncCommand CommandCargarLista => new AsyncCommand(async () => await CargarLista());

        public ICommand CommandBorrarTextoBusqueda => new Command(BorrarTextoBusqueda);

        public IAsyncCommand CommandRecargarLista => new AsyncCommand(async () => await CargarLista(true));

        public IAsyncCommand CommandCargarMasLista => new AsyncCommand(CargarMasLista);
        #endregion Propiedades

        #region Constructores e inicializadores/destructores
        /// <summary>
        /// Overload with a currency filter. The other overload is the same without codigo_divisa.
        /// </summary>
        public ListaSelectorMaterialesModeloVista(
            Action<InterfazMaterial> materialSeleccionado,
            List<long?> idsMaterialesOt,
            long? idOt,
            string codigoDivisa
            )
        {
            MaterialSeleccionado = materialSeleccionado;
            // Filters go through the field and Add, not the Filtros setter, so building them does
            // not trigger an extra load on top of LoadDataAsync.
            IdsMaterialesOt = idsMaterialesOt;

            // Indico los filtros a usar en la consulta
            _Filtros = [];

            // A single id becomes its text form. For example, idOt 12 gives "12".
            if (idOt.HasValue)
                Filtros.Add(filtro_id_ot, string.Join(",", new object[] { idOt }));

            if (codigoDivisa != null)
                Filtros.Add(filtro_codigo_divisa, string.Join(",", [codigoDivisa]));

            // Ids are comma-joined, and null entries become empty slots. For example, [3, null, 7]
            // gives "3,,7", and an empty list gives "".
            if (idsMaterialesOt != null)
                Filtros.Add(filtro_ids_materiales_ot, string.Join(",", idsMaterialesOt));

            IdOt = idOt;
            // Not awaited. LoadDataAsync handles its own failure by alerting and closing the
            // pop-up.
            LoadDataAsync();
        }

        public ListaSelectorMaterialesModeloVista(
            Action<InterfazMaterial> materialSeleccionado,
            List<long?> idsMaterialesOt,
            long? idOt
            )
        {
            MaterialSeleccionado = materialSeleccionado;
            IdsMaterialesOt = idsMaterialesOt;

            // Indico los filtros a usar en la consulta
            _Filtros = [];

            if (idOt.HasValue)
                Filtros.Add(filtro_id_ot, string.Join(",", new object[] { idOt }));

            if (idsMaterialesOt != null)
                Filtros.Add(filtro_ids_materiales_ot, string.Join(",", idsMaterialesOt));


            IdOt = idOt;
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
                // Cargo la primera página de materiales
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
                    // CargarLista catches request errors itself, so only exceptions outside its
                    // try land here.
                    Log.e("Error en la subtarea", t.Exception);
                }

                // Muestro mensaje de error en la página
                await UtilidadesDialogos.AlertaAsync(Traductor.Traducir("general.errorInterno"));
                await MainThread.InvokeOnMainThreadAsync(() => BasePopup.PopPopup());
            }
        }
        #endregion Constructores e inicializadores/destructores

        #region Métodos privados
        void SeleccionarElemento(InterfazMaterial material)
        {
            // The selection is delivered before closing, even if the close is skipped by
            // DisableClick.
            MaterialSeleccionado(material);
            CerrarSelector();
        }

        void CerrarSelector()
        {
            // Blocks repeated closes from fast taps. EnableClick in finally always re-enables.
            if (DisableClick())
            {
                try
                {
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
        /// Método para cargar la lista de materiales.
        /// </summary>
        /// <returns>Tarea asíncrona.</returns>
        async Task CargarLista(bool recargar = false)
        {
            // Instancio el servicio para obtener los materiales
            var servicioMaterial = new ServicioMaterial();

            // Reinicio la lista de materiales y la variable que dice que la lista está vacía
            Lista = null;
            // Unlike the family picker, there is no connection check here. Offline failures
            // surface through TratarExcepcion.
            ListaVacia = false;

            // A refresh reuses the previous TextoBusquedaActual. Only a normal load reads the
            // search box, with blank stored as null.
            if (recargar)
            {
                RecargandoLista = true;
            }
            else
            {
                // Igualo la lista de materiales variable para que la vaya viendo el usuario desde la primera fila
                Lista = [];

                // Guardo el texto de búsqueda
                TextoBusquedaActual = string.IsNullOrWhiteSpace(TextoBusqueda) ? null : TextoBusqueda;

                // Igualo el booleano de cargando lista a verdadero
                CargandoLista = true;
            }

            // He descargando la página 0
            try
            {
                // A full load always restarts at page 0.
                Pagina = 0;

                var materialesEnPagina = await servicioMaterial.ObtenerPaginaMateriales(Pagina, NumeroElementosPorPagina, TextoBusquedaActual, Filtros);

                // Compruebo que venga una respuesta
                if (materialesEnPagina != null)
                {
                    // A null response leaves an empty list after a normal load, or null after a
                    // refresh. Either way ListaVacia ends true.
                    Lista = new ObservableCollection<InterfazMaterial>(materialesEnPagina);
                }
            }
            catch (Exception ex)
            {
                TratarExcepcion(ex, "Error al cargar la lista de materiales.");
            }

            // Igualo el booleano de cargando lista y el de recargando lista a falso
            CargandoLista = RecargandoLista = false;

            // Si es null o tiene menos de 1 material, muestro el mensaje de que la lista está vacía
            ListaVacia = Lista == null || Lista.Count < 1;
        }

        /// <summary>
        /// Comando para descargar más materiales.
        /// </summary>
        /// <returns></returns>
        async Task CargarMasLista()
        {
            // Instancio el servicio para obtener los materiales
            var servicioMaterial = new ServicioMaterial();

            // Compruebo que haya descargado página 0
            if (Lista.Count >= NumeroElementosPorPagina)
            {
                // Solo cargo más páginas si no tengo el texto de búsqueda
                if (TextoBusquedaActual == null || TextoBusquedaActual.Trim().Count() == 0)
                {
                    // Igualo el parámetro de comprobación de que está cargando los materiales a verdadero
                    CargandoLista = true;

                    // Descargo la siguiente página de materiales
                    try
                    {
                        // Pages past 0 are fetched only without search text, so a search shows at
                        // most the first 50 matches.
                        var materialesEnPagina = await servicioMaterial.ObtenerPaginaMateriales(Pagina + 1, NumeroElementosPorPagina, TextoBusquedaActual, Filtros);

                        // Si ha descargado más materiales
                        if (materialesEnPagina != null && materialesEnPagina.Count > 0)
                        {
                            // Añado los materiales
                            Pagina++;

                            // Pagina rises only on a non-empty page. For example, after 50 + 50
                            // items Pagina is 1 and the next request is page 2.
                            foreach (var mat in materialesEnPagina)
                            {
                                // Adds are queued to the UI thread one per item and may complete
                                // after CargandoLista turns false.
                                MainThread.BeginInvokeOnMainThread(() =>
                                {
                                    Lista.Add(mat);
                                });
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        TratarExcepcion(ex, "Error al cargar más la lista de materiales.");
                    }

                    // Igualo el parámetro de comprobación de que está cargando los materiales a falso
                    CargandoLista = false;
                }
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
