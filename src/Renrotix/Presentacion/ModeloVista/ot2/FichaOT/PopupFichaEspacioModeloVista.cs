/*
 * Backs a popup that shows one Espacio's details and offers two shortcuts that open a work-order
 * list filtered to that Espacio. The constructor stores the Espacio and starts LoadDataAsync
 * without awaiting it; that load copies a translated title and the Espacio's fields into bindable
 * properties. Each shortcut starts from the top of the main page's navigation stack and recurses
 * through the page tree: a flyout is followed into its detail, a NavigationPage into its current
 * page, the main page pushes the list view, and any other page is popped. Once a page bound to the
 * matching list view model is reached, the popup is closed, a copy of the saved filters gets the
 * Espacio's id and reference, and the list reloads.
 */
using System.Windows.Input;
using RenleZa.Nucleo;
using RenleZa.Nucleo.Elementos;
using RenleZa.Nucleo.Modelo;
using RenleZa.Nucleo.Utilidades;
using RenleZa.Recursos.Diccionario;
using RenleZa.Presentacion.Controles;
using RenleZa.Presentacion.Vista.Elemento;

namespace RenleZa.Presentacion.ModeloVista.ot2.FichaOT
{
    public class PopupFichaEspacioModeloVista : BaseModeloVista
    {
        #region Campos
        /// <summary>
        /// Set once by the constructor; CargarEspacio reads it for display and
        /// RellenerFiltroInformacionEspacio reads it for filter values.
        /// </summary>
        private Espacio Espacio;
        private string _Titulo;
        private long? _Id;
        private string _Referencia;
        private string _Nombre;
        private string _NombreIdentificadorEspacio;
        /// <summary>
        /// Bound like the other properties but never assigned in this class, so it stays false
        /// unless set from outside.
        /// </summary>
        private bool _PendienteSinc;
        #endregion

        #region Atributos

        public string Titulo
        {
            get { return _Titulo; }
            set { SetValue(ref _Titulo, value); }
        }

        public long? Id
        {
            get { return _Id; }
            set { SetValue(ref _Id, value); }
        }

        public string Referencia
        {
            get { return _Referencia; }
            set { SetValue(ref _Referencia, value); }
        }

        public string Nombre
        {
            get { return _Nombre; }
            set { SetValue(ref _Nombre, value); }
        }

        public string NombreIdentificadorEspacio
        {
            get { return _NombreIdentificadorEspacio; }
            set { SetValue(ref _NombreIdentificadorEspacio, value); }
        }

        public bool PendienteSinc
        {
            get { return _PendienteSinc; }
            set { SetValue(ref _PendienteSinc, value); }
        }
        #endregion

        #region Comandos
        /// <summary>
        /// Each read of these properties builds a new command object around the private method.
        /// </summary>
        public ICommand CommandCancelar
        {
            get { return new Command(Cancelar); }
        }
        public IAsyncCommand CommandInformarFiltroBuscarOts
        {
            get { return new AsyncCommand(InformarFiltroBuscarOts); }
        }
        public IAsyncCommand CommandInformarFiltroMisOts
        {
            get { return new AsyncCommand(InformarFiltroMisOts); }
        }
        #endregion

        #region Constructores

