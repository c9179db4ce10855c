/*
 * Shows one OT record and keeps its own bindable properties tied to the view model's, so a change
 * on the view model runs a callback on the page. The constructor binds each property to the
 * same-named view-model member, except the attribute list, which binds to "AtributosLibres". A
 * change to any of the three Mostrar flags rebuilds the toolbar. A new attribute list rebuilds the
 * attribute controls into two sub-views, grouped by tab and by grouping. Editing one of those
 * controls sets OTModificada, which flows back to the view model. A view-model event forces the
 * expander to lay out again.
 */
using RenleZa.Nucleo.Modelo;
using RenleZa.Presentacion.ModeloVista.ot2;
using RenleZa.Nucleo.Modelo.AtributosLibres;
using RenleZa.Nucleo.Utilidades;
using RenleZa.Presentacion.Interfaz.ot2;
using RenleZa.Presentacion.Vista.ot2.FichaOT;

namespace RenleZa.Presentacion.Vista.ot2;

public partial class FichaOTVista : BaseContentPage<FichaOTModeloVista>
{
    /// <summary>
    /// The callback runs only when a different list is assigned, because BindableProperty skips the
    /// callback when old and new values are equal. Adding items to the same list does not rebuild
    /// the controls.
    /// </summary>
    public static readonly BindableProperty ListaAtributosLibresProperty = BindableProperty.Create(nameof(ListaAtributosLibres),
        typeof(List<AtributoLibre>),
        typeof(FichaOTVista),
        propertyChanged: OnListaAtributosLibresPropertyChanged);
    public List<AtributoLibre> ListaAtributosLibres
    {
        get => (List<AtributoLibre>)GetValue(ListaAtributosLibresProperty);
        set => SetValue(ListaAtributosLibresProperty, value);
    }

    /// <summary>
    /// Each of the three Mostrar flags rebuilds the whole toolbar. The callback passes its own new
    /// value together with the current values of the other two flags.
    /// </summary>
    public static BindableProperty MostrarBotonGuardarProperty = BindableProperty.Create(nameof(MostrarBotonGuardar),
        typeof(bool),
        typeof(FichaOTVista), propertyChanged: OnMostrarBotonGuardarPropertyChanged);
    public bool MostrarBotonGuardar
    {
        get => (bool)GetValue(MostrarBotonGuardarProperty);
        set => SetValue(MostrarBotonGuardarProperty, value);
    }

    public static BindableProperty MostrarBotonSubirProperty = BindableProperty.Create(nameof(MostrarBotonSubir),
        typeof(bool),
        typeof(FichaOTVista), propertyChanged: OnMostrarBotonSubirPropertyChanged);
    public bool MostrarBotonSubir
    {
        get => (bool)GetValue(MostrarBotonSubirProperty);
        set => SetValue(MostrarBotonSubirProperty, value);
    }

    public static BindableProperty MostrarBotonDesasignarProperty = BindableProperty.Create(nameof(MostrarBotonDesasignar),
        typeof(bool),
        typeof(FichaOTVista), propertyChanged: OnMostrarBotonDesasignarPropertyChanged);
    public bool MostrarBotonDesasignar
    {
        get => (bool)GetValue(MostrarBotonDesasignarProperty);
        set => SetValue(MostrarBotonDesasignarProperty, value);
    }

    /// <summary>
    /// The change callback does nothing. The property's name is handed to the attribute builder as
    /// the binding path for each attribute control.
    /// </summary>
    public static BindableProperty OperacionProperty = BindableProperty.Create(nameof(Operacion), typeof(OperacionFicha), typeof(FichaOTVista),
        propertyChanged: OnOperacionPropertyChanged);
    public OperacionFicha Operacion
    {
        get => (OperacionFicha)GetValue(OperacionProperty);
        set => SetValue(OperacionProperty, value);
    }

    /// <summary>
    /// TwoWay is the default mode, so setting this to true from an attribute edit writes true back
    /// to the view model's OTModificada.
    /// </summary>
    public static BindableProperty OTModificadaProperty = BindableProperty.Create(nameof(OTModificada),
        typeof(bool),
        typeof(FichaOTVista), defaultBindingMode: BindingMode.TwoWay);
    public bool OTModificada
    {
        get => (bool)GetValue(OTModificadaProperty);
        set => SetValue(OTModificadaProperty, value);
    }

