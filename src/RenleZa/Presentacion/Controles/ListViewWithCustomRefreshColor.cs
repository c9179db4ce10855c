/*
 * A ListView that carries two extra bindable colors, one for the pull-to-refresh indicator and one
 * for its background, both white by default.
 */
namespace RenleZa.Presentacion.Controles;
public class ListViewWithCustomRefreshColor : ListView
{
    public Color RefreshColor
	{
		get => (Color)GetValue(RefreshColorProperty);
		set => SetValue(RefreshColorProperty, value);
    }
    /// <summary>
    /// The RefreshColor wrapper only reads and writes through this registration, so bindings,
    /// styles and direct assignment all share one value.
    /// </summary>
    public static readonly BindableProperty RefreshColorProperty = BindableProperty.Create(
        propertyName: nameof(RefreshColor),
        returnType: typeof(Color),
        declaringType: typeof(ListViewWithCustomRefreshColor),
        defaultValue: Colors.White);

    public Color RefreshBackgroundColor
    {
        get => (Color)GetValue(RefreshBackgroundColorProperty);
        set => SetValue(RefreshBackgroundColorProperty, value);
    }
    /// <summary>
    /// Also defaults to white, so if neither property is set the indicator and its background are
    /// the same color.
    /// </summary>
    public static readonly BindableProperty RefreshBackgroundColorProperty = BindableProperty.Create(
        propertyName: nameof(RefreshBackgroundColor),
        returnType: typeof(Color),
        declaringType: typeof(ListViewWithCustomRefreshColor),
        defaultValue: Colors.White);
}
