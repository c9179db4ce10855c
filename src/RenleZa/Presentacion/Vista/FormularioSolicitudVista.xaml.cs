/*
 * Code-behind for a request form page that serves both a new request and an existing one, each
 * constructor building its own view model and making it the binding context. The page mirrors five
 * view-model values (free attributes, whether description and location are required, the
 * empty-line flag and the operation) into its own bindable properties. The static change handlers
 * here rebuild the custom-attribute section or toggle required-field notifications on the matching
 * entry. Text entries strip emoticons as the user types, and the description shows a live
 * character counter. Page appearing and disappearing events are forwarded to the view model.
 */
using RenleZa.Nucleo;
using RenleZa.Nucleo.Modelo;
using RenleZa.Nucleo.Modelo.AtributosLibres;
using RenleZa.Nucleo.Utilidades;
using RenleZa.Presentacion.ModeloVista;
using RenleZa.Recursos;
using RenleZa.Recursos.Diccionario;

namespace RenleZa.Presentacion.Vista;

public partial class FormularioSolicitudVista : BaseContentPage<FormularioSolicitudModeloVista>
{
    /// <summary>
    /// Typed as the base view model so lifecycle calls go through it; it holds the instance built
    /// by whichever constructor ran.
    /// </summary>
    private readonly BaseModeloVista ModeloVista;

    public List<AtributoLibre> ListaAtributosLibres
    {
        get { return (List<AtributoLibre>)GetValue(ListaAtributosLibresProperty); }
        set { SetValue(ListaAtributosLibresProperty, value); }
    }
    public bool ObligatorioCampoDescripcion
    {
        get { return (bool)GetValue(ObligatorioCampoDescripcionProperty); }
        set { SetValue(ObligatorioCampoDescripcionProperty, value); }
    }
    public bool ObligatorioCampoUbicacion
    {
        get { return (bool)GetValue(ObligatorioCampoUbicacionProperty); }
        set { SetValue(ObligatorioCampoUbicacionProperty, value); }
    }
    public bool MostrarLineaVacia
    {
        get { return (bool)GetValue(MostrarLineaVaciaProperty); }
        set { SetValue(MostrarLineaVaciaProperty, value); }
    }
    public OperacionFicha Operacion
    {
        get { return (OperacionFicha)GetValue(OperacionProperty); }
        set { SetValue(OperacionProperty, value); }
    }

    public TipoServicio Servicio { get; }

    /// <summary>
    /// Order matters: the view model exists before bindings are registered, BindingContext is
    /// assigned after InicializarComponentes sets them up, and ConfiguracionFicha runs last so the
    /// required flags it reads already carry the view model's values.
    /// </summary>
    public FormularioSolicitudVista(TipoServicio servicio) : base(servicio)
    {
        ModeloVista = new FormularioSolicitudModeloVista(servicio);
        InitializeComponent();
        InicializarComponentesFormularioVacio();
        BindingContext = ModeloVista;
        ConfiguracionFicha();
    }
    /// <summary>
    /// Opens an existing request; unlike the new-request constructor it does not call
    /// ConfiguracionFicha, so required-field subscriptions and the counter text come only from the
    /// property-change handlers and TextChanged.
    /// </summary>
    public FormularioSolicitudVista(Solicitud solicitud, Func<Task> funcRecargarListaSolicitudes = null) : base(solicitud, funcRecargarListaSolicitudes)
    {
        ModeloVista = new FormularioSolicitudModeloVista(solicitud, funcRecargarListaSolicitudes);
        InitializeComponent();
        InicializarComponentesFormularioSolicitud();
        BindingContext = ModeloVista;
    }

