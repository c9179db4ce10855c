/*
 * Drives the page toolbar from two bindable properties that the constructor binds to same-named
 * view-model properties. MostrarFiltroAlerta rebuilds the normal toolbar, a filter button and a
 * sort button, choosing the filter icon from its value. Turning ModoSeleccion on stashes the
 * current items in DefaultToolbarItems and shows confirm and select-all buttons; turning it off
 * puts the stashed items back. Every button's command is bound by name, so it resolves against the
 * page's BindingContext.
 */
using CommunityToolkit.Maui.Behaviors;
using RenleZa.Nucleo.Elementos;
using RenleZa.Presentacion.Interfaz.ot2;
using RenleZa.Presentacion.ModeloVista.ot2;
using MoreLinq;

namespace RenleZa.Presentacion.Vista.ot2;

public partial class ListaOTsVista
{
    /// <summary>
    /// Snapshot of the toolbar taken when selection mode turns on. It stays null until then, and
    /// the off branch reads it.
    /// </summary>
    private IList<ToolbarItem> DefaultToolbarItems;

    /// <summary>
    /// The callback is registered as propertyChanging, so it runs before the new value is stored
    /// and must act on newValue rather than the property.
    /// </summary>
    public static BindableProperty ModoSeleccionProperty = BindableProperty.Create(
        nameof(ModoSeleccion),
        typeof(bool),
        typeof(ListaOTsVista),
        defaultBindingMode: BindingMode.TwoWay,
        propertyChanging: OnModoSeleccionPropertyChanged);

    public static BindableProperty MostrarFiltroAlertaProperty = BindableProperty.Create(
        nameof(MostrarFiltroAlerta),
        typeof(bool),
        typeof(ListaOTsVista),
        defaultBindingMode: BindingMode.TwoWay,
        propertyChanging: OnCambiarIconoFiltroPropertyPropertyChanged);

    public bool MostrarFiltroAlerta
    {
        get => (bool)GetValue(MostrarFiltroAlertaProperty);
        set => SetValue(MostrarFiltroAlertaProperty, value);
    }

    private static void OnCambiarIconoFiltroPropertyPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is ListaOTsVista lv)
            lv.CambiarIconosToolbarItem((bool)newValue);
    }

    /// <summary>
    /// Clears first so that swapping the filter icon replaces items instead of adding duplicates.
    /// The filter button is added before the sort button, and both have priority 1.
    /// </summary>
    public void CambiarIconosToolbarItem(bool mostrarFiltroAlerta)
    {
        ToolbarItems.Clear();
        AnadirToolbarItemFiltro(mostrarFiltroAlerta);
        AnadirToolbarItemOrden();
    }

    private void AnadirToolbarItemFiltro(bool mostrarFiltroAlerta)
    {
        var toolbarItemFiltros = new ToolbarItem
        { Priority = 1, Order = ToolbarItemOrder.Primary, IconImageSource = mostrarFiltroAlerta ? "icono_embudo_alerta" : "icono_embudo" };

        toolbarItemFiltros.SetBinding(MenuItem.CommandProperty, "CommandAbrirVistaPopupFiltros");

        ToolbarItems.Add(toolbarItemFiltros);
    }

    private void AnadirToolbarItemOrden()
    {
        var toolbarItemOrden = new ToolbarItem
        { Priority = 1, Order = ToolbarItemOrder.Primary, IconImageSource = "icono_orden" };

        toolbarItemOrden.SetBinding(MenuItem.CommandProperty, "CommandAbrirVistaPopupOrden");

        ToolbarItems.Add(toolbarItemOrden);
    }

    public bool ModoSeleccion
    {
        get => (bool)GetValue(ModoSeleccionProperty);
        set => SetValue(ModoSeleccionProperty, value);
    }

    private static void OnModoSeleccionPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is ListaOTsVista vista)
        {
            if ((bool)newValue)
            {
                // Items are copied into a new list before Clear so they survive it. For example,
                // with filter and sort showing, the list holds those two and the toolbar then
                // shows only confirm and select-all.
                vista.DefaultToolbarItems = new List<ToolbarItem>();
                vista.ToolbarItems.ForEach(ti => vista.DefaultToolbarItems.Add(ti));
                vista.ToolbarItems.Clear();

                var aceptarSeleccionPickVistaOTs = new ToolbarItem { Priority = 1, Order = ToolbarItemOrder.Primary, IconImageSource = "icono_check_carpeta" };
                aceptarSeleccionPickVistaOTs.SetBinding(MenuItem.CommandProperty, nameof(ListaOTsModeloVista.CommandAsignarOTsSeleccionada));

                var seleccionarTodasLasOTs = new ToolbarItem { Priority = 1, Order = ToolbarItemOrder.Primary, IconImageSource = "icono_checkedlist" };
                seleccionarTodasLasOTs.SetBinding(MenuItem.CommandProperty, nameof(ListaOTsModeloVista.CommandSeleccionarTodasLasOTs));

                vista.ToolbarItems.Add(aceptarSeleccionPickVistaOTs);
                vista.ToolbarItems.Add(seleccionarTodasLasOTs);
            }
            else
            {
                vista.ToolbarItems.Clear();
                // Re-adds the same instances, so their command bindings and current icons come
                // back unchanged.
                vista.DefaultToolbarItems.ForEach(ti => vista.ToolbarItems.Add(ti));
            }
        }
    }

    public ListaOTsVista()
    {
        InitializeComponent();

        // The path is resolved on the BindingContext, and the binding is two-way by default, so
        // the view model and page stay in step.
        this.SetBinding(ModoSeleccionProperty, nameof(ModoSeleccion));
        this.SetBinding(MostrarFiltroAlertaProperty, nameof(MostrarFiltroAlerta));

        // Clearing leaves only the two default buttons, whatever InitializeComponent put there
        // from the XAML.
        ToolbarItems.Clear();
        AnadirToolbarItemFiltro(MostrarFiltroAlerta);
        AnadirToolbarItemOrden();
    }
}