        public PopupFichaEspacioModeloVista(Espacio espacio)
        {
            this.Espacio = espacio;
            // The returned task is discarded, so the constructor returns before the properties are
            // filled, and an exception from the load is not observed here.
            _ = LoadDataAsync();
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

        /// <summary>
        /// Runs the base load first, so CargarEspacio only fills the properties after it completes.
        /// </summary>
        public override async Task LoadDataAsync()
        {
            await base.LoadDataAsync();

            CargarEspacio();
        }
        #endregion

        private void Cancelar()
        {
            // When DisableClick returns false the tap is ignored; otherwise the finally block
            // re-enables clicks whether or not closing the popup threw.
            if (DisableClick())
            {
                try
                {
                    BasePopup.PopPopup();
                }
                catch (Exception ex)
                {
                    Log.e("Error al cerrar PopupFichaEspacioModeloVista.", ex);
                    UtilidadesDialogos.Toast(Traductor.Traducir("general.errorInterno"));
                }
                finally
                {
                    EnableClick();
                }
            }
        }

        #region Metodos

        /// <summary>
        /// Carga los datos enviados por parametros.
        /// </summary>
        private void CargarEspacio()
        {
            // The title is set even with a null Espacio; the other properties then keep their
            // defaults (null).
            Titulo = Traductor.Traducir("popupFichaEspacio.titulo");
            if (Espacio != null)
            {
                Id = Espacio.Id;
                Nombre = Espacio.Nombre;
                Referencia = Espacio.Referencia;
                NombreIdentificadorEspacio = Espacio.NombreIdentificador;
            }
        }

        /// <summary>Cierra el popup.</summary>
        private void CerrarPopup()
        {
            // Same guarded close as Cancelar, but called from the navigation walk just before the
            // filters are applied.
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

        private async Task InformarFiltroMisOts()
        {
            // The top page may itself be a FlyoutPage or NavigationPage; NavegarFiltroMisOts
            // unwraps it.
            var paginaActual = Application.Current.MainPage.Navigation.NavigationStack.LastOrDefault();
            await NavegarFiltroMisOts(paginaActual);
        }

        /// <summary>
        /// Example: with stack [main, detail page], the detail page is neither a list nor the main
        /// page, so it is popped; the new top is bound to PaginaPrincipalModeloVista, so
        /// MisOTsVista is pushed, and the next call lands on its view model in the first branch.
        /// </summary>
        private async Task NavegarFiltroMisOts(Page page)
        {
            //Comprobar si es una página con lista de OTS y rellenar los filtros si se puede.
            if (page?.BindingContext is MisOTsModeloVista misOtsMv)
            {
                // The popup is closed before the list is filtered and reloaded.
                CerrarPopup();
                // Works on a copy, so adding the Espacio keys does not change the saved
                // Ajustes.FiltrosMisOTs dictionary.
                var listaFiltros = new Dictionary<string, object>(Ajustes.FiltrosMisOTs);
                RellenerFiltroInformacionEspacio(listaFiltros);

                misOtsMv.Filtros = listaFiltros;
                // After RellenerFiltroInformacionEspacio the copy holds at least two keys, so the
                // count test always passes and the alert depends on filtrosPorDefecto alone.
                misOtsMv.MostrarFiltroAlerta = listaFiltros.Count > 0 && !PopupFiltrosModeloVista.filtrosPorDefecto(listaFiltros, false);
                // The reload task is handed to CheckFire together with the list view model's
                // VistaCancellationToken.
                await misOtsMv.LoadDataAsync().CheckFire(misOtsMv.VistaCancellationToken);
            }
            //Si no es una página con lista de OTS, navegar a través de las páginas abiertas
            else
            {
                if (page is FlyoutPage flyOutPage)
                {
                    await NavegarFiltroMisOts(flyOutPage.Detail);
                }
                else if (page is NavigationPage navPage)
                {
                    // Only the current page is visited; the walk from there pops or pushes pages
                    // until a list page is reached.
                    await NavegarFiltroMisOts(navPage.CurrentPage);
                }
                //Navegar a pagina principal y buscar pagina destino o presionar back
                else
                {
                    // From the main page the list view is pushed and the walk resumes at the new
                    // top; from any other page one page is popped and the walk resumes at whatever
                    // is then on top.
                    if (page.BindingContext is PaginaPrincipalModeloVista)
                    {
                        await Application.Current.MainPage.Navigation.PushAsync(new Vista.ot2.MisOTsVista());
                        page = Application.Current.MainPage.Navigation.NavigationStack.LastOrDefault();
                        await NavegarFiltroMisOts(page);
                    }
                    else
                    {
                        await Application.Current.MainPage.Navigation.PopAsync();
                        page = Application.Current.MainPage.Navigation.NavigationStack.LastOrDefault();
                        await NavegarFiltroMisOts(page);
                    }
                }
            }
        }

        private async Task InformarFiltroBuscarOts()
        {
            // Unlike the Mis OTs shortcut, this one needs a server connection; without one only an
            // alert is shown and nothing is navigated or closed.
            if (await UtilidadesServicioWeb.HayConexionServidor())
            {
                var paginaActual = Application.Current.MainPage.Navigation.NavigationStack.LastOrDefault();
                await NavegarFiltroBuscarOts(paginaActual);
            }
            else
            {
                await UtilidadesDialogos.AlertaAsync(Traductor.Traducir("popupFichaEspacio.error.listaOtsSinConexion"));
            }
        }

        private async Task NavegarFiltroBuscarOts(Page page)
        {
            //Comprobar si es una página con lista de OTS y rellenar los filtros si se puede.
            if (page?.BindingContext is ListaOTsModeloVista listaOTsMv)
            {
                CerrarPopup();
                // Same steps as the Mis OTs branch, but with the ListaOTs saved filters and a
                // ListaOTsModeloVista target.
                var listaFiltros = new Dictionary<string, object>(Ajustes.FiltrosListaOTs);
                RellenerFiltroInformacionEspacio(listaFiltros);

                listaOTsMv.Filtros = listaFiltros;
                listaOTsMv.MostrarFiltroAlerta = listaFiltros.Count > 0 && !PopupFiltrosModeloVista.filtrosPorDefecto(listaFiltros, false);
                await listaOTsMv.LoadDataAsync().CheckFire(listaOTsMv.VistaCancellationToken);
            }
            //Si no es una página con lista de OTS, navegar a través de las páginas abiertas
            else
            {
                if (page is FlyoutPage flyOutPage)
                {
                    await NavegarFiltroBuscarOts(flyOutPage.Detail);
                }
                else if (page is NavigationPage navPage)
                {
                    // As in the Mis OTs walk, only the current page of the NavigationPage is
                    // followed.
                    await NavegarFiltroBuscarOts(navPage.CurrentPage);
                }
                //Navegar a pagina principal y buscar pagina destino o presionar back
                else
                {
                    if (page.BindingContext is PaginaPrincipalModeloVista)
                    {
                        // Pushes ListaOTsVista, whose bound view model is expected to match the
                        // first branch on the next call.
                        await Application.Current.MainPage.Navigation.PushAsync(new Vista.ot2.ListaOTsVista());
                        page = Application.Current.MainPage.Navigation.NavigationStack.LastOrDefault();
                        await NavegarFiltroBuscarOts(page);
                    }
                    else
                    {
                        await Application.Current.MainPage.Navigation.PopAsync();
                        page = Application.Current.MainPage.Navigation.NavigationStack.LastOrDefault();
                        await NavegarFiltroBuscarOts(page);
                    }
                }
            }
        }

        /// <summary>
        /// Overwrites or adds each key, so the result always holds the Espacio's Id and Referencia
        /// whatever the saved filters held; e.g. {id_espacio_zona: 3, otro: x} with Espacio.Id 7
        /// becomes {id_espacio_zona: 7, otro: x, nombre_referencia_espacio_zona: Referencia}.
        /// </summary>
        private void RellenerFiltroInformacionEspacio(Dictionary<string, object> listaFiltros)
        {
            if (listaFiltros.ContainsKey("id_espacio_zona"))
            {
                listaFiltros["id_espacio_zona"] = Espacio.Id;
            }
            else
            {
                listaFiltros.Add("id_espacio_zona", Espacio.Id);
            }
            if (listaFiltros.ContainsKey("nombre_referencia_espacio_zona"))
            {
                listaFiltros["nombre_referencia_espacio_zona"] = Espacio.Referencia;
            }
            else
            {
                listaFiltros.Add("nombre_referencia_espacio_zona", Espacio.Referencia);
            }
        }
        #endregion
    }
}
