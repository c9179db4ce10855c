/*
 * A Picker with three extra bindable values: HideBorder, TextAlignment and PlaceholderColor. The
 * defaults are a shown border, left alignment and no placeholder colour. The class only stores
 * these values and applies none of them itself.
 */
namespace RenleZa.Presentacion.Controles;

public class CustomPicker : Picker
{
    public static readonly BindableProperty HideBorderProperty =
        BindableProperty.Create(nameof(HideBorder), typeof(bool), typeof(CustomPicker),
        false, propertyChanged: null);

    public static readonly BindableProperty TextAlignmentProperty =
        BindableProperty.Create(nameof(TextAlignment), typeof(CustomPickerTextAlignment), typeof(CustomPicker),
        CustomPickerTextAlignment.Left, propertyChanged: null);

    /// <summary>
    /// The default is null, so reading PlaceholderColor before it is set returns null.
    /// </summary>
    public static readonly BindableProperty PlaceholderColorProperty =
        BindableProperty.Create(nameof(PlaceholderColor), typeof(Color), typeof(CustomPicker),
        null, propertyChanged: null);


    public bool HideBorder
    {
        get => (bool)GetValue(HideBorderProperty);
        set => SetValue(HideBorderProperty, value);
    }

    public CustomPickerTextAlignment TextAlignment
    {
        get => (CustomPickerTextAlignment)GetValue(TextAlignmentProperty);
        set => SetValue(TextAlignmentProperty, value);
    }

    public Color PlaceholderColor
    {
        get => (Color)GetValue(PlaceholderColorProperty);
        set => SetValue(PlaceholderColorProperty, value);
    }
}
