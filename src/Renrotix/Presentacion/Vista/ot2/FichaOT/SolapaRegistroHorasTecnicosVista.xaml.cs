/*
 * Code-behind for a XAML content view that only loads its markup.
 */
namespace RenleZa.Presentacion.Vista.ot2.FichaOT;

public partial class SolapaRegistroHorasTecnicosVista : ContentView
{
    public SolapaRegistroHorasTecnicosVista()
    {
        InitializeComponent();
    }
}
