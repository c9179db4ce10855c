using Renrotix.Nucleo.Utilidades;
using Microsoft.Maui.Controls;

namespace Renrotix.Presentacion.Vista.ot2.FichaOT.PopupFichaObjeto;

public partial class SolapaAtributosLibresFichaObjetoVista : ContentView
{
    public readonly OperacionFicha OperacionFicha;

    public SolapaAtributosLibresFichaObjetoVista()
    {
        // Builds the XAML tree; VistaAtributosLibres and ScrollView are null until this runs.
        InitializeComponent();
    }
}
