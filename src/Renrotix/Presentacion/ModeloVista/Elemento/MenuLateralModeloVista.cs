/*
 * Drives the side menu of a flyout page. It loads the header image from cache and, when the server
 * is reachable, refreshes it from the server; it then builds the list of entries without duplicate
 * Ids and dispatches a tapped entry according to its runtime type. Entries come from static
 * properties that build a new object on each read. The Id decides identity and the special case:
 * Id 2 logs out. Subclasses can override ObtenerListaElementosMenuLateral to change the entries.
 * Logging out asks for confirmation when unsynced local OTs exist, then ends the session, clears
 * preferences, turns off push notifications and puts a new login view on the navigation stack.
 */
using Renrotix.Nucleo;
using Renrotix.Nucleo.Componentes;
using Renrotix.Nucleo.Elementos;
using Renrotix.Nucleo.Modelo;
using Renrotix.Nucleo.Utilidades;
using Renrotix.Negocio.Servicio;
using Renrotix.Negocio.Servicio.ot2;
using Renrotix.Presentacion.Vista;
using Renrotix.Presentacion.Vista.Elemento;
using Renrotix.Presentacion.Vista.ot2;
using Renrotix.Recursos.Diccionario;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Graphics;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace Renrotix.Presentacion.ModeloVista.Elemento
{
    public class MenuLateralModeloVista : BaseModeloVista
    {
        private bool _MostrarPoweredBy;
        public bool MostrarPoweredBy
        {
            get { return _MostrarPoweredBy; }
            set { SetValue(ref _MostrarPoweredBy, value); }
        }

        private ImageSource _ImagenMenuLateral;
        public ImageSource ImagenMenuLateral
        {
            get { return _ImagenMenuLateral; }
            set { SetValue(ref _ImagenMenuLateral, value); }
        }
        private ObservableCollection<ElementoMenuLateral> _elementosMenuLateral;
        public ObservableCollection<ElementoMenuLateral> ElementosMenuLateral
        {
            get => _elementosMenuLateral;
            set => SetValue(ref _elementosMenuLateral, value);
        }

        /// <summary>
        /// Id of the last tapped entry; it is set on each selection.
        /// </summary>
        protected long UltimoElementoSeleccionado;
        protected readonly FlyoutPage FlyoutPage;
        /// <summary>
        /// Resolved on each access, so after logout rearranges pages it still points at the
        /// application's current main page.
        /// </summary>
        protected Page PaginaRaiz => Application.Current.MainPage;

        /// <summary>
        /// The Id is what deduplication and dispatch rely on; the icon and text values are resource
        /// keys resolved elsewhere.
        /// </summary>
        public static ElementoMenuLateralUrl Contacto => new ElementoMenuLateralUrl(0, "icono_persona_circulo", "menuLateral.contacto", "http://www.empresa.example/contacto");
        public static ElementoMenuLateralPagina AcercaDe => new ElementoMenuLateralPagina(1, "icono_informacion_circulo", "menuLateral.acercaDe", typeof(AcercaDeVista), true);
        /// <summary>
        /// Ajustes.NombreUsuario is read each time this property is evaluated, which happens when
        /// the menu list is built.
        /// </summary>
        public static ElementoMenuLateralPagina CambiarPassword => new ElementoMenuLateralPagina(4, "icono_candado_flecha_circulo", "menuLateral.cambiarPassword", typeof(CambiarPasswordVista), true, Ajustes.NombreUsuario, false);
        public static ElementoMenuLateralPagina RegistroLog => new ElementoMenuLateralPagina(3, "icono_archivo_engranaje", "menuLateral.registroLog", typeof(RegistroLogVista), true);
        public static ElementoMenuLateral Logout => new ElementoMenuLateral(2, "icono_logout_circulo", "menuLateral.cerrarSesion");
        public static ElementoMenuLateral Preferencias => new ElementoMenuLateralPagina(14, "icono_preferencias", "menuLateral.preferencias", typeof(PreferenciasVista), true);

        public MenuLateralModeloVista(FlyoutPage flyoutPage) : base()
        {
            FlyoutPage = flyoutPage;
        }

        public ICommand CommandElementoMenuLateralSeleccionado => new Command<ElementoMenuLateral>(ElementoMenuLateralSeleccionado);

        public async Task CargarDatosMenuLateral()
        {
            var modeloDocumento = new ServicioDocumento();
            try {
                // The cached image and the menu list are prepared concurrently, with
                // CrearMenuLateral run on the thread pool.
                await Task.WhenAll(new List<Task>()
                {
                    modeloDocumento.CargarImagenCache(
                        () => Ajustes.IdImagenMenuLateral,
                        () => ImagenMenuLateral,
                        (imagen) => ImagenMenuLateral = imagen,
                        "imagen_renrotix_systems_rectangular_sin_letras"
                    ),
                    Task.Run(() => CrearMenuLateral())
                }.ToList());
                // The server image is refreshed only when the connection check passes; the check
                // receives the view's cancellation token.
                if (await UtilidadesServicioWeb.HayConexionServidor().CheckFire(VistaCancellationToken)) {
                    await Task.WhenAll(new List<Task>()
                    {
                        modeloDocumento.CargarImagenCacheServidor(
                            Constantes.NOMBRE_CONSTANTE_IMAGEN_MENU_LATERAL,
                            () => Ajustes.IdImagenMenuLateral,
                            (valorConsante) => Ajustes.IdImagenMenuLateral = valorConsante,
                            () => ImagenMenuLateral,
                            (imagen) => ImagenMenuLateral = imagen,
                            "imagen_renrotix_systems_rectangular_sin_letras"
                        )
                    }.ToList());
                }
                // True only when a stored image id exists in settings after both loads.
                MostrarPoweredBy = Ajustes.IdImagenMenuLateral != null;
            }
            catch (Exception e) {
                // Failures are only logged, so the image or the menu may stay partially loaded.
                Log.e("Error al cargar el menu lateral.", e.Message);
            }
        }

        public virtual List<ElementoMenuLateral> ObtenerListaElementosMenuLateral()
        {
            // Insertion order is display order, and Logout is always added last.
            var elementos = new List<ElementoMenuLateral>();

            elementos.Add(Contacto);
            elementos.Add(AcercaDe);
            elementos.Add(Preferencias);
            // Password change needs a Renrotix version of at least 12.6.2 and a GestorLogin value
            // of 1.
            if (UtilidadesSeguridad.ComprobarVersionRenrotixMayorIgual(Ajustes.VersionRenrotix, Constantes.VERSION_RENROTIX_12_6_2)) {
                if (Ajustes.GestorLogin.Equals(1)) {
                    elementos.Add(CambiarPassword);
                }
            }
            // The log view is offered only when the local database is enabled.
            if (Ajustes.BDActivada) {
                elementos.Add(RegistroLog);
            }
            elementos.Add(Logout);

            return elementos;
        }

        private void CrearMenuLateral()
        {
            try
            {
                var listaElementosMenuLateral = ObtenerListaElementosMenuLateral();
                var pListaMenuLateralSinDuplicados = new ObservableCollection<ElementoMenuLateral>();
                if (listaElementosMenuLateral != null && listaElementosMenuLateral.Count > 0) {
                    foreach (var item in listaElementosMenuLateral) {
                        // The first occurrence of an Id wins: if an override adds another entry
                        // with Id 1 after AcercaDe, that entry is dropped.
                        if (!pListaMenuLateralSinDuplicados.Any(elemento => elemento.Id.Equals(item.Id))) {
                            pListaMenuLateralSinDuplicados.Add(item);
                        }
                    }
                }
                // The finished collection is assigned once, so the binding sees one replacement; a
                // null or empty source gives an empty menu.
                ElementosMenuLateral = pListaMenuLateralSinDuplicados;
            }
            catch (Exception e)
            {
                TratarExcepcion(e, "Error al descargar datos de Tablas.");
            }
        }

        public void ElementoMenuLateralSeleccionado(ElementoMenuLateral item)
        {
            // The guard is released as soon as the action starts, not when it ends, because the
            // action runs fire-and-forget with its errors handled by SafeFireAndForget.
            if (DisableClick())
            {
                UltimoElementoSeleccionado = item.Id;
                LanzarAccionElementoMenu(item).SafeFireAndForget();
                EnableClick();
            }
        }

        private async Task LanzarAccionElementoMenu(ElementoMenuLateral item)
        {
            if (item.Id == 2)
            {
                CerrarSesion();
            }
            else
            {
                await LanzarAccionElementoMenuNoEstandar(item);
            }
            // For logout this runs once CerrarSesion has started, since it is async void and not
            // awaited.
            FlyoutPage.IsPresented = false;
        }

        private async Task LanzarAccionElementoMenuNoEstandar(ElementoMenuLateral item)
        {
            // Dispatch goes by runtime type, so Preferencias takes the page branch even though its
            // property is typed as ElementoMenuLateral; a type matching no branch does nothing.
            if (item is ElementoMenuLateralUrl)
                await Launcher.OpenAsync(new Uri(((ElementoMenuLateralUrl)item).Url));
            else if (item is ElementoMenuLateralPagina) {
                var elemento = item as ElementoMenuLateralPagina;
                if (elemento.Pagina != null) {
                    // NavegarPagina pushes onto the main page's stack. Otherwise Detail is
                    // replaced with a new NavigationPage, unless that page type is already on top,
                    // which avoids rebuilding the current view.
                    if (elemento.NavegarPagina) {
                        var paginaInstancia = UtilidadesPresentacion.InstanciarPagina(elemento.Pagina, elemento.Parametros);
                        await PaginaRaiz.Navigation.PushAsync(paginaInstancia);
                    } else if (!UtilidadesPresentacion.PaginaEstaEnTop(elemento.Pagina, FlyoutPage.Detail)) {
                        FlyoutPage.Detail = new NavigationPage(UtilidadesPresentacion.InstanciarPagina(elemento.Pagina, elemento.Parametros));
                    }
                }
            }
            else if (item is ElementoMenuLateralPopup) {
                var popupInstancia = UtilidadesPresentacion.InstanciarPopup(((ElementoMenuLateralPopup)item).Pagina, ((ElementoMenuLateralPopup)item).Parametros);
                BasePopup.PushPopup(popupInstancia);
            }
            else if (item is ElementoMenuLateralAccion) {
                var elemento = item as ElementoMenuLateralAccion;
                // An action entry with no action set does nothing.
                elemento?.Accion?.Invoke();
            }
        }

        public async void CerrarSesion()
        {
            var cambiosPendientes = false;
            var servicioOT = new ServicioOT();
            cambiosPendientes = await servicioOT.ExistenOTsPendientesDeSincronizarLocal();

            // Defaults to true, so logout goes ahead without asking when nothing is pending.
            bool respuesta = true;
            if (cambiosPendientes)
            {
                respuesta = await UtilidadesDialogos.Pregunta(Traductor.Traducir("paginaPrincipal.cerrarSesion"), null);
            }

            // Equivalent to going ahead unless changes are pending and the user declined.
            if ((cambiosPendientes && respuesta) || !cambiosPendientes) {
                var servicioSesion = new ServicioSesion();
                if (servicioSesion.CerrarSesion()) {
                    // Runs only when ending the session succeeds; otherwise the user stays where
                    // they are.
                    UtilidadesGenerales.NulificarValores(typeof(Ajustes.Preferencias));
                    NotificacionesPush.DesactivarNotificaciones();
                    // A new LoginVista is inserted just below the current top page, then the stack
                    // is popped to its root without awaiting.
                    PaginaRaiz.Navigation.InsertPageBefore(new LoginVista(false), PaginaRaiz.Navigation.NavigationStack.LastOrDefault());
                    PaginaRaiz.Navigation.PopToRootAsync().SafeFireAndForget();
                }
            }
        }
    }
}
