/*
 * Shows a list of services as a paged, drill-down menu built from carousels stacked inside
 * GridBotones. Setting ListaServicios rebuilds the root level. Choosing a service with children
 * pushes a new carousel for them through AddNivel and hides the ones beneath it. Choosing the
 * generated back entry (Id -1) pops the top carousel through EliminarNivel and shows the previous
 * one again. Each level's items are sorted by Orden and cut into pages of nine, with an
 * IndicatorView added after the carousel only when there is more than one page, and ServicioPadre
 * tracks the service whose children are on screen.
 */
using RenleZa.Nucleo.Modelo;
using RenleZa.Nucleo.Utilidades;
using RenleZa.Presentacion.Converter;
using RenleZa.Recursos;
using RenleZa.Recursos.Diccionario;
using System.Reactive.Linq;

namespace RenleZa.Presentacion.Vista.Elemento
{
    public partial class GridMenu : Grid
    {
        /// <summary>
        /// Root services of the menu. A change to this property is the only trigger that rebuilds
        /// the whole grid (see GridView_PropertyChanged).
        /// </summary>
        public static readonly BindableProperty ListaServiciosProperty = BindableProperty.Create(nameof(ListaServicios),
            typeof(List<TipoServicio>), typeof(GridMenu), null, BindingMode.OneWay);

        /// <summary>
        /// Service whose children are currently shown, or null at the root level. It is TwoWay so
        /// level changes made here flow back to the bound source.
        /// </summary>
        public static readonly BindableProperty ServicioPadreProperty = BindableProperty.Create(nameof(ServicioPadre),
        typeof(TipoServicio), typeof(GridMenu), null, BindingMode.TwoWay);

        /// <summary>
        /// Image given to the generated back entry; it is read each time AddNivel builds a level,
        /// not when the property changes.
        /// </summary>
        public static readonly BindableProperty IconoAtrasProperty = BindableProperty.Create(nameof(IconoAtras),
        typeof(ImageSource), typeof(GridMenu), null, BindingMode.OneWay);

        public List<TipoServicio> ListaServicios
        {
            get => (List<TipoServicio>)GetValue(ListaServiciosProperty);
            set => SetValue(ListaServiciosProperty, value);
        }

        public TipoServicio ServicioPadre
        {
            get => (TipoServicio)GetValue(ServicioPadreProperty);
            set => SetValue(ServicioPadreProperty, value);
        }

        public ImageSource IconoAtras
        {
            get => (ImageSource)GetValue(IconoAtrasProperty);
            set => SetValue(IconoAtrasProperty, value);
        }

        /// <summary>
        /// Main page size captured in CargarGridServicios and used as the measuring bounds for
        /// PantallaPequena and for the small-screen offset.
        /// </summary>
        private double WidthPantalla;
        private double HeightPantalla;

        /// <summary>
        /// True while AddNivel is inserting a carousel; AddNivel skips the call while it is set,
        /// and it is cleared in a finally block.
        /// </summary>
        private bool AnadiendoNivel;

        /// <summary>
        /// True while EliminarNivel's dispatched removal runs; EliminarNivel returns false and does
        /// nothing while it is set.
        /// </summary>
        private bool EliminandoNivel;

        public object G { get; private set; }

        /// <summary>
        /// Loads the XAML and subscribes to its own property changes; an initialisation failure is
        /// logged, not rethrown.
        /// </summary>
        public GridMenu()
        {
            try
            {
                InitializeComponent();
                PropertyChanged += GridView_PropertyChanged;
            }
            catch (Exception e)
            {
                Log.e("Ha ocurrido un error al inicializar el Menú de Servicios", e);
            }
        }

        private void GridView_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only ListaServicios rebuilds the grid, so ServicioPadre assignments made during
            // navigation do not trigger a reload.
            if (e.PropertyName == ListaServiciosProperty.PropertyName)
            {
                CargarGridServicios();
            }
        }