    /// <summary>
    /// Shared by both constructors. Each date wrapper is paired twice, once with its time picker
    /// and once with its date picker. The SetBinding calls bind by view-model property name, so
    /// they resolve only once BindingContext is a FormularioSolicitudModeloVista.
    /// </summary>
    private void InicializarComponentes()
    {
        UtilidadesPresentacion.AddFocusAtributoAVistaAtributo(VistaEntradaAsunto, EntradaAsunto);

        UtilidadesPresentacion.AddFocusAtributoAVistaAtributo(VistaEntradaDescripcion, EntradaDescripcion);

        UtilidadesPresentacion.AddFocusAtributoAVistaAtributo(VistaDatePickerFechaEntregaPrevista, TimePickerFechaEntregaPrevista);
        UtilidadesPresentacion.AddFocusAtributoAVistaAtributo(VistaDatePickerFechaEntregaPrevista, DatePickerFechaEntregaPrevista);

        UtilidadesPresentacion.AddFocusAtributoAVistaAtributo(VistaDatePickerFechaRegistro, TimePickerFechaRegistro);
        UtilidadesPresentacion.AddFocusAtributoAVistaAtributo(VistaDatePickerFechaRegistro, DatePickerFechaRegistro);

        UtilidadesPresentacion.AddFocusAtributoAVistaAtributo(VistaEntradaUbicacion, EntradaUbicacion);

        CarrouselFotos.ItemTemplate = CrearPlantillaImagenCarrousel();

        this.SetBinding(ListaAtributosLibresProperty, nameof(FormularioSolicitudModeloVista.ListaAtributosLibres));
        this.SetBinding(ObligatorioCampoDescripcionProperty, nameof(FormularioSolicitudModeloVista.ObligatorioDescripcion));
        this.SetBinding(ObligatorioCampoUbicacionProperty, nameof(FormularioSolicitudModeloVista.ObligatorioUbicacion));
        this.SetBinding(MostrarLineaVaciaProperty, nameof(FormularioSolicitudModeloVista.MostrarLineaVacia));
        this.SetBinding(OperacionProperty, nameof(FormularioSolicitudModeloVista.Operacion));
    }

    #region CONSTRUCTOR
    private void InicializarComponentesFormularioVacio()
    {
        InicializarComponentes();
    }
    /// <summary>
    /// Subscribes notifications for fields already mandatory at construction, then fills the
    /// description counter, e.g. "0/500" for an empty entry with MaxLength 500.
    /// </summary>
    private void ConfiguracionFicha()
    {
        if (ObligatorioCampoDescripcion)
        {
            UtilidadesPresentacion.SubscribirNotificacionCampoObligatorio<FormularioSolicitudModeloVista>(EntradaDescripcion);
        }

        if (ObligatorioCampoUbicacion)
        {
            UtilidadesPresentacion.SubscribirNotificacionCampoObligatorio<FormularioSolicitudModeloVista>(EntradaUbicacion);
        }
        
        NumeroCaracteresDescripcion.Text = CalcularTextoNumeroCaracteresDescripcion();
    }
    #endregion

    #region GESTION
    private void InicializarComponentesFormularioSolicitud()
    {
        InicializarComponentes();
    }
    #endregion

    #region EVENTOS

    /// <summary>
    /// If emoticons were removed, writing the text back raises TextChanged once more, and that
    /// second pass finds nothing left to strip.
    /// </summary>
    private void EntradaAsunto_TextChanged(object sender, TextChangedEventArgs e)
    {
        EntradaAsunto.Text = UtilidadesTexto.EliminarEmoticonos(EntradaAsunto.Text);
    }

    private void EntradaDescripcion_TextChanged(object sender, TextChangedEventArgs e)
    {
        EntradaDescripcion.Text = UtilidadesTexto.EliminarEmoticonos(EntradaDescripcion.Text);
        // Refreshed after filtering, so the counter reflects the stripped length.
        NumeroCaracteresDescripcion.Text = CalcularTextoNumeroCaracteresDescripcion();
    }

