using CommunityToolkit.Maui.Views;

using Renrotix.Nucleo.Datos;
using Renrotix.Nucleo.Elementos;
using Renrotix.Nucleo.Modelo.general;
using Renrotix.Nucleo.Modelo.ot2;
using Renrotix.Presentacion.ModeloVista.ot2;
using Renrotix.Presentacion.Vista.Elemento;


namespace Renrotix.Presentacion.Vista.ot2;

public partial class PopupClasificacionVista : BasePopup<PopupClasificacionModeloVista>
{
    /// <summary>
    /// Passes the classification callback interface to the base popup, which ties it to the view
    /// model for returning the chosen classification.
    /// </summary>
    public PopupClasificacionVista(Interfaz<ClasificacionesMisOTS> clasificacion) : base(clasificacion)
    {
        // Builds the controls from the XAML layout; without it the popup shows no content.
        InitializeComponent();
    }
}
