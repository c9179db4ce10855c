/*
 * Code-behind for a page that holds a two-factor code typed by the user and binds it two-way to
 * the binding context. It registers required-field notifications for the code entry only while the
 * page is visible.
 */
using RenleZa.Presentacion.ModeloVista;
using RenleZa.Nucleo.Utilidades;

namespace RenleZa.Presentacion.Vista;

public partial class PaginaTFAMailVista : BaseContentPage<PaginaTFAMailModeloVista>
{
    public static BindableProperty CodigoTFAProperty = BindableProperty.Create(
        nameof(CodigoTFA),
        typeof(string),
        typeof(PaginaTFAMailVista),
        null,
        BindingMode.TwoWay
        );

    public string CodigoTFA
    {
        get => (string)GetValue(CodigoTFAProperty);
        set => SetValue(CodigoTFAProperty, value);
    }



    public PaginaTFAMailVista(bool puedeIrAtras, bool validarTFA) : base(puedeIrAtras, validarTFA)
    {
        InitializeComponent();

        // Binds the property to the binding context's property named CodigoTFA, so edits flow in
        // both directions.
        this.SetBinding(CodigoTFAProperty, nameof(CodigoTFA));
    }


    protected override void OnAppearing()
    {
        base.OnAppearing();

        // Unsubscribed again in OnDisappearing, so each appearance registers the entry exactly
        // once.
        UtilidadesPresentacion.SubscribirNotificacionCampoObligatorio<PaginaTFAMailModeloVista>(CampoCodigoTFA);
    }


    protected override void OnDisappearing()
    {
        base.OnDisappearing();

        UtilidadesPresentacion.UnSubscribirNotificacionCampoObligatorio<PaginaTFAMailModeloVista>(CampoCodigoTFA);
    }



    public string ObtenerCodigoTFA()
    {
        return CodigoTFA;
    }
}
