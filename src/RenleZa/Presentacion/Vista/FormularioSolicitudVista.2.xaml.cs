using RenleZa.Ext;
using RenleZa.Nucleo.Modelo;
using RenleZa.Nucleo.Modelo.AtributosLibres;
using RenleZa.Nucleo.Utilidades;
using RenleZa.Presentacion.ModeloVista;
using RenleZa.Recursos;
using RenleZa.Servicios;

namespace RenleZa.Presentacion.Vista;

public partial class FormularioSolicitudVista : BaseContentPage<FormularioSolicitudModeloVista>
{
    /// <summary>
    /// Default value is a single List instance created once for the static property, so every form
    /// that never sets the list shares that same object; mutating it affects all instances.
    /// </summary>
    public static readonly BindableProperty ListaAtributosLibresProperty = BindableProperty.Create(
                                nameof(ListaAtributosLibres),
                                typeof(List<AtributoLibre>),
                                typeof(FormularioSolicitudVista),
                                new List<AtributoLibre>(),
                                BindingMode.TwoWay,
                                propertyChanged: OnListaAtributosLibresPropertyChanged
    );

    /// <summary>
    /// Defaults to false, so the description is optional unless the embedding page sets it.
    /// </summary>
    public static readonly BindableProperty ObligatorioCampoDescripcionProperty
        = BindableProperty.Create(nameof(ObligatorioCampoDescripcion),
                                  typeof(bool),
                                  typeof(FormularioSolicitudVista),
                                  false,
                                  BindingMode.TwoWay,
                                  propertyChanged: ObligatorioCampoDescripcionPropertyChanged);

    /// <summary>
    /// Defaults to false, so the location is optional unless the embedding page sets it.
    /// </summary>
    public static readonly BindableProperty ObligatorioCampoUbicacionProperty = BindableProperty.Create(
                                nameof(ObligatorioCampoUbicacion),
                                typeof(bool),
                                typeof(FormularioSolicitudVista),
                                false,
                                BindingMode.TwoWay,
                                propertyChanged: ObligatorioCampoUbicacionPropertyChanged
    );

    /// <summary>
    /// No change callback, so this value is not pushed to the view model here; only bindings that
    /// read it see changes.
    /// </summary>
    public static readonly BindableProperty MostrarLineaVaciaProperty = BindableProperty.Create(
                                nameof(MostrarLineaVacia),
                                typeof(bool),
                                typeof(FormularioSolicitudVista),
                                false,
                                BindingMode.TwoWay
    );

    /// <summary>
    /// Registered with propertyChanging, so the callback runs before the new value is stored.
    /// Defaults to Alta when the embedding page does not set it.
    /// </summary>
    public static BindableProperty OperacionProperty = BindableProperty.Create(
                                nameof(Operacion),
                                typeof (OperacionFicha),
                                typeof(FormularioSolicitudVista),
                                OperacionFicha.Alta,
                                propertyChanging: OnOperacionPropertyChanged
    );

    private static readonly Color PlaceHolderColorAtributos = RecursosInfo.GrisClaro;

    /// <summary>
    /// Ventana para la operación de elaboración y operación de despliegue de una nueva solicitud
    /// </summary>
    public FormularioSolicitudVista() : base(new FormularioSolicitudModeloVista())
	{
		// Must run before any binding in the page markup can resolve against the controls it
		// creates.
		InitializeComponent();
	}

    private static void OnOperacionPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
    }

    /// <summary>
    /// Se capturan los cambios de los valores de ObligatorioCampoCampoDescripcion desde la capa de presentación (xaml)
    /// y se sincroniza con el modelo de vista para actualizar las propiedades del componente de entrada de Solicitud
    /// </summary>
    /// <param name="bindable"></param>
    /// <param name="oldValue"></param>
    /// <param name="newValue"></param>
    private static void ObligatorioCampoDescripcionPropertyChanged(BindableObject bindable,
                                                                   object oldValue,
                                                                   object newValue)
    {
        // The pattern check guards the cast of bindable; any other BindableObject is ignored.
        // newValue is cast directly because the property is typed bool, so it is never null.
        if (bindable is FormularioSolicitudVista formularioSolicitud)
        {
            // The null-conditional means a change arriving while ModeloVista is null is dropped,
            // not queued; it is not re-applied later by this class.
            formularioSolicitud.ModeloVista?.SetObligatorioCampoDescripcion((bool)newValue);
        }
    }

    /// <summary>
    /// Se capturan los cambios de los valores de ObligatorioCampoUbicacion desde la capa de presentación (xaml)
    /// y se sincroniza con el modelo de vista para actualizar las propiedades del componente de entrada de Solicitud
    /// </summary>
    /// <param name="bindable"></param>
    /// <param name="oldValue"></param>
    /// <param name="newValue"></param>
    private static void ObligatorioCampoUbicacionPropertyChanged(BindableObject bindable,
                                                                 object oldValue,
                                                                 object newValue)
    {
        // Same rule as the description flag: only this view type is handled, and the value is
        // forwarded only when the view model exists.
        if (bindable is FormularioSolicitudVista formularioSolicitud)
        {
            formularioSolicitud.ModeloVista?.SetObligatorioCampoUbicacion((bool)newValue);
        }
    }

    /// <summary>
    /// Se capturan los cambios de los atributos libres desde la capa de presentación (xaml)
    /// y se sincronizan con el modelo de vista para actualizar las propiedades del componente de entrada de Solicitud
    /// </summary>
    /// <param name="bindable"></param>
    /// <param name="oldValue"></param>
    /// <param name="newValue"></param>
    private static void OnListaAtributosLibresPropertyChanged(BindableObject bindable,
                                                              object oldValue,
                                                              object newValue)
    {
        if (bindable is FormularioSolicitudVista formularioSolicitud)
        {
            // Reads the property back rather than using newValue; both refer to the value just
            // assigned, and it reaches the view model only when that has been set.
            formularioSolicitud.ModeloVista?.SetAtributosLibres(formularioSolicitud.ListaAtributosLibres);
        }
    }
}
