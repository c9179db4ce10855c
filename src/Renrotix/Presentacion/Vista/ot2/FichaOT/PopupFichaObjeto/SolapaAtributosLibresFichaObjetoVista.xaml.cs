/*
 * A MAUI content view whose constructor only loads the controls declared in its XAML markup.
 */
using RenleZa.Nucleo.Utilidades;
using Microsoft.Maui.Controls;

namespace RenleZa.Presentacion.Vista.ot2.FichaOT.PopupFichaObjeto;

public partial class SolapaAtributosLibresFichaObjetoVista : ContentView
{
    public readonly OperacionFicha OperacionFicha;

    public SolapaAtributosLibresFichaObjetoVista()
    {
        // Runs first so named XAML elements exist before any code touches them.
        InitializeComponent();
    }
}
