/*
 * Backs a popup that shows one Zona's details and offers two shortcuts that open a work-order list
 * filtered to that Zona. The constructor stores the Zona and starts LoadDataAsync without awaiting
 * it; that load copies a translated title and the Zona's fields into bindable properties. Each
 * shortcut starts from the top of the main page's navigation stack and recurses through the page
 * tree: a flyout is followed into its detail, a NavigationPage is searched for a stacked list page
 * before falling back to its current page, the main page pushes the list view, and any other page
 * is popped. At a page bound to the matching list view model, the popup is closed, a copy of the
 * saved filters gets the Zona's id and reference, and the list reloads.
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
    public class PopupFichaZonaModeloVista : BaseModeloVista
    {
        #region Campos
        /// <summary>
        /// Set once by the constructor; CargarZona reads it for display and
        /// RellenerFiltroInformacionZona reads it for filter values.
        /// </summary>
        private Zona Zona;
        private string _Titulo;
        private long? _Id;
        private string _Referencia;
        private string _Nombre;
        private string _NombreIdentificadorZona;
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

        public string NombreIdentificadorZona
        {
            get { return _NombreIdentificadorZona; }
            set { SetValue(ref _NombreIdentificadorZona, value); }
        }

        /// <summary>
        /// Bound like the other properties but never assigned in this class, so it stays false
        /// unless set from outside.
        /// </summary>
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

        public PopupFichaZonaModeloVista(Zona zona)
        {
            this.Zona = zona;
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
        /// Runs the base load first, so CargarZona only fills the properties after it completes.
        /// </summary>
        public override async Task LoadDataAsync()
        {
            await base.LoadDataAsync();

            CargarZona();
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
        private void CargarZona()
        {
            // The title is set even with a null Zona; the other properties then keep their
            // defaults (null).
            Titulo = Traductor.Traducir("popupFichaZona.titulo");
            if (Zona != null)
            {
                Id = Zona.Id;
                Nombre = Zona.Nombre;
                Referencia = Zona.Referencia;
                NombreIdentificadorZona = Zona.NombreIdentificador;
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
                // Works on a copy, so adding the Zona keys does not change the saved
                // Ajustes.FiltrosMisOTs dictionary.
                var listaFiltros = new Dictionary<string, object>(Ajustes.FiltrosMisOTs);
                RellenerFiltroInformacionZona(listaFiltros);

                misOtsMv.Filtros = listaFiltros;
                // After RellenerFiltroInformacionZona the copy holds at least two keys, so the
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
                    // Uses the first stacked list page, otherwise continues from the page on top.
                    Page paginaDestino = navPage.CurrentPage;
                    // The stack is read from its root upward, so with several MisOTs pages the
                    // lowest wins; that page is then filtered and reloaded in place without being
                    // brought to the top. With stack [main, MisOTs, detail], MisOTs is picked and
                    // nothing is popped.
                    foreach (Page paginaEnCola in navPage.Navigation.NavigationStack)
                    {
                        if (paginaEnCola?.BindingContext is MisOTsModeloVista)
                        {
                            paginaDestino = paginaEnCola;
                            break;
                        }
                    }
                    await NavegarFiltroMisOts(paginaDestino);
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
                RellenerFiltroInformacionZona(listaFiltros);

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
                    Page paginaDestino = navPage.CurrentPage;
                    // Picks the lowest stacked ListaOTs page, which is filtered in place; the
                    // current page is used only when the stack holds none.
                    foreach (Page paginaEnCola in navPage.Navigation.NavigationStack)
                    {
                        if (paginaEnCola?.BindingContext is ListaOTsModeloVista)
                        {
                            paginaDestino = paginaEnCola;
                            break;
                        }
                    }
                    await NavegarFiltroBuscarOts(paginaDestino);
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
        /// Overwrites or adds each key, so the result always holds the Zona's Id and Referencia
        /// whatever the saved filters held; e.g. {id_zona: 3, otro: x} with Zona.Id 9 becomes
        /// {id_zona: 9, otro: x, nombre_referencia_zona: Referencia}. These keys differ from the
        /// Espacio keys, so an Espacio filter in the saved set is kept alongside.
        /// </summary>
        private void RellenerFiltroInformacionZona(Dictionary<string, object> listaFiltros)
        {
            if (listaFiltros.ContainsKey("id_zona"))
            {
                listaFiltros["id_zona"] = Zona.Id;
            }
            else
            {
                listaFiltros.Add("id_zona", Zona.Id);
            }
            if (listaFiltros.ContainsKey("nombre_referencia_zona"))
            {
                listaFiltros["nombre_referencia_zona"] = Zona.Referencia;
            }
            else
            {
                listaFiltros.Add("nombre_referencia_zona", Zona.Referencia);
            }
        }
        #endregion
    }
}