    static void OnOperacionPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
    }
    #endregion

    /// <summary>
    /// Assigns the label as well as returning the string, so callers that assign the result set it
    /// twice to the same value. Null text counts as zero: "hola" with MaxLength 200 gives "4/200".
    /// </summary>
    private string CalcularTextoNumeroCaracteresDescripcion()
    {
        return NumeroCaracteresDescripcion.Text = (EntradaDescripcion.Text ?? "").Length + "/" + EntradaDescripcion.MaxLength;
    }

    /// <summary>
    /// Rebuilds the section from scratch on each call; the StackLayout is emptied first so repeated
    /// calls don't stack duplicate groups.
    /// </summary>
    private void CrearListaAtributosLibres()
    {
        var CamposPersonalizados = this.Formulario.FindByName("CamposPersonalizados") as StackLayout;

        CamposPersonalizados.Children.Clear();

        // Operacion is passed by property name so generated controls can bind to this page's
        // operation; both titles use the same colour resource.
        var constructorAL = new ConstructorAtributosLibres()
        {
            BindingOperacion = nameof(Operacion),
            ColorTituloAgrupacion = RecursosInfo.LilaOBNEVO,
            ColorTituloAtributo = RecursosInfo.LilaOBNEVO
        };

        // Any failure while building is logged and shown as a generic translated toast; groups
        // added before the failure stay on screen.
        try
        {
            if (ListaAtributosLibres != null && ListaAtributosLibres.Count > 0)
            {
                // Attributes with an OrdenAtributo come first, sorted by tab order, attribute
                // order, then label; those without one follow, sorted by tab order and label. E.g.
                // A(solapa 1, orden 2), B(solapa 2, orden 1), C(solapa 1, no orden) yields A, B,
                // C.
                List<AtributoLibre> atributosConOrdenNoNulo = ListaAtributosLibres.Where(al => al.OrdenAtributo != null).OrderBy(al => al.OrdenSolapa).ThenBy(al => al.OrdenAtributo).ThenBy(al => al.Etiqueta).ToList();
                List<AtributoLibre> atributosConOrdenNulo = ListaAtributosLibres.Where(al => al.OrdenAtributo == null).OrderBy(al => al.OrdenSolapa).ThenBy(al => al.Etiqueta).ToList();

                var listaAtributos = atributosConOrdenNoNulo;
                listaAtributos.AddRange(atributosConOrdenNulo);

                // A new request only shows a subset: on newer Renrotix versions just the attributes of
                // the tab referenced as SOLICITUD_SOLAPA1, otherwise only attributes that belong
                // to a named group.
                if (Operacion == OperacionFicha.Alta)
                {
                    if (UtilidadesSeguridad.ComprobarVersionRenrotixMayorIgual(Ajustes.VersionRenrotix, Constantes.VERSION_RENROTIX_12_6))
                    {
                        // Calling Equals on the literal means attributes with a null
                        // ReferenciaSolapa are simply excluded rather than throwing.
                        listaAtributos = listaAtributos.Where(al => "SOLICITUD_SOLAPA1".Equals(al.ReferenciaSolapa)).ToList();
                    }
                    else
                    {
                        listaAtributos = listaAtributos.Where(al => al.NombreAgrupacion != null).ToList();
                    }
                }

                // Tabs are keyed by name plus reference; named tabs come before unnamed ones, then
                // alphabetically by name. The earlier sort survives inside each tab because
                // GroupBy keeps source order.
                var solapasPaginaPrincipal = listaAtributos
                    .GroupBy(atributoLibre => (atributoLibre.NombreSolapa, atributoLibre.ReferenciaSolapa), atributoLibre => atributoLibre)
                    .OrderByDescending(solapa => solapa.Key.Item1 != null)
                    .ThenBy(solapa => solapa.Key.Item1);
                foreach (var atributosEnSolapaPrincipal in solapasPaginaPrincipal)
                {
                    if (atributosEnSolapaPrincipal != null && atributosEnSolapaPrincipal.Count() > 0)
                    {
                        // Within a tab, named groups come first, ordered by OrdenAgrupacion then
                        // name. Unnamed attributes with different OrdenAgrupacion values form
                        // separate groups after them.
                        var grupos = atributosEnSolapaPrincipal
                            .GroupBy(atributoLibre => (atributoLibre.NombreAgrupacion, atributoLibre.OrdenAgrupacion), atributoLibre => atributoLibre)
                            .OrderByDescending(agrupacion => agrupacion.Key.Item1 != null)
                            .ThenBy(agrupacion => agrupacion.Key.OrdenAgrupacion).ThenBy(agrupacion => agrupacion.Key.Item1);

                        foreach (var agrupacion in grupos)
                        {
                            // Every group is appended to the same container: nameof yields
                            // "CamposPersonalizados", the name searched above. Unnamed groups get
                            // the translated unclassified title.
                            constructorAL.CrearAgrupacionAtributosLibres<FormularioSolicitudModeloVista>(Formulario, nameof(CamposPersonalizados), agrupacion.Key.Item1 ?? Traductor.Traducir("atributosLibres.sinClasificacion"), agrupacion.ToList());
                        }
                    }

                }
            }
        }
        catch (Exception e)
        {
            Log.e("Error al crear la lista de Atributos Libres", e);
            UtilidadesDialogos.Toast(Traductor.Traducir("general.errorInterno"));
        }
    }

    /// <summary>
    /// Lifecycle work lives in the view model; the page only forwards the call.
    /// </summary>
    protected override void OnAppearing()
    {
        ModeloVista.OnAppearing();
    }

    /// <summary>
    /// Forwarded the same way as OnAppearing.
    /// </summary>
    protected override void OnDisappearing()
    {
        ModeloVista.OnDisappearing();
    }

    /// <summary>
    /// Does nothing for any other bindable type; otherwise it rebuilds the section, reading the
    /// list back through the property rather than from newValue.
    /// </summary>
    static void OnListaAtributosLibresPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var vista = bindable as FormularioSolicitudVista;
        if (vista != null)
        {
            vista.CrearListaAtributosLibres();
        }
    }

    /// <summary>
    /// Adds or removes the required-field notification on the description entry to match the new
    /// flag; non-bool values are ignored.
    /// </summary>
    static void ObligatorioCampoDescripcionPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var vista = bindable as FormularioSolicitudVista;
        if (vista != null && newValue is bool)
        {
            var obligatorio = (bool)newValue;
            if (obligatorio)
            {
                UtilidadesPresentacion.SubscribirNotificacionCampoObligatorio<FormularioSolicitudModeloVista>(vista.EntradaDescripcion);
            }
            else
            {
                UtilidadesPresentacion.UnSubscribirNotificacionCampoObligatorio<FormularioSolicitudModeloVista>(vista.EntradaDescripcion);
            }
        }
    }
    /// <summary>
    /// Same as the description handler, applied to the location entry.
    /// </summary>
    static void ObligatorioCampoUbicacionPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var vista = bindable as FormularioSolicitudVista;
        if (vista != null && newValue is bool)
        {
            var obligatorio = (bool)newValue;
            if (obligatorio)
            {
                UtilidadesPresentacion.SubscribirNotificacionCampoObligatorio<FormularioSolicitudModeloVista>(vista.EntradaUbicacion);
            }
            else
            {
                UtilidadesPresentacion.UnSubscribirNotificacionCampoObligatorio<FormularioSolicitudModeloVista>(vista.EntradaUbicacion);
            }
        }
    }

    /// <summary>
    /// Any scroll sets the flag to true; nothing in this page sets it back to false.
    /// </summary>
    void ScrollView_Scrolled(System.Object sender, Microsoft.Maui.Controls.ScrolledEventArgs e)
    {
        MostrarLineaVacia = true;
    }
}
