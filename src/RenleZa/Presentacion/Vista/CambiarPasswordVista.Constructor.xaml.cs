/*
 * Builds a page on a base typed by its view model, loading its XAML on construction and declaring
 * a string bindable property.
 */
namespace RenleZa.Presentacion.Vista;

using RenleZa.Nucleo.Servicio;
using RenleZa.Presentacion.ModeloVista;
using System.Reactive.Linq;
using static RenleZa.Recursos.ConstantesRecursos;
using static RenleZa.Recursos.VariablesGlobales;
using RenleZa.Recursos;
using RenleZa.Presentacion.Controles;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class CambiarPasswordVista : BaseContentPage<CambiarPasswordModeloVista>
{
    public CambiarPasswordVista()
    {
        // Loads the compiled XAML so its named elements exist before any later use.
        this.InitializeComponent();
    }

    /// <summary>
    /// Defaults to null and binds two-way, so edits flow back to the source without a mode set on
    /// each binding.
    /// </summary>
    public static BindableProperty PasswordNuevoCambiadoProperty =
                            BindableProperty.Create(nameof(PasswordNuevoCambiado), typeof(string), typeof(LoginVista), null, BindingMode.TwoWay);
}
