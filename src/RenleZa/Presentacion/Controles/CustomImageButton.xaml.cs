/*
 * A grid-based image button that keeps its look and command on named child elements: Frame, Boton
 * and Icon. Values set on its bindable properties, or on its HeightRequest and WidthRequest, are
 * copied onto those children by the handler for its own PropertyChanged event. No bindings are set
 * up between the properties and the children.
 */
using System.Windows.Input;

namespace RenleZa.Presentacion.Controles;

public partial class CustomImageButton : Grid
{
    public static readonly BindableProperty ButtonOpacityProperty = BindableProperty.Create(nameof(ButtonOpacity), typeof(double),
        typeof(CustomImageButton), null, propertyChanged: null);

    public static readonly BindableProperty CommandProperty =
        BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(CustomImageButton), default(ICommand), propertyChanged: null);


    public Color ButtonBackgroundColor
    {
        get => (Color)GetValue(ButtonBackgroundColorProperty);
        set => SetValue(ButtonBackgroundColorProperty, value);
    }

    public double ButtonOpacity
    {
        get => (double)GetValue(ButtonOpacityProperty);
        set => SetValue(ButtonOpacityProperty, value);
    }

    public Color TintColor
    {
        get => (Color)GetValue(TintColorProperty);
        set => SetValue(TintColorProperty, value);
    }

    public ImageSource Source
    {
        get => (ImageSource)GetValue(SourceProperty);
        set => SetValue(SourceProperty, value);
    }

    public ICommand Command
    {
        get => (ICommand)GetValue(CommandProperty);
        set => SetValue(CommandProperty, value);
    }


    public static readonly BindableProperty ButtonBackgroundColorProperty =
        BindableProperty.Create(nameof(ButtonBackgroundColor), typeof(Color),
        typeof(CustomImageButton), default(Color), propertyChanged: null);

    public static readonly BindableProperty TintColorProperty =
        BindableProperty.Create(nameof(TintColor), typeof(Color), typeof(CustomImageButton), default(Color), propertyChanged: null);

    public static readonly BindableProperty SourceProperty =
        BindableProperty.Create(nameof(Source), typeof(ImageSource), typeof(CustomImageButton), default(ImageSource), propertyChanged: null);


    public CustomImageButton()
	{
		InitializeComponent();
		// The handler writes to Frame, Boton and Icon, so it is attached only after
		// InitializeComponent has created them. Values assigned later, for example from the XAML
		// that uses this control, are then copied across.
		PropertyChanged += CustomImageButton_PropertyChanged;
	}

	private void CustomImageButton_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
	{
		// The if/else chain stops at the first matching name, and each branch copies a single
		// value. Grid size requests are mirrored onto Frame. Colour, command and opacity go to
		// Boton, and the image goes to Icon. Any other property name, including TintColor, is
		// ignored.
		if (e.PropertyName.Equals(HeightRequestProperty.PropertyName))
			Frame.HeightRequest = HeightRequest;
		else if (e.PropertyName.Equals(WidthRequestProperty.PropertyName))
			Frame.WidthRequest = WidthRequest;
		else if (e.PropertyName.Equals(ButtonBackgroundColorProperty.PropertyName))
            Boton.BackgroundColor = ButtonBackgroundColor;
		else if (e.PropertyName.Equals(CommandProperty.PropertyName))
			Boton.Command = Command;
        else if (e.PropertyName.Equals(ButtonOpacityProperty.PropertyName))
            Boton.Opacity = ButtonOpacity;
		else if (e.PropertyName.Equals(SourceProperty.PropertyName))
			Icon.Source = Source;
    }
}
