/*
 * An Entry subclass that adds a bindable TextAlignment of its own enum type, defaulting to Start.
 * The class stores the value and applies none of it itself.
 */
namespace RenleZa.Presentacion.Controles;

public class EntryWithoutBorders : Entry
{
    public static readonly BindableProperty TextAlignmentProperty =
        BindableProperty.Create(nameof(TextAlignment), typeof(EntryWithoutBordersTextAlignment), typeof(EntryWithoutBorders),
        EntryWithoutBordersTextAlignment.Start, propertyChanged: null);


    public EntryWithoutBordersTextAlignment TextAlignment
    {
        get => (EntryWithoutBordersTextAlignment)GetValue(TextAlignmentProperty);
        set => SetValue(TextAlignmentProperty, value);
    }
}
