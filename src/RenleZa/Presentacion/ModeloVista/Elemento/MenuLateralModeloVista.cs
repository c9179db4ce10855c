/*
 * View model for the side flyout menu. It builds the menu entries, loads the menu image first from
 * the cache and then, when the server is reachable, from the server, and dispatches taps by entry
 * type: open a URL, push or swap a page, show a popup, run an action, or log out. It works on the
 * FlyoutPage passed to its constructor and on Application.Current.MainPage, and
 * ElementosMenuLateral stays null until CargarDatosMenuLateral has run.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using RenleZa.Negocio.Servicio;
using RenleZa.Nucleo;
using RenleZa.Nucleo.Componentes;
using RenleZa.Nucleo.Elementos;
using RenleZa.Nucleo.Modelo;
using RenleZa.Nucleo.Utilidades;
using RenleZa.Presentacion.Vista;
using RenleZa.Recursos.Diccionario;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Task = System.Threading.Tasks.Task;

namespace RenleZa.Presentacion.ModeloVista.Elemento
{
    public class MenuLateralModeloVista : BaseModeloVista
    {
        /// <summary>
        /// Each static entry is expression-bodied, so every access builds a new instance, and code
        /// compares entries by Id rather than by reference. Contacto and ContactoPagina share Id 0.
        /// </summary>
        public static ElementoMenuLateralUrl Contacto => new ElementoMenuLateralUrl(0, "icono_persona_circulo", "menuLateral.contacto", "http://www.vendor.example/contacto");
        public static ElementoMenuLateralPagina AcercaDe => new ElementoMenuLateralPagina(1, "icono_informacion_circulo", "menuLateral.acercaDe", typeof(AcercaDeVista), true);
        /// <summary>
        /// Ajustes.NombreUsuario is read each time this property is accessed, not once.
        /// </summary>
        public static ElementoMenuLateralPagina CambiarPassword => new ElementoMenuLateralPagina(4, "icono_candado_flecha_circulo", "menuLateral.cambiarPassword", typeof(CambiarPasswordVista), true, Ajustes.NombreUsuario, false);
        public static ElementoMenuLateralPagina RegistroLog => new ElementoMenuLateralPagina(3, "icono_archivo_engranaje", "menuLateral.registroLog", typeof(RegistroLogVista), true);
        public static ElementoMenuLateral Logout => new ElementoMenuLateral(2, "icono_logout_circulo", "menuLateral.cerrarSesion");
        public static ElementoMenuLateralPagina MisSolicitudes => new ElementoMenuLateralPagina(41, "icono_calendario_reloj", "menuLateral.misSolicitudes", typeof(MisSolicitudesVista), true);
        public static ElementoMenuLateralPagina ContactoPagina => new ElementoMenuLateralPagina(0, "icono_persona_circulo", "menuLateral.contacto", typeof(ContactoVista), true);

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
            get { return _elementosMenuLateral; }
            set { SetValue(ref _elementosMenuLateral, value); }
        }

        /// <summary>
        /// Protected fields hold the Id of the last tapped entry and the flyout host so derived
        /// classes can read them.
        /// </summary>
        protected long UltimoElementoSeleccionado = 0;
        protected readonly FlyoutPage FlyoutPage;
        /// <summary>
        /// Evaluated on every access, so it always reflects the current MainPage.
        /// </summary>
        protected Page PaginaRaiz => Application.Current.MainPage;

        public ICommand CommandElementoMenuLateralSeleccionado => new Command<ElementoMenuLateral>(ElementoMenuLateralSeleccionado);

        public MenuLateralModeloVista(FlyoutPage flyoutPage)
        {
            FlyoutPage = flyoutPage;
        }

        /// <summary>
        /// The first WhenAll runs the cache image load and the menu build in parallel, even
        /// offline. The server image lookup follows only when a connection is detected and may
        /// update both the stored Id and the image. Any exception is logged with its message only.
        /// </summary>
        public async Task CargarDatosMenuLateral()
        {
            ServicioDocumento modeloDocumento = new ServicioDocumento();
            try
            {
                await Task.WhenAll(
                    new List<Task> { 
                        // Esto que se ejecute también en el caso de que no haya conexión para cargar la imagen de la cache en caso de que haya.
                        modeloDocumento.CargarImagenCache(() => Ajustes.IdImagenMenuLateral, () => ImagenMenuLateral, (ImageSource imagen) => ImagenMenuLateral = imagen, (ImageSource)"obnevo_logo_principal"),                     
                        Task.Run(CrearMenuLateral)
                    }.ToList());

                if (await UtilidadesServicioWeb.HayConexionServidor().CheckFire(VistaCancellationToken))
                    await Task.WhenAll(
                        new List<Task> { 
                            // Si hay conexión que busque la imagen e imagen de servidor, si se actualiza la imagen se seteando.
                            modeloDocumento.CargarImagenCacheServidor(Constantes.NOMBRE_CONSTANTE_IMAGEN_MENU_LATERAL, 
                                                                      () => Ajustes.IdImagenMenuLateral, 
                                                                      (long? valorConsante) => Ajustes.IdImagenMenuLateral = valorConsante, 
                                                                      () => ImagenMenuLateral, 
                                                                      (ImageSource imagen) => ImagenMenuLateral = imagen, 
                                                                      (ImageSource)"obnevo_logo_principal")
                        }.ToList());

                // Read after the server step, so it reflects any Id that step stored.
                MostrarPoweredBy = Ajustes.IdImagenMenuLateral.HasValue;
            }
            catch (Exception ex)
            {
                Log.e("Error al cargar el menu lateral.", ex.Message);
            }
        }

        /// <summary>
        /// Virtual so a derived menu can supply its own entries; list order is display order.
        /// CambiarPassword is added only when Ajustes.VersionRenrotix passes the 12.6.2 comparison
        /// and Ajustes.GestorLogin equals 1. RegistroLog is added only when Ajustes.BDActivada is
        /// set, and Logout always comes last.
        /// </summary>
        public virtual List<ElementoMenuLateral> ObtenerListaElementosMenuLateral()
        {
            var listResult = new List<ElementoMenuLateral>();
            listResult.Add(MisSolicitudes);
            listResult.Add(ContactoPagina);
            listResult.Add(AcercaDe);
            if(UtilidadesSeguridad.ComprobarVersionRenrotixMayorIgual(Ajustes.VersionRenrotix, Constantes.VERSION_RENROTIX_12_6_2)){
                if (Ajustes.GestorLogin.Equals(1))
                    listResult.Add(CambiarPassword);
            }
            
            if(Ajustes.BDActivada)
                listResult.Add(RegistroLog);           
            listResult.Add(Logout);
            return listResult;
        }

        /// <summary>
        /// Runs through Task.Run during loading. An entry whose Id is already present is skipped,
        /// so the first occurrence wins. A null or empty list from an override yields an empty
        /// collection, while an exception leaves the previous collection in place.
        /// </summary>
        private void CrearMenuLateral()
        {
            try
            {
                List<ElementoMenuLateral> menuPagina = ObtenerListaElementosMenuLateral();

                ObservableCollection<ElementoMenuLateral> ListElementosMenuLateral = new ObservableCollection<ElementoMenuLateral>();
                if (menuPagina != null && menuPagina.Count > 0)
                {
                    foreach (var item in menuPagina)
                    {
                        if (!ListElementosMenuLateral.Any(elemento => elemento.Id.Equals(item.Id)))
                        {
                            ListElementosMenuLateral.Add(item);
                        }
                            
                    }
                        
                }

                ElementosMenuLateral = ListElementosMenuLateral;
            }
            catch (Exception ex)
            {
                TratarExcepcion(ex, "Error al descargar datos de Tablas.");
            }
        }

        public void ElementoMenuLateralSeleccionado(ElementoMenuLateral item)
        {
            // EnableClick runs right after the action starts, not when it finishes, so another tap
            // can arrive during navigation.
            if (DisableClick())
            {
                UltimoElementoSeleccionado = item.Id;
                LanzarAccionElementoMenu(item).SafeFireAndForget(false);
                EnableClick();
            }
        }

        /// <summary>
        /// Logout is recognised by its Id (2), since entries are rebuilt on every access. Either
        /// way the flyout is closed afterwards.
        /// </summary>
        async System.Threading.Tasks.Task LanzarAccionElementoMenu(ElementoMenuLateral item)
        {
            if (item.Id == Logout.Id)
                CerrarSesion();
            else
                await LanzarAccionElementoMenuNoEstandar(item);
            
           FlyoutPage.IsPresented = false;
        }

        private async System.Threading.Tasks.Task LanzarAccionElementoMenuNoEstandar(ElementoMenuLateral item)
        {
           // Pattern cases are tried in order and the first match wins; a plain
           // ElementoMenuLateral matches none and does nothing.
           switch (item)
                {
                    case ElementoMenuLateralUrl url:
                        await Launcher.OpenAsync(new Uri(url.Url));
                        break;
                    // With NavegarPagina set, the page is pushed onto the root navigation stack.
                    // Otherwise it replaces the flyout Detail in a new NavigationPage, unless
                    // PaginaEstaEnTop reports that page type is already on top.
                    case ElementoMenuLateralPagina pagina:
                        if (pagina.Pagina != null)
                        {
                            if (pagina.NavegarPagina)
                                await PaginaRaiz.Navigation.PushAsync(UtilidadesPresentacion.InstanciarPagina(pagina.Pagina, pagina.Parametros));
                            else if (!UtilidadesPresentacion.PaginaEstaEnTop(pagina.Pagina, FlyoutPage.Detail))
                                FlyoutPage.Detail = new NavigationPage(UtilidadesPresentacion.InstanciarPagina(pagina.Pagina, pagina.Parametros));
                        }
                        break;
                    // The popup is shown over MainPage's current page when MainPage is a
                    // NavigationPage; otherwise null is passed as its parent.
                    case ElementoMenuLateralPopup popup:
                        RenleZa.Presentacion.Vista.Elemento.BasePopup.PushPopup(UtilidadesPresentacion.InstanciarPopup(popup.Pagina, popup.Parametros),
                                                      (Application.Current.MainPage as NavigationPage)?.CurrentPage);
                        break;
                    case ElementoMenuLateralAccion accion:
                        accion.Accion?.Invoke();
                        break;
                }
        }

        /// <summary>
        /// async void, so callers cannot await it and its exceptions are not returned to them. With
        /// hayDatosSinTransmitir set to false, the question is skipped and logout proceeds at once.
        /// </summary>
        public async void CerrarSesion()
        {
            var hayDatosSinTransmitir = false;
            bool eliminarDatosPental = true;
            if (hayDatosSinTransmitir) eliminarDatosPental = await UtilidadesDialogos.Pregunta(Traductor.Traducir("paginaPrincipal.cerrarSesion"));
            if ((hayDatosSinTransmitir && eliminarDatosPental) || !hayDatosSinTransmitir)
            {
                ServicioSesion modeloLogin = new ServicioSesion();
                // Notifications are turned off and navigation changes only when
                // ServicioSesion.CerrarSesion returns true.
                if (modeloLogin.CerrarSesion())
                {
                    // Desactivar notificacioens
                    NotificacionesPush.DesactivarNotificaciones();
                    // LoginVista is inserted beneath the current top page before popping to the
                    // root; when the stack holds only that page, the login page becomes the root
                    // that remains.
                    PaginaRaiz.Navigation.InsertPageBefore(new LoginVista(false), PaginaRaiz.Navigation.NavigationStack.LastOrDefault());
                    PaginaRaiz.Navigation.PopToRootAsync().SafeFireAndForget(false);
                }
            }
        }
    }
}