        /// <summary>
        /// Rebuilds the root level on the UI thread: it drops every stacked level, pages
        /// ListaServicios and adds one carousel, plus an indicator when there are several pages.
        /// Errors in scheduling and in the dispatched work are each logged and shown as a toast.
        /// </summary>
        private void CargarGridServicios()
        {
            try
            {
                Dispatcher.Dispatch(async () =>
                {
                    try
                    {
                    // Starting again from the root, so no parent service is selected and every
                    // earlier level is discarded.
                    ServicioPadre = null;
                    GridBotones.Children.Clear();

                    WidthPantalla = Application.Current.MainPage.Width;
                    HeightPantalla = Application.Current.MainPage.Height;

                    // A null list gives null pages, and then nothing is added, leaving the grid
                    // empty. An empty list gives zero pages, which still adds a carousel without
                    // an indicator.
                    var listaPaginas = ObtenerPaginasServiciosNivel(ListaServicios);

                    if (listaPaginas != null)
                    {
                        // Button taps on any page go to ServicioSeleccionado, which decides
                        // whether to go deeper or back.
                        CarrouselBotones carouselView = new()
                        {
                            BotonSeleccionado = (objeto) => ServicioSeleccionado((TipoServicio)objeto),
                            ItemsSource = listaPaginas,
                            IsScrollEnabled = true,
                            IsSwipeEnabled = true,
                            Loop = false,
                        };
                        carouselView.PositionChanged += CarouselView_PositionChanged;

                        IndicatorView indicatorView = new()
                        {
                            SelectedIndicatorColor = RecursosInfo.LilaOBNEVO,
                            IndicatorColor = RecursosInfo.LilaClaroOBNEVO,
                            HorizontalOptions = LayoutOptions.Center,
                            IndicatorsShape = IndicatorShape.Circle,
                            IndicatorSize = 10
                        };
                        // The indicator follows the carousel's pages and current position through
                        // bindings instead of being set by hand.
                        indicatorView.SetBinding(IndicatorView.ItemsSourceProperty, new Binding("ItemsSource", source: carouselView));
                        indicatorView.SetBinding(IndicatorView.PositionProperty, new Binding("Position", source: carouselView));

                        // The grid has just been cleared here, so this measures it before the
                        // carousel is added.
                        if (PantallaPequena())
                        {
                            indicatorView.TranslationY = -100;
                        }

                        // Scrolls to item 0 with no group index and no animation, so the menu
                        // opens on its first page.
                        carouselView.ScrollTo(0, -1, ScrollToPosition.Center, false);

                        GridBotones.Children.Add(carouselView);

                        // A single page needs no dots, so the indicator is added only for two or
                        // more pages.
                        if (listaPaginas.Count > 1)
                        {
                            GridBotones.Children.Add(indicatorView);
                        }

                        // Sets ItemsSource to null and back to the same pages now that the
                        // carousel is in the grid, which raises a fresh change for it and for the
                        // bound indicator.
                        carouselView.ItemsSource = null;
                        carouselView.ItemsSource = listaPaginas;

                        // On a tall layout the grid is shrunk to 80% and moved down so its top
                        // edge lines up again, since scaling keeps the centre fixed.
                        if (PantallaPequena())
                        {
                            GridBotones.ScaleX = 0.8;
                            GridBotones.ScaleY = 0.8;
                            var x = GridBotones.Measure(WidthPantalla, HeightPantalla);
                            // Half of the height lost to scaling, e.g. a measured height of 500 at
                            // scale 0.8 gives (500 × 0.2) / 2 = 50 units down.
                            var i = (x.Height * (1-GridBotones.ScaleY))/2;
                            GridBotones.TranslationY = i;
                        }
                    }
                    }
                    catch (Exception e)
                    {
                        Log.e("Error al cargar los datos del grid de servicios", e);
                        UtilidadesDialogos.Toast(Traductor.Traducir("general.errorInterno"));
                    }
                });
            }
            catch (Exception e)
            {
                Log.e("Error al cargar los datos del grid de servicios", e);
                UtilidadesDialogos.Toast(Traductor.Traducir("general.errorInterno"));
            }
        }

