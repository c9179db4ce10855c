/*
 * Declares the bindable properties through which a host passes an operation, its object and five
 * true/false flags into this view; each is two-way, so a value changed by the view is written back
 * to the bound source, and each sends changes to its own static handler.
 */
using RenleZa.Nucleo.Modelo;
using RenleZa.Nucleo.Utilidades;

namespace RenleZa.Presentacion.Vista.ot2.FichaOT;

public partial class SolapaGeneralVista : ContentView
{

    /// <summary>
    /// The handler is registered as propertyChanging, so MAUI runs it before the new value is
    /// stored, while the property still returns the old one.
    /// </summary>
    public static BindableProperty OperacionProperty = BindableProperty.Create(
        nameof(Operacion),
        typeof(OperacionFicha),
        typeof(SolapaGeneralVista),
        null,
        BindingMode.TwoWay,
        propertyChanging: OnOperacionPropertyChanged);

    public static BindableProperty ObjetoProperty = BindableProperty.Create(
        nameof(Objeto),
        typeof(Objeto),
        typeof(SolapaGeneralVista),
        null,
        BindingMode.TwoWay,
        propertyChanging: OnObjetoPropertyChanged);

    public static BindableProperty MasDeUnObjetoProperty = BindableProperty.Create(
        nameof(MasDeUnObjeto),
        typeof(bool),
        typeof(SolapaGeneralVista),
        null,
        BindingMode.TwoWay,
        propertyChanging: OnMasDeUnObjetoPropertyChanged);

    /// <summary>
    /// This flag and the three after it follow one pattern: a two-way bool whose changing handler
    /// runs before the stored value switches.
    /// </summary>
    public static BindableProperty MotivoParadaObligatorioProperty = BindableProperty.Create(
        nameof(MotivoParadaObligatorio),
        typeof(bool),
        typeof(SolapaGeneralVista),
        null,
        BindingMode.TwoWay,
        propertyChanging: OnMotivoParadaObligatorioPropertyChanged);

    public static BindableProperty TipoServicioObligatorioProperty = BindableProperty.Create(
        nameof(TipoServicioObligatorio),
        typeof(bool),
        typeof(SolapaGeneralVista),
        null,
        BindingMode.TwoWay,
        propertyChanging: OnTipoServicioObligatorioPropertyChanged);

    /// <summary>
    /// The handler's name does not match the property's name, so trace changes through the
    /// handler's name.
    /// </summary>
    public static BindableProperty ZonaObligatoriaProperty = BindableProperty.Create(
        nameof(ZonaObligatoria),
        typeof(bool),
        typeof(SolapaGeneralVista),
        null,
        BindingMode.TwoWay,
        propertyChanging: OnZonaObligatorioObligatorioPropertyChanged);

    public static BindableProperty ComentarioTecnicosObligatorioProperty = BindableProperty.Create(
        nameof(ComentarioTecnicosObligatorio),
        typeof(bool),
        typeof(SolapaGeneralVista),
        null,
        BindingMode.TwoWay,
        propertyChanging: OnComentarioTecnicosObligatorioPropertyChanged);
}
