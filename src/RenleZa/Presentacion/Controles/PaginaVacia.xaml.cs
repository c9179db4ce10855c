using RenleZa.Recursos.Diccionario;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using System.Diagnostics.CodeAnalysis;

namespace RenleZa.Presentacion.Controles;

/// <summary>
/// Muestra que no se tiene elementos a mostrar
/// </summary>
[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class PaginaVacia : ContentView {
    /// <summary>
    /// Icono a mostrar por dedecto
    /// </summary>
    private static readonly string IconoDefecto = "icono_caja_vacia.png";
    /// <summary>
    /// Texto por defecto a mostrar
    /// </summary>
    private static readonly string DescripcionDefecto = Traductor.Traducir("general.noElementosAMostrar");
    /// <summary>
    /// Icono a mostrar
    /// </summary>
    public ImageSource Icono {
        get => ImagenIcono.Source;
        // Null falls back to the default icon, so the image is never left empty.
        set => ImagenIcono.Source = value ?? IconoDefecto;
    }
    /// <summary>
    /// Descripción a mostrar en la página vacia
    /// </summary>
    public string Descripcion {
        get => LabelDescripcion.Text;
        // Null, empty or whitespace-only text falls back to the translated default message.
        set => LabelDescripcion.Text = string.IsNullOrWhiteSpace(value) ? DescripcionDefecto : value;
    }
    /// <summary>
    /// Constructor por defecto
    /// </summary>
    public PaginaVacia() {
        InitializeComponent();
        // Sets the defaults in code after the XAML is loaded; this replaces the text the
        // Descripcion binding in the XAML may have shown.
        CargarDatos();
    }
    /// <summary>
    /// Método que carga los datos predeterminados de la página
    /// </summary>
    private void CargarDatos() {
        ImagenIcono.Source = IconoDefecto;
        LabelDescripcion.Text = DescripcionDefecto;
    }
}
