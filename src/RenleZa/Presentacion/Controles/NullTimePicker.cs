using System;
using RenleZa.Nucleo.Utilidades;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;

namespace RenleZa.Presentacion.Controles {
    /// <summary>
    /// Control de hora que permite valores nulos
    /// </summary>
    public class NullTimePicker : Button {
        #region Propiedades dependientes
        /// <summary>
        /// Propiedad dependiente que define la hora actual del control
        /// </summary>
        public static BindableProperty DateProperty = BindableProperty.Create(
            nameof(Date),
            typeof(TimeSpan?),
            typeof(NullTimePicker),
            null,
            BindingMode.TwoWay)
        ;
        /// <summary>
        /// The same property as DateProperty (the time held), under the name time views bind.
        /// </summary>
        public static BindableProperty TimeProperty = DateProperty;
        /// <summary>
        /// Stays null until the user confirms a time; the button then shows PlaceholderText instead
        /// of a time.
        /// </summary>
        public TimeSpan? Date {
            get => (TimeSpan?)GetValue(DateProperty);
            set => SetValue(DateProperty, value);
        }
        /// <summary>
        /// Propiedad dependiente que define el texto que se muestra en el button
        /// </summary>
        public static BindableProperty TextProperty = BindableProperty.Create(
            nameof(Text),
            typeof(string),
            typeof(NullTimePicker),
            "...",
            BindingMode.OneWay);

        /// <summary>
        /// The setter is private because the control derives its text from Date; the value drawn on
        /// screen is set through base.Text in _UpdateText, not through this property.
        /// </summary>
        public string Text {
            get => (string)GetValue(TextProperty);
            private set => SetValue(TextProperty, value);
        }
        /// <summary>
        /// Propiedad dependiente que define el texto que se muestra cuando no se tiene una hora escogida
        /// </summary>
        public static BindableProperty PlaceholderTextProperty = BindableProperty.Create(
            nameof(PlaceholderText),
            typeof(string),
            typeof(NullTimePicker),
            "N/A",
            BindingMode.OneWay);

        public string PlaceholderText {
            get => (string)GetValue(PlaceholderTextProperty);
            set => SetValue(PlaceholderTextProperty, value);
        }
        /// <summary>
        /// Propiedad dependiente que define el color del texto del placeholder
        /// </summary>
        public static BindableProperty PlaceholderColorProperty = BindableProperty.Create(
            nameof(PlaceholderColor),
            typeof(Color),
            typeof(NullTimePicker),
            Colors.Gray,
            BindingMode.OneWay);

