/*
 * MAUI content view whose layout comes from its paired XAML.
 */
using Microsoft.Maui.Controls;

namespace RenleZa.Presentacion.Vista.ot2.FichaOT;

public partial class SolapaMaterialesVista : ContentView
{
    public SolapaMaterialesVista()
    {
        // Builds the XAML-declared controls; named elements stay null until this runs.
        InitializeComponent();
    }
}
