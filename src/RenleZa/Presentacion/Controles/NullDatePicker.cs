namespace RenleZa.Presentacion.Controles;

/// <summary>
/// Date picker that may hold no date (Date null) until the user picks one, and then shows
/// PlaceholderText instead of a date.
/// </summary>
public class NullDatePicker : DatePicker
{
    /// <summary>
    /// Texto que se muestra cuando no se tiene una fecha escogida
    /// </summary>
    public static readonly BindableProperty PlaceholderTextProperty = BindableProperty.Create(
        nameof(PlaceholderText),
        typeof(string),
        typeof(NullDatePicker),
        null,
        BindingMode.OneWay);

    public string PlaceholderText
    {
        get => (string)GetValue(PlaceholderTextProperty);
        set => SetValue(PlaceholderTextProperty, value);
    }

    /// <summary>
    /// Starts with no date, rather than today's, so an untouched field reads as empty.
    /// </summary>
    public NullDatePicker()
    {
        Date = null;
    }
}
