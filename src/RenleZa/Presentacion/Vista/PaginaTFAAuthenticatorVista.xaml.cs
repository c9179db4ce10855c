/*
 * Page that keeps the CodigoTFA value in a bindable property mirrored with the view model and
 * returns it through ObtenerCodigoTFA. The required-field notification for CampoCodigoTFA is
 * subscribed when the page appears and removed when it disappears.
 */
using RenleZa.Nucleo.Utilidades;
using RenleZa.Presentacion.ModeloVista;

namespace RenleZa.Presentacion.Vista;

public partial class PaginaTFAAuthenticatorVista: BaseContentPage<PaginaTFAAuthenticatorModeloVista>
{
    public static BindableProperty CodigoTFAProperty = BindableProperty.Create("CodigoTFA", typeof(string), typeof(PaginaTFAAuthenticatorVista), default(string), BindingMode.TwoWay, null, null, null, null);
    public string CodigoTFA
    {
        get => (string)this.GetValue(CodigoTFAProperty);
        set => SetValue(CodigoTFAProperty, value);
    }

    public PaginaTFAAuthenticatorVista(bool puedeIrAtras, bool validarTFA) : base(puedeIrAtras, validarTFA)
    {
        InitializeComponent();

        // The path resolves against the page's BindingContext, and the property's default TwoWay
        // mode carries changes in both directions.
        this.SetBinding(CodigoTFAProperty, nameof(ModeloVista.CodigoTFA));
    }
    
    protected override void OnAppearing()
    {
        base.OnAppearing();
        
        UtilidadesPresentacion.SubscribirNotificacionCampoObligatorio<PaginaTFAAuthenticatorModeloVista>(CampoCodigoTFA);
    }

    protected override void OnDisappearing()
    {
        base.OnDisappearing();
        
        // Pairs with the subscription made in OnAppearing.
        UtilidadesPresentacion.UnSubscribirNotificacionCampoObligatorio<PaginaTFAAuthenticatorModeloVista>(CampoCodigoTFA);
    }

    public string ObtenerCodigoTFA()
    {
        return CodigoTFA;
    }
}