        private bool PantallaPequena()
        {
            // Counts as small when the measured grid takes more than 70% of the page height, e.g.
            // 600 / 800 = 0.75 is small and 500 / 800 = 0.625 is not.
            if (GridBotones.Measure(WidthPantalla, HeightPantalla).Height / HeightPantalla > 0.7)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// When the carousel reaches its first or last page, swiping is switched off and straight
        /// back on; middle positions are left unchanged.
        /// </summary>
        private void CarouselView_PositionChanged(object sender, PositionChangedEventArgs e)
        {
            if (sender is CarouselView carouselView && carouselView.ItemsSource != null)
            {
                var largoLista = carouselView.ItemsSource.Cast<object>().Count();

                if (e.CurrentPosition == 0)
                {
                    carouselView.IsSwipeEnabled = false;
                    carouselView.IsSwipeEnabled = true;
                }
                else if (e.CurrentPosition == largoLista - 1)
                {
                    carouselView.IsSwipeEnabled = false;
                    carouselView.IsSwipeEnabled = true;
                }
            }
        }

        /// <summary>
        /// Pushes a level for servicioPadre: it builds a carousel of its children, hides the
        /// current top views and stacks the new carousel (and indicator) above them. It runs on the
        /// UI thread; a null parent or an add already in progress makes it do nothing.
        /// </summary>
        public void AddNivel(TipoServicio servicioPadre)
        {
            Dispatcher.Dispatch(async () =>
            {
                try
                {
                    if (servicioPadre != null && !AnadiendoNivel)
                    {

                        CarrouselBotones carouselView = new()
                        {
                            BotonSeleccionado = (objeto) => ServicioSeleccionado((TipoServicio)objeto),
                            IsScrollEnabled = true,
                            IsSwipeEnabled = true,
                            Loop = false,
                        };

                        IndicatorView indicatorView = new()
                        {
                            SelectedIndicatorColor = RecursosInfo.LilaOBNEVO,
                            IndicatorColor = RecursosInfo.LilaClaroOBNEVO,
                            HorizontalOptions = LayoutOptions.Center,
                            IndicatorsShape = IndicatorShape.Circle,
                            IndicatorSize = 10
                        };
                        indicatorView.SetBinding(IndicatorView.ItemsSourceProperty, new Binding("ItemsSource", source: carouselView));
                        indicatorView.SetBinding(IndicatorView.PositionProperty, new Binding("Position", source: carouselView));

                        if (PantallaPequena())
                        {
                            indicatorView.TranslationY = -100;
                        }

                        carouselView.ScrollTo(0, -1, ScrollToPosition.Center, false);

                        // The level is built from an optional copy of the parent (so it can be
                        // chosen itself when solicitable), then its children, then a back entry.
                        List<TipoServicio> listaNivel = new();

                        if (servicioPadre.Solicitable)
                        {
                            listaNivel.Add(NodoPadreSolicitable(servicioPadre));
                        }

                        // A null ListaHijos throws here and ends in the outer catch;
                        // ServicioSeleccionado only calls this for parents with at least one
                        // child.
                        listaNivel.AddRange(servicioPadre.ListaHijos);
                        // The back entry is appended last with the largest Orden, and OrderBy
                        // keeps ties in order, so it ends up as the final item of the last page.
                        listaNivel.Add(NodoAtras(servicioPadre));

                        var listaPaginas = ObtenerPaginasServiciosNivel(listaNivel);

                        carouselView.ItemsSource = listaPaginas;

                        // Index of the current top child: the previous level's indicator, or its
                        // carousel when that level had one page.
                        var t = GridBotones.Children.Count - 1;

                        AnadiendoNivel = true;

                        try
                        {
                            if (GridBotones.Children[t] is View a)
                            {
                                a.IsEnabled = false;
                                a.IsVisible = false;
                            }

                            // The second-to-last child is hidden too, so both the carousel and its
                            // indicator disappear when the top level had several pages.
                            if (GridBotones.Children.Count > 1 && GridBotones.Children[t-1] is View b)
                            {
                                b.IsEnabled = false;
                                b.IsVisible = false;
                            }

                            GridBotones.Children.Add(carouselView);

                            if (listaPaginas.Count > 1)
                            {
                                GridBotones.Children.Add(indicatorView);
                            }

                            // ServicioPadre is set only after the new views are in place, so a
                            // failure above leaves the previous parent selected.
                            ServicioPadre = servicioPadre;
                        }
                        catch (Exception e)
                        {
                            ((View)GridBotones.Children[GridBotones.Children.Count - 1]).IsVisible = true;
                            ((View)GridBotones.Children[GridBotones.Children.Count - 1]).IsEnabled = true;
                            Log.e("Error al añadir un nivel al grid de servicios", e);
                            UtilidadesDialogos.Toast(Traductor.Traducir("general.errorInterno"));
                        }
                        finally
                        {
                            AnadiendoNivel = false;
                        }
                    }
                }
                catch (Exception e)
                {
                    Log.e("Error al añadir un nivel al grid de servicios", e);
                    UtilidadesDialogos.Toast(Traductor.Traducir("general.errorInterno"));
                }
            });
        }

        /// <summary>
        /// Copy of the parent with only Id, parent id, name, flag and image; ListaHijos is not
        /// copied, so the copy is not given the parent's children.
        /// </summary>
        private TipoServicio NodoPadreSolicitable(TipoServicio servicioPadre)
        {
            return new TipoServicio
            {
                Id = servicioPadre.Id,
                IdServicioPadre = servicioPadre.IdServicioPadre,
                NombrePortal = servicioPadre.NombrePortal,
                Solicitable = servicioPadre.Solicitable,
                Imagen = servicioPadre.Imagen
            };
        }

        /// <summary>
        /// Synthetic back button: Id -1 is what ServicioSeleccionado checks for, and
        /// IdServicioPadre points at the level being left.
        /// </summary>
        private TipoServicio NodoAtras(TipoServicio servicioPadre)
        {
            return new TipoServicio
            {
                Id = -1,
                Orden = long.MaxValue,
                IdServicioPadre = servicioPadre.Id,
                NombrePortal = Traductor.Traducir("gridMenu.atras"),
                Solicitable = false,
                Imagen = IconoAtras
            };
        }

        /// <summary>
        /// Pops the top level on the UI thread and returns true once a removal has been scheduled;
        /// it returns false at the root (one child or none), while another removal is running, or
        /// after an error.
        /// </summary>
        public bool EliminarNivel()
        {
            try
            {
                var t = GridBotones.Children.Count - 1;
                if (t > 0 && !EliminandoNivel)
                {
                    Dispatcher.DispatchAsync(() =>
                    {
                        try
                        {
                            EliminandoNivel = true;
                            // The child count is read again inside the dispatched code because it
                            // can change between scheduling and execution.
                            t = GridBotones.Children.Count - 1;
                            if (t <= 0)
                            {
                                return;
                            }
                            // An indicator on top means the level had several pages, so it and the
                            // carousel beneath it are both removed; otherwise only the carousel
                            // goes.
                            if (GridBotones.Children[t] is IndicatorView)
                            {
                                GridBotones.Children.RemoveAt(t);
                                t = GridBotones.Children.Count - 1;
                                GridBotones.Children.RemoveAt(t);
                            }
                            else
                            {
                                GridBotones.Children.RemoveAt(t);
                            }

                            // Moves up to the service whose Id matches the current parent's
                            // IdServicioPadre, searching only ListaServicios; with no match
                            // ServicioPadre becomes null.
                            ServicioPadre = ListaServicios.ToList().FindLast(servicio => servicio.Id == ServicioPadre?.IdServicioPadre);

                            // After either branch t equals the new child count, so t - 1 is the
                            // new top view, which is shown and enabled again.
                            var v1 = GridBotones.Children[t - 1] as View;
                            if (v1 != null)
                            {
                                v1.IsVisible = true;
                                v1.IsEnabled = true;
                            }

                            // If the revealed top is an indicator, its carousel just below is
                            // revealed as well; the && stops t - 2 from being read otherwise.
                            if (v1 is IndicatorView && GridBotones.Children[t - 2] is View v2)
                            {
                                v2.IsVisible = true;
                                v2.IsEnabled = true;
                            }
                        }
                        catch (Exception e)
                        {
                            ((View)GridBotones.Children[GridBotones.Children.Count - 1]).IsVisible = true;
                            ((View)GridBotones.Children[GridBotones.Children.Count - 1]).IsEnabled = true;
                            Log.e("Error al eliminar un nivel al grid de servicios", e);
                            UtilidadesDialogos.Toast(Traductor.Traducir("general.errorInterno"));
                        }
                        finally
                        {
                            EliminandoNivel = false;
                        }
                    });

                    return true;
                }
            }
            catch (Exception e)
            {
                Log.e("Error al eliminar un nivel al grid de servicios", e);
                UtilidadesDialogos.Toast(Traductor.Traducir("general.errorInterno"));
            }

            return false;
        }

        /// <summary>
        /// Tap handler for every page button: the back entry pops a level, a service with children
        /// pushes one, and any other service does nothing here.
        /// </summary>
        private void ServicioSeleccionado(TipoServicio servicio)
        {
            if (servicio != null && servicio.Id != null)
            {
                if (servicio.Id == -1)
                {
                    // The removal runs on the thread pool and its boolean result is discarded; the
                    // view changes themselves still go through the Dispatcher.
                    Task.Run(() => EliminarNivel()).ConfigureAwait(false);
                }
                else if (servicio.ListaHijos != null && servicio.ListaHijos.Count > 0)
                {
                    AddNivel(servicio);
                }
            }
        }

        /// <summary>
        /// Sorts a level by Orden and splits it into pages of nine, e.g. 20 services give pages of
        /// 9, 9 and 2. Null input gives null.
        /// </summary>
        private List<List<TipoServicio>> ObtenerPaginasServiciosNivel(List<TipoServicio> listaServiciosNivel)
        {
            List<List<TipoServicio>> listaPaginas = null;

            if (listaServiciosNivel != null)
            {
                try
                {
                    // Each item's position after sorting is divided by 9 so that positions 0–8
                    // form page 0, 9–17 page 1, and so on.
                    listaPaginas = listaServiciosNivel
                        .OrderBy(s => s.Orden)
                        .Select((x, i) => new { Index = i, Value = x })
                        .GroupBy(x => x.Index / 9)
                        .Select(x => x.Select(v => v.Value).ToList())
                        .ToList();
                }
                catch (Exception e)
                {
                    // A failure while sorting or grouping gives null pages, so callers treat it
                    // like a missing list.
                    Log.e("Ha ocurrido un error al obtener las páginas del nivel", e);
                    listaPaginas = null;
                }
            }

            return listaPaginas;
        }
    }
}