        public Color PlaceholderColor {
            get => (Color)GetValue(PlaceholderColorProperty);
            set => SetValue(PlaceholderColorProperty, value);
        }
        /// <summary>
        /// Commando
        /// </summary>
        public new Command Command {
            // Hides the Button command with one built in the constructor, so callers cannot
            // replace the action that opens the picker.
            get => (Command)GetValue(CommandProperty);
            private set => SetValue(CommandProperty, value);
        }
        #endregion
        #region Eventos
        /// <summary>
        /// Evento que se manda llamar cuando se cambia la hora seleccionada
        /// </summary>
        public event EventHandler<DateChangedEventArgs> TimeSelected;
        #endregion
        #region Atributos
        /// <summary>
        /// Hora del control antes de cambiarla
        /// </summary>
        private TimeSpan? _OldDate;
        /// <summary>
        /// Control gui para seleccionar la hora
        /// </summary>
        TimePicker _Picker;
        /// <summary>
        /// Layout que actua como padre del NullTimePicker
        /// </summary>
        IViewContainer<View> _ParentLayout;
        #endregion
        #region Constructor
        /// <summary>
        /// Constructor por defecto
        /// </summary>
        public NullTimePicker() {
            // The real TimePicker is never shown; it only supplies the platform dialog and is
            // added to the nearest layout the first time the button is pressed.
            _Picker = new TimePicker {
                IsVisible = false,
                Format = "HH:mm",
                Margin = 0,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.End
            };
            // Sized to the font with no padding, margin or border so the button reads like plain
            // text; changing FontSize later sets the height to FontSize + 10.
            HeightRequest = FontSize;
            Padding = 0;
            Margin = 0;
            BorderWidth = 0;
            _Picker.Focused += _Picker_Focused;
            _Picker.Unfocused += _Picker_Unfocused;
            _Picker.PropertyChanged += TimePicker_PropertyChanged;
            Command = new Command((obj) => {
                // The parent layout is looked up on first press, not in the constructor, because
                // Parent is not yet set when the control is built.
                if (_ParentLayout == null) {
                    _ParentLayout = _GetParentLayout((VisualElement)Parent);
                    if (_ParentLayout != null) {
                        _ParentLayout.Children.Add(_Picker);
                    } else {
                        // Without a layout to host it, the hidden picker cannot get focus and no
                        // dialog would open.
                        throw new InvalidOperationException("The TimePickerButton needs to be inside an Layout type control that can have other children");
                    }
                }
                // Focusing the hidden picker is what opens the platform time dialog.
                _Picker.Focus();
            });
            _UpdateText();
        }
        /// <summary>
        /// Evento que se manda llamar cuando se detecta que una propiedad del elemento a cambiado
        /// </summary>
        /// <param name="sender">Elemento que mando llamar el evento</param>
        /// <param name="e">Propiedades recibidas</param>
        private void TimePicker_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) {
            // Copies every time change from the picker into Date right away, without waiting for
            // the picker to lose focus.
            if (e.PropertyName == TimePicker.TimeProperty.PropertyName) {
                TimePicker time = (TimePicker)sender;
                Date = time.Time;
            }
        }
        /// <summary>
        /// Metodo que obtiene el layout padre del NullTimePicker
        /// </summary>
        /// <param name="ParentView">Vista a analizar</param>
        /// <returns>Layout padre del control NullTimePicker</returns>
        private IViewContainer<View> _GetParentLayout(VisualElement ParentView) {
            if (ParentView == null) {
                return null;
            }
            // Walks up the tree until it finds an element that can hold children; a null parent
            // ends the search with null.
            if (ParentView is IViewContainer<View> ParentLayout) {
                return ParentLayout;
            }
            return _GetParentLayout((VisualElement)ParentView.Parent);
        }
        #endregion
        #region Metodos Privados
        /// <summary>
        /// Evento que se manda llamar cuando el control obtiene el enfoque
        /// </summary>
        /// <param name="sender">Elemento que mando lamar el evento</param>
        /// <param name="e">Valores que identifican el evento></param>
        private void _Picker_Focused(object sender, FocusEventArgs e) {
            // With no time chosen yet, the dialog opens at the current time of day instead of
            // midnight.
            _Picker.Time = Date ?? UtilidadesFecha.ObtenerFechaActual().TimeOfDay;
        }
        /// <summary>
        /// Evento que se manda llamar cuando el control pierde el enfoque
        /// </summary>
        /// <param name="sender">Elemento que mando lamar el evento</param>
        /// <param name="e">Valores que identifican el evento></param>
        private void _Picker_Unfocused(object sender, FocusEventArgs e) {
            // Closing the dialog always writes a value, so once it has been opened Date can no
            // longer go back to null through the UI.
            Date = _Picker.Time;
            _UpdateText();
        }
        /// <summary>
        /// Evento que se manda llamar cuando el Binding Context del elemento cambia
        /// </summary>
        protected override void OnBindingContextChanged() {
            base.OnBindingContextChanged();
            _UpdateText();
        }
        /// <summary>
        /// Método qu se encarga de actualizar el textl del boton en base a la hora seleccionada
        /// </summary>
        private void _UpdateText() {

            if (Date != null) {
                TextColor = Colors.Black;
                // Shows only hours and minutes, zero-padded; a time of 7 h 5 min shows as "07:05",
                // and seconds are dropped.
                string FechaMostar = $"{Date.Value.Hours.ToString("D2")}:{Date.Value.Minutes.ToString("D2")}";
                base.Text = FechaMostar;
            } else {
                TextColor = PlaceholderColor;
                base.Text = PlaceholderText;
            }
        }
        /// <summary>
        /// Evento que se manda llamar justo antes de que una propiedad cambie
        /// </summary>
        /// <param name="propertyName">Nombre de la propiedad que cambiara</param>
        protected override void OnPropertyChanging(string propertyName = null) {
            base.OnPropertyChanging(propertyName);

            // Runs before every property change, not only Date, so it records the time held just
            // before the change.
            _OldDate = Date;
        }
        /// <summary>
        /// Evento que se manda llamar cuando una propiedad del control cambia
        /// </summary>
        /// <param name="propertyName">Nombre de la propiedad que cambio</param>
        protected override void OnPropertyChanged(string propertyName = null) {
            base.OnPropertyChanged(propertyName);

            if (propertyName == NullTimePicker.DateProperty.PropertyName) {
                // When there was an earlier time, the event carries old and new; clearing Date to
                // null raises no event.
                if (this.TimeSelected != null && _OldDate != null) {
                    if (Date != null) {
                        // DateChangedEventArgs takes DateTime, so each TimeSpan is added to
                        // DateTime's default (midnight of day 1); 14:30 becomes 0001-01-01 14:30.
                        DateTime OldTime = default(DateTime) + (_OldDate ?? TimeSpan.Zero);
                        DateTime NewTime = default(DateTime) + (Date ?? TimeSpan.Zero);

                        this.TimeSelected.Invoke(this, new DateChangedEventArgs(OldTime, NewTime));
                    }

                } else if (this.TimeSelected != null) {
                    if (Date != null) {
                        DateTime NewTime = default(DateTime) + (Date ?? TimeSpan.Zero);
                        // On the first pick there is no earlier time, so the new time is passed as
                        // both the old and the new value.
                        this.TimeSelected.Invoke(this, new DateChangedEventArgs(NewTime, NewTime));
                    }
                }
                // Cleared so that an old value cannot carry over into a later change.
                _OldDate = null;
                _UpdateText();
            } else if (propertyName == Button.FontSizeProperty.PropertyName) {
                // Ten units taller than the font so the text is not clipped.
                HeightRequest = FontSize + 10;
            }
        }
        #endregion
    }
}
