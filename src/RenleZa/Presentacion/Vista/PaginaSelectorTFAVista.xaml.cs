/*
 * Exposes the two-factor method and code held by the page's view model as two-way bindable string
 * properties, so outside code can read them from the page. The constructor binds each property to
 * the same-named view model property, and the two getter methods return the current bound values.
 */
using RenleZa.Presentacion.Converter;
using RenleZa.Presentacion.ModeloVista;
using RenleZa.Recursos.Diccionario;
using Microsoft.Maui.Controls.PlatformConfiguration.iOSSpecific;


namespace RenleZa.Presentacion.Vista;

public partial class PaginaSelectorTFAVista : BaseContentPage<PaginaSelectorTFAModeloVista>
{
    /// <summary>
    /// Two-way mode lets a value set on the page flow back to the view model, and the other way
    /// round; the default is null until a value arrives.
    /// </summary>
    public static BindableProperty CodigoTFAProperty =
    BindableProperty.Create(nameof(CodigoTFA), typeof(string), typeof(PaginaSelectorTFAVista), null, BindingMode.TwoWay);

    public string CodigoTFA
    {
        get => (string)GetValue(CodigoTFAProperty);
        set => SetValue(CodigoTFAProperty, value);
    }

    public static BindableProperty MetodoTFAProperty =
    BindableProperty.Create(nameof(MetodoTFA), typeof(string), typeof(PaginaSelectorTFAVista), null, BindingMode.TwoWay);

    public string MetodoTFA
    {
        get => (string)GetValue(MetodoTFAProperty);
        set => SetValue(MetodoTFAProperty, value);
    }

    public PaginaSelectorTFAVista(bool validarTFA) : base(validarTFA)
    {
        InitializeComponent();

        // These binding paths resolve against the page's BindingContext, so the values stay null
        // until that context has these properties.
        this.SetBinding(MetodoTFAProperty, nameof(PaginaSelectorTFAModeloVista.MetodoTFA));
        this.SetBinding(CodigoTFAProperty, nameof(PaginaSelectorTFAModeloVista.CodigoTFA));
    }

    /// <summary>
    /// Returns null if no code has been bound or set yet.
    /// </summary>
    public string ObtenerCodigoTFA()
    {
        return CodigoTFA;
    }

    public string ObtenerMetodoTFA()
    {
        return MetodoTFA;
    }
}
