/*
 * A page listing the user's requests that mirrors two view-model flags through bindable
 * properties: one adds or removes a filter button in the toolbar, the other switches that button's
 * icon. The constructor binds both properties to same-named view-model paths before setting the
 * binding context, so values flow in once the context is assigned. Appear and disappear events are
 * forwarded to the view model.
 */
using RenleZa.Presentacion.ModeloVista;

namespace RenleZa.Presentacion.Vista;

public partial class MisSolicitudesVista : ContentPage
{
    /// <summary>
    /// Two-way binding, so both the page and the view model can set it. The callback swaps the
    /// button icon.
    /// </summary>
    public static BindableProperty FiltradoRequiereRecepcionarProperty =
        BindableProperty.Create(nameof(FiltradoRequiereRecepcionar), typeof(bool), typeof(MisSolicitudesVista),
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanging: OnFiltradoRequiereRecepcionarPropertyChanged);

    /// <summary>
    /// Two-way binding. The callback adds or removes the filter button from the toolbar.
    /// </summary>
    public static BindableProperty MostrarToolbarItemFiltroRequiereRecepcionarProperty =
        BindableProperty.Create(nameof(MostrarToolbarItemFiltroRequiereRecepcionar), typeof(bool),
            typeof(MisSolicitudesVista), defaultBindingMode: BindingMode.TwoWay,
            propertyChanging: OnMostrarToolbarItemFiltroRequiereRecepcionarPropertyChanged);

    public bool FiltradoRequiereRecepcionar
    {
        get => (bool)GetValue(FiltradoRequiereRecepcionarProperty);
        set => SetValue(FiltradoRequiereRecepcionarProperty, value);
    }

    public bool MostrarToolbarItemFiltroRequiereRecepcionar
    {
        get => (bool)GetValue(MostrarToolbarItemFiltroRequiereRecepcionarProperty);
        set => SetValue(MostrarToolbarItemFiltroRequiereRecepcionarProperty, value);
    }

    private readonly BaseModeloVista ModeloVista;

    /// <summary>
    /// A single instance that is reused, so the Contains checks can find it when it is added or
    /// removed.
    /// </summary>
    private ToolbarItem botonFiltroRequiereRecepcionar = new ToolbarItem
    {
        Priority = 0,
        IconImageSource = "icono_embudo_opaco",
        Order = ToolbarItemOrder.Primary
    };

    public MisSolicitudesVista()
    {
        ModeloVista = new MisSolicitudesModeloVista();
        InitializeComponent();
        // The bindings are set before the context is assigned, so they resolve against the view
        // model as soon as it is in place.
        this.SetBinding(FiltradoRequiereRecepcionarProperty, nameof(FiltradoRequiereRecepcionar));
        this.SetBinding(MostrarToolbarItemFiltroRequiereRecepcionarProperty, nameof(MostrarToolbarItemFiltroRequiereRecepcionar));
        BindingContext = ModeloVista;
        // The callback runs only when the value changes. If the view model starts at false,
        // matching the default, no callback fires, so the current value is applied here. If it
        // starts at true, the callback has already added the button, and the Contains guard
        // prevents adding it twice.
        AnadirToolbarItemFiltroRequiereRecepcionar(MostrarToolbarItemFiltroRequiereRecepcionar);
    }

    private static void OnFiltradoRequiereRecepcionarPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is MisSolicitudesVista view)
        {
            view.ModificarIconoFiltroRequiereRecepcionar((bool)newValue);
        }
    }

    private static void OnMostrarToolbarItemFiltroRequiereRecepcionarPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is MisSolicitudesVista view)
        {
            view.AnadirToolbarItemFiltroRequiereRecepcionar((bool)newValue);
        }
    }

    private void AnadirToolbarItemFiltroRequiereRecepcionar(bool mostrarBotonFiltroRequiereRecepcionar)
    {
        // Adding and removing are both guarded, so repeated true or false values leave the toolbar
        // unchanged.
        if (mostrarBotonFiltroRequiereRecepcionar && !ToolbarItems.Contains(botonFiltroRequiereRecepcionar))
        {
            // The command path resolves against the view model's command of that name.
            botonFiltroRequiereRecepcionar.SetBinding(MenuItem.CommandProperty, "CommandFiltrarRequiereRecepcionar");
            ToolbarItems.Add(botonFiltroRequiereRecepcionar);
        }
        else if (!mostrarBotonFiltroRequiereRecepcionar && ToolbarItems.Contains(botonFiltroRequiereRecepcionar))
        {
            ToolbarItems.Remove(botonFiltroRequiereRecepcionar);
        }
    }

    /// <summary>
    /// True selects the highlighted funnel icon and false the dimmed one. This only changes the
    /// icon, so the button must already be in the toolbar to be seen.
    /// </summary>
    private void ModificarIconoFiltroRequiereRecepcionar(bool filtradoRequiereRecepcionar)
    {
        if (filtradoRequiereRecepcionar)
        {
            botonFiltroRequiereRecepcionar.IconImageSource = "icono_embudo_blanco_original";
        }
        else
        {
            botonFiltroRequiereRecepcionar.IconImageSource = "icono_embudo_opaco";
        }
    }

    /// <summary>
    /// Lifecycle events are forwarded to the view model.
    /// </summary>
    protected override void OnAppearing()
    {
        ModeloVista.OnAppearing();
    }

    protected override void OnDisappearing()
    {
        ModeloVista.OnDisappearing();
    }
}