    /// <summary>
    /// Set to true by CrearListaAtributosLibres when some grouping belongs to a tab other than
    /// "general". Nothing in this page sets it back to false.
    /// </summary>
    public static BindableProperty MostrarPestanaAtributosLibresProperty = BindableProperty.Create(nameof(MostrarPestanaAtributosLibres),
        typeof(bool),
        typeof(FichaOTVista));
    public bool MostrarPestanaAtributosLibres
    {
        get => (bool)GetValue(MostrarPestanaAtributosLibresProperty);
        set => SetValue(MostrarPestanaAtributosLibresProperty, value);
    }

    public static BindableProperty BotonExpanderProperty = BindableProperty.Create(nameof(BotonExpander),
        typeof(bool),
        typeof(FichaOTVista));
    /// <summary>
    /// Flipped by ExpanderFocus each time that handler runs.
    /// </summary>
    public bool BotonExpander
    {
        get => (bool)GetValue(BotonExpanderProperty);
        set => SetValue(BotonExpanderProperty, value);
    }

    /// <summary>
    /// The page's BindingContext, kept so the constructor can subscribe to its relayout event.
    /// </summary>
    readonly FichaOTModeloVista fichaOTModeloVista;
    public FichaOTVista(InterfazOT interfazOT) : base(interfazOT)
    {
        InitializeComponent();

        // The cast throws if BindingContext is some other type. If it is null, the event
        // subscription on the next line throws instead.
        fichaOTModeloVista = (FichaOTModeloVista)this.BindingContext;

        // The subscription is never removed, so the view model holds a reference to this page for
        // as long as the view model lives.
        fichaOTModeloVista.ForceUpdateSizeEventExpanderFicha += OnForceUpdateSizeEventExpanderFicha;

        // Bindings adicionales no establecidos por el Binding Context del modelo de vista
        this.SetBinding(MostrarBotonGuardarProperty, nameof(MostrarBotonGuardar));
        this.SetBinding(MostrarBotonSubirProperty, nameof(MostrarBotonSubir));
        this.SetBinding(MostrarBotonDesasignarProperty, nameof(MostrarBotonDesasignar));
        // The page property is named ListaAtributosLibres but reads the view model's
        // AtributosLibres member. The path is resolved against the page's own BindingContext.
        this.SetBinding(ListaAtributosLibresProperty, "AtributosLibres");
        this.SetBinding(OperacionProperty, nameof(Operacion));
        // Together with the TwoWay default, this binding is how the page reports edits back to the
        // view model.
        this.SetBinding(OTModificadaProperty, nameof(OTModificada));
        this.SetBinding(MostrarPestanaAtributosLibresProperty, nameof(MostrarPestanaAtributosLibres));
        this.SetBinding(BotonExpanderProperty, nameof(BotonExpander));

        // The trace item is added whatever the three flags hold.
        AnadirToolbarItemTrazas();
    }

    void OnForceUpdateSizeEventExpanderFicha(object sender, EventArgs e)
    {
        // Makes the expander measure and arrange its children again when the view model asks for
        // it.
        this.ExpanderFicha.ForceLayout();
    }

    static void OnOperacionPropertyChanged(BindableObject bindable, object oldValue, object newValue) { }

    static void OnMostrarBotonGuardarPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is FichaOTVista fichaOTVista)
        {
            // For example, Guardar true, Subir false and Desasignar true give a toolbar of
            // Guardar, Desasignar and then Trazas.
            fichaOTVista.CambiarIconosToolbarItem((bool)newValue, fichaOTVista.MostrarBotonSubir, fichaOTVista.MostrarBotonDesasignar);
        }
    }

    static void OnMostrarBotonSubirPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is FichaOTVista fichaOTVista)
        {
            fichaOTVista.CambiarIconosToolbarItem(fichaOTVista.MostrarBotonGuardar, (bool)newValue, fichaOTVista.MostrarBotonDesasignar);
        }
    }

    static void OnMostrarBotonDesasignarPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is FichaOTVista fichaOTVista)
        {
            fichaOTVista.CambiarIconosToolbarItem(fichaOTVista.MostrarBotonGuardar, fichaOTVista.MostrarBotonSubir, (bool)newValue);
        }
    }

    static void OnListaAtributosLibresPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is FichaOTVista fichaOTVista)
        {
            fichaOTVista.CrearListaAtributosLibres();
        }
    }

    #region - Toolbar Items

    public void CambiarIconosToolbarItem(bool mostrarBotonGuardar, bool mostrarBotonSubir, bool mostrarBotonDesasignar)
    {
        // Clearing first stops repeated flag changes from stacking duplicate items. Every item has
        // Priority 1 and is Primary, so the order of the Add calls decides where each appears.
        ToolbarItems.Clear();

        if (mostrarBotonGuardar)
        {
            AnadirToolbarItemGuardar();
        }
        if (mostrarBotonSubir)
        {
            AnadirToolbarItemSubir();
        }
        if (mostrarBotonDesasignar)
        {
            AnadirToolbarItemDesasignar();
        }

        AnadirToolbarItemTrazas();
    }

    void AnadirToolbarItemGuardar()
    {
        ToolbarItem toolbarItem = new()
        {
            Priority = 1,
            Order = ToolbarItemOrder.Primary,
            IconImageSource = "icono_disquet"
        };

        // The command is bound by name. It is looked up on the binding context the item gets from
        // the page once it is added to ToolbarItems.
        toolbarItem.SetBinding(MenuItem.CommandProperty, nameof(FichaOTModeloVista.CommandGuardarOT));

        ToolbarItems.Add(toolbarItem);
    }

    void AnadirToolbarItemSubir()
    {
        ToolbarItem toolbarItem = new()
        {
            Priority = 1,
            Order = ToolbarItemOrder.Primary,
            IconImageSource = "icono_flecha_nube"
        };

        toolbarItem.SetBinding(MenuItem.CommandProperty, nameof(FichaOTModeloVista.CommandSubirOT));

        ToolbarItems.Add(toolbarItem);
    }

    void AnadirToolbarItemTrazas()
    {
        ToolbarItem toolbarItem = new()
        {
            Priority = 1,
            Order = ToolbarItemOrder.Primary,
            IconImageSource = "icono_relox_flecha_puntos"
        };

        // Only this item appears in every toolbar layout, and it is always added last.
        toolbarItem.SetBinding(MenuItem.CommandProperty, nameof(FichaOTModeloVista.CommandAbrirVistaOtTrazas));

        ToolbarItems.Add(toolbarItem);
    }


    void AnadirToolbarItemDesasignar()
    {
        ToolbarItem toolbarItem = new()
        {
            Priority = 1,
            Order = ToolbarItemOrder.Primary,
            IconImageSource = "icono_uncheck_carpeta"
        };

        toolbarItem.SetBinding(MenuItem.CommandProperty, nameof(FichaOTModeloVista.CommandDesasignarOT));

        ToolbarItems.Add(toolbarItem);
    }

    #endregion

    #region - ATRIBUTOS LIBRES

    private void CrearListaAtributosLibres()
    {
        // Every control built by this builder binds through the Operacion path. Any value change
        // marks the record as modified.
        ConstructorAtributosLibres constructorAtributosLibres = new()
        {
            BindingOperacion = nameof(Operacion),
            OnValueChanged = (sender, e) =>
            {
                OTModificada = true;
            },
        };

        try
        {
            // On a null or empty list nothing is cleared, so any controls built earlier stay on
            // screen.
            if (ListaAtributosLibres != null && ListaAtributosLibres.Count > 0)
            {
                // Eliminar todos los atributos libres para que en caso de hacer un refresco
                // no quede el stacklayout apilado unos encima de otros
                (SolapaGeneralVista.FindByName("VistaAtributosLibres") as StackLayout).Children.Clear();

                (SolapaAtributosLibresVista.FindByName("VistaAtributosLibres") as StackLayout).Children.Clear();


                // Attributes with an OrdenAtributo come first, sorted by tab order, then attribute
                // order, then label. Those without one are appended after them, sorted by tab
                // order and label. For example, (tab 1, order 2), (tab 1, null) and (tab 0, order
                // 5) end up as (0, 5), (1, 2), (1, null).
                List<AtributoLibre> lAtributosLibres = ListaAtributosLibres
                        .Where(al => al.OrdenAtributo != null)
                        .OrderBy(al => al.OrdenSolapa)
                        .ThenBy(al => al.OrdenAtributo)
                        .ThenBy(al => al.Etiqueta)
                        .ToList();

                lAtributosLibres.AddRange(
                    ListaAtributosLibres
                        .Where(al => al.OrdenAtributo == null)
                        .OrderBy(al => al.OrdenSolapa)
                        .ThenBy(al => al.Etiqueta)
                        .ToList()
                );

                // Se agrupan los atributosLibres por SOLAPA [TAG: Is String]
                foreach (var solapa in
                    lAtributosLibres
                        .GroupBy(atributoLibre => (atributoLibre.NombreSolapa, atributoLibre.ReferenciaSolapa))
                        .OrderByDescending(solapa => solapa.Key.NombreSolapa is string)
                        .ThenBy(solapa => solapa.Key.NombreSolapa))
                {
                    // Tabs run named ones first, because a descending sort on "is string" puts
                    // true before false, then alphabetically. Groupings inside a tab also run
                    // named ones first, then by OrdenAgrupacion, then by name. For example, (null,
                    // 1), ("B", 2) and ("A", 2) become A, B and then the unnamed one.
                    if (solapa != null && solapa.Count() > 0)
                    {
                        // Se agrupan los atributosLibres por AGRUPACION [TAG: Is String]
                        foreach (var agrupacion in
                            solapa
                                .GroupBy(atributoLibre => (atributoLibre.NombreAgrupacion, atributoLibre.OrdenAgrupacion))
                                .OrderByDescending(agrupacion => agrupacion.Key.NombreAgrupacion is string)
                                .ThenBy(agrupacion => agrupacion.Key.OrdenAgrupacion)
                                .ThenBy(agrupacion => agrupacion.Key.NombreAgrupacion))
                        {
                            // A tab whose ReferenciaSolapa is exactly "general" goes into the
                            // general sub-view. Any other reference, null included, goes into the
                            // attributes tab. A grouping with no name gets the translated
                            // "sinClasificacion" label.
                            if ("general".Equals(solapa.Key.ReferenciaSolapa))
                            {
                                constructorAtributosLibres.CrearAgrupacionAtributosLibres<FichaOTModeloVista>(
                                    SolapaGeneralVista, "VistaAtributosLibres", agrupacion.Key.NombreAgrupacion ?? Recursos.Diccionario.Traductor.Traducir("atributosLibres.sinClasificacion"), agrupacion.ToList()
                                    );
                            }
                            else
                            {
                                // Turns on the separate attributes tab whenever at least one
                                // grouping is placed there.
                                MostrarPestanaAtributosLibres = true;

                                constructorAtributosLibres.CrearAgrupacionAtributosLibres<FichaOTModeloVista>(
                                    SolapaAtributosLibresVista, "VistaAtributosLibres", agrupacion.Key.NombreAgrupacion ?? Recursos.Diccionario.Traductor.Traducir("atributosLibres.sinClasificacion"), agrupacion.ToList()
                                    );
                            }
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // Any failure, such as FindByName not returning a StackLayout, is logged and shown as
            // a translated toast. Controls already built before the failure stay on screen.
            Nucleo.Utilidades.Log.e("Error al crear la lista de Atributos Libres", ex);

            UtilidadesDialogos.Toast(Recursos.Diccionario.Traductor.Traducir("general.errorInterno"));
        }
    }
    #endregion

    void ExpanderFocus(object sender, EventArgs e)
    {
        // Each call flips the value, so two calls restore the starting state.
        BotonExpander = !BotonExpander;
    }
}
