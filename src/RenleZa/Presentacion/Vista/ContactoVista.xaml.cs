/*
 * Page that builds its own contact view model, binds to it, and hands the page's appearing and
 * disappearing events to it.
 */
using RenleZa.Presentacion.ModeloVista;

namespace RenleZa.Presentacion.Vista;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class ContactoVista : ContentPage
{
    BaseModeloVista ModeloVista;
    public ContactoVista()
    {
        ModeloVista = new ContactoModeloVista();

        InitializeComponent();

        // Set after InitializeComponent, so the XAML bindings resolve against this view model.
        BindingContext = ModeloVista;
    }

    protected override void OnAppearing()
    {
        ModeloVista.OnAppearing();
    }

    protected override void OnDisappearing()
    {
        ModeloVista.OnDisappearing();
    }
}
