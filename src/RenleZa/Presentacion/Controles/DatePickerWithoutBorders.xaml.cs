/*
 * A DatePicker subclass that registers a bindable property named "Placeholder" and also declares a
 * plain string Placeholder auto-property.
 */
namespace RenleZa.Presentacion.Controles;

public class DatePickerWithoutBorders : DatePicker
{
    public static readonly BindableProperty EnterTextProperty = BindableProperty.Create(propertyName: "Placeholder", returnType: typeof(string), declaringType: typeof(DatePickerWithoutBorders), defaultValue: null);

    public string Placeholder { get; set; }

    public DatePickerWithoutBorders()
	{
	}
}
