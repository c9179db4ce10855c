/*
 * Extends the MAUI Picker with three bindable properties: one to hide the border, one to align the
 * text and one to color the placeholder. Each is created with a one-way default binding and with
 * no validation, coercion or change callbacks. The class only stores these values through GetValue
 * and SetValue, and nothing in it reads them to change how the picker looks.
 */
namespace RenleZa.Presentacion.Controles {
    /// <summary>
    /// Picker sin bordes
    /// </summary>
    public class PickerWithoutBorders : Microsoft.Maui.Controls.Picker {
        /// <summary>
        /// The property name string must match the HideBorder wrapper below so that XAML and
        /// bindings resolve to this property.
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty HideBorderProperty = Microsoft.Maui.Controls.BindableProperty.Create(
            propertyName: "HideBorder",
            returnType: typeof(bool),
            declaringType: typeof(PickerWithoutBorders),
            defaultValue: false,
            defaultBindingMode: Microsoft.Maui.Controls.BindingMode.OneWay,
            validateValue: null,
            propertyChanged: null,
            propertyChanging: null,
            coerceValue: null,
            defaultValueCreator: null);

        /// <summary>
        /// When nothing sets or binds a value, reading TextAlignment gives
        /// CustomPickerTextAlignment.Left.
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty TextAlignmentProperty = Microsoft.Maui.Controls.BindableProperty.Create(
            propertyName: "TextAlignment",
            returnType: typeof(CustomPickerTextAlignment),
            declaringType: typeof(PickerWithoutBorders),
            defaultValue: CustomPickerTextAlignment.Left,
            defaultBindingMode: Microsoft.Maui.Controls.BindingMode.OneWay,
            validateValue: null,
            propertyChanged: null,
            propertyChanging: null,
            coerceValue: null,
            defaultValueCreator: null);

        /// <summary>
        /// The default is null rather than a color, so PlaceholderColor returns null until a value
        /// is set or bound.
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty PlaceholderColorProperty = Microsoft.Maui.Controls.BindableProperty.Create(
            propertyName: "PlaceholderColor",
            returnType: typeof(Microsoft.Maui.Graphics.Color),
            declaringType: typeof(PickerWithoutBorders),
            defaultValue: null,
            defaultBindingMode: Microsoft.Maui.Controls.BindingMode.OneWay,
            validateValue: null,
            propertyChanged: null,
            propertyChanging: null,
            coerceValue: null,
            defaultValueCreator: null);

        public bool HideBorder {
            // The cast to bool never meets null, because the default value is false.
            get => (bool)GetValue(HideBorderProperty);
            set => SetValue(HideBorderProperty, value);
        }

        public CustomPickerTextAlignment TextAlignment {
            get => (CustomPickerTextAlignment)GetValue(TextAlignmentProperty);
            set => SetValue(TextAlignmentProperty, value);
        }

        public Microsoft.Maui.Graphics.Color PlaceholderColor {
            get => (Microsoft.Maui.Graphics.Color)GetValue(PlaceholderColorProperty);
            set => SetValue(PlaceholderColorProperty, value);
        }
    }
}
