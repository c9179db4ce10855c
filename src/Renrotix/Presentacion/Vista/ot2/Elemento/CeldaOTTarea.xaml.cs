namespace RenleZa.Presentacion.Vista.ot2.Elemento;

/// <summary>
/// Row of the tasks tab. Its BindingContext is the task (InterfazTarea); ParentBindingContext is
/// the work-order screen's view model, and TextColor the colour the tab gives the texts of the
/// highlighted row.
/// </summary>
public partial class CeldaOTTarea : ViewCell
{
    public static BindableProperty ParentBindingContextProperty =
        BindableProperty.Create(nameof(ParentBindingContext), typeof(object), typeof(CeldaOTTarea));

    public object ParentBindingContext
    {
        get => GetValue(ParentBindingContextProperty);
        set => SetValue(ParentBindingContextProperty, value);
    }

    public static BindableProperty TextColorProperty =
        BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(CeldaOTTarea), Colors.Black);

    public Color TextColor
    {
        get => (Color)GetValue(TextColorProperty);
        set => SetValue(TextColorProperty, value);
    }

    public CeldaOTTarea()
    {
        InitializeComponent();
    }
}
