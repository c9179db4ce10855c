/*
 * Declares the bindable properties of the request form page, so bindings can supply a list of
 * AtributoLibre items, required flags for description and location, an empty-line toggle and an
 * OperacionFicha value. Most are two-way, so values set on the page flow back to the bound source.
 * Four of them hand each value change to a static callback.
 */
using RenleZa.Nucleo.Modelo;
using RenleZa.Nucleo.Modelo.AtributosLibres;
using RenleZa.Nucleo.Utilidades;
using RenleZa.Presentacion.ModeloVista;
using RenleZa.Recursos;

namespace RenleZa.Presentacion.Vista;

public partial class FormularioSolicitudVista : BaseContentPage<FormularioSolicitudModeloVista>
{
    /// <summary>
    /// Every change of the list calls OnListaAtributosLibresPropertyChanged, and the default is an
    /// empty list rather than null.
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
    /// Defaults to false, so the description stays optional until a binding sets it; changes reach
    /// ObligatorioCampoDescripcionPropertyChanged.
    /// </summary>
    public static readonly BindableProperty ObligatorioCampoDescripcionProperty
        = BindableProperty.Create(nameof(ObligatorioCampoDescripcion),
                                  typeof(bool),
                                  typeof(FormularioSolicitudVista),
                                  false,
                                  BindingMode.TwoWay,
                                  propertyChanged: ObligatorioCampoDescripcionPropertyChanged);

    public static readonly BindableProperty ObligatorioCampoUbicacionProperty = BindableProperty.Create(
                                nameof(ObligatorioCampoUbicacion),
                                typeof(bool),
                                typeof(FormularioSolicitudVista),
                                false,
                                BindingMode.TwoWay,
                                propertyChanged: ObligatorioCampoUbicacionPropertyChanged
    );

    /// <summary>
    /// Unlike the two required flags, this one registers no change callback.
    /// </summary>
    public static readonly BindableProperty MostrarLineaVaciaProperty = BindableProperty.Create(
                                nameof(MostrarLineaVacia),
                                typeof(bool),
                                typeof(FormularioSolicitudVista),
                                false,
                                BindingMode.TwoWay
    );

    /// <summary>
    /// Registered with propertyChanging, so OnOperacionPropertyChanged runs before the new value is
    /// stored; it uses the default binding mode and starts at Alta.
    /// </summary>
    public static BindableProperty OperacionProperty = BindableProperty.Create(
                                nameof(Operacion),
                                typeof (OperacionFicha),
                                typeof(FormularioSolicitudVista),
                                OperacionFicha.Alta,
                                propertyChanging: OnOperacionPropertyChanged
    );

    /// <summary>
    /// Read once when the type initializes, so every instance shares this placeholder color.
    /// </summary>
    private static readonly Color PlaceHolderColorAtributos = RecursosInfo.GrisClaro;
}
