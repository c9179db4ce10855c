/*
 * Highlights one tapped task cell at a time: each tap first resets the previously highlighted cell
 * to a transparent background, black labels and the AzulClaroRenrotix checkbox color, then paints
 * the tapped cell AzulHumoRenrotix with RenrotixBlanco text and checkbox. lastCell is the only
 * state carried between taps.
 */
using RenleZa.Recursos;

namespace RenleZa.Presentacion.Vista.ot2.FichaOT;

public partial class SolapaTareasVista : ContentView
{
    public Color HighlighTextColor { get; set; } = Colors.Black;
    
    /// <summary>
    /// Cell currently highlighted; null until the first tap, so the reset block is skipped then.
    /// </summary>
    ViewCell lastCell;
    
    public SolapaTareasVista()
    {
        InitializeComponent();
        HighlighTextColor = Colors.Black;
    }

    void ViewCell_Tapped(object sender, EventArgs e)
    {
        // The reset runs before the new highlight, so tapping the same cell again resets it and
        // then highlights it again.
        if (lastCell != null)
        {
            lastCell.View.BackgroundColor = Colors.Transparent;
            HighlighTextColor = Colors.Black;
            
            ((Label)lastCell.View.FindByName("Nombre")).TextColor = HighlighTextColor;
            ((Label)lastCell.View.FindByName("Lectura")).TextColor = HighlighTextColor;
            ((Label)lastCell.View.FindByName("Referencia")).TextColor = HighlighTextColor;
            ((CheckBox)lastCell.View.FindByName("Completado")).Color = RecursosInfo.AzulClaroRenrotix;
        }
        
        var viewCell = (ViewCell)sender;
        // A cell without a view is not highlighted, and lastCell keeps pointing at the previous
        // cell, which has already been reset.
        if (viewCell.View != null)
        {
            viewCell.View.BackgroundColor = RecursosInfo.AzulHumoRenrotix;
            lastCell = viewCell;
            // HighlighTextColor is a plain auto-property that raises no change notification, so
            // the labels and checkbox are recolored directly below.
            HighlighTextColor = RecursosInfo.RenrotixBlanco;
            
            ((Label)lastCell.View.FindByName("Nombre")).TextColor = HighlighTextColor;
            ((Label)lastCell.View.FindByName("Lectura")).TextColor = HighlighTextColor;
            ((Label)lastCell.View.FindByName("Referencia")).TextColor = HighlighTextColor;
            ((CheckBox)lastCell.View.FindByName("Completado")).Color = HighlighTextColor;
        }
    }
}
