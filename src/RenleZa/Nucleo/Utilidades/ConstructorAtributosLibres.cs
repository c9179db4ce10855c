/*
 * Builds MAUI views for user-defined attributes and groups them into collapsible sections inside a
 * page. CrearAgrupacionAtributosLibres is the entry point and calls CrearVistaAtributoLibre once
 * per AtributoLibre. CrearVistaAtributoLibre picks a control factory from IdTipoDatoSencillo. Each
 * factory binds its control two-way to the attribute's Valor and hands it to CrearAtributoLibre,
 * which wraps label and control in an AtributoLibreView grid and wires the mandatory and enabled
 * callbacks. AtributoLibreView turns Operacion changes into IsEnabled changes, and each IsEnabled
 * change into a recheck of the mandatory mark, while the nested converters translate between the
 * string in Valor and what each picker expects.
 */
using CommunityToolkit.Maui.Core;
using CommunityToolkit.Maui.Views;
using RenleZa.Nucleo.Modelo.AtributosLibres;
using RenleZa.Presentacion.Controles;
using RenleZa.Presentacion.Converter;
using RenleZa.Recursos;
using RenleZa.Recursos.Diccionario;
using System.ComponentModel;
using System.Globalization;

namespace RenleZa.Nucleo.Utilidades
{

    /// <summary>
    /// Settings here are shared by every view one instance creates, so all sections built by the
    /// same builder report through the same OnValueChanged and bind to the same BindingOperacion
    /// path.
    /// </summary>
    public class ConstructorAtributosLibres
    {
        
        /// <summary>
        /// Invoked when the property that carries a control's value changes, with the control
        /// itself as sender; the date-and-time composite passes its outer StackLayout as sender
        /// instead.
        /// </summary>
        public Action<object, PropertyChangedEventArgs>? OnValueChanged;

        public Color ColorTituloAgrupacion { get; set; } = RecursosInfo.LilaOBNEVO;

        public Color ColorTituloAtributo { get; set; } =  RecursosInfo.LilaOBNEVO;

        /// <summary>
        /// Placeholder colour applied to the picker, the entries and the editor built by the
        /// factories below.
        /// </summary>
        private readonly Color PlaceHolderColor = RecursosInfo.GrisClaro;

        /// <summary>
        /// Binding path applied to every view's OperacionProperty. It resolves against the
        /// BindingContext the view inherits from the page, so one source value switches all
        /// attribute views between add, view and edit modes together.
        /// </summary>
        public string? BindingOperacion;

        /// <summary>
        /// Returns null only when atributoLibre is null. Otherwise the type id chooses the control,
        /// and any id not listed in the switch, including a null id mapped to 0, gets a single-line
        /// text entry.
        /// </summary>
        public View? CrearVistaAtributoLibre<T>(AtributoLibre atributoLibre, Expander agrupacion) where T : class
        {
            AtributoLibreView<T>? vistaAtributoLibre = null;
            if (atributoLibre != null)
            {
                switch (atributoLibre.IdTipoDatoSencillo ?? 0)
                {
                    case 1:
                    {
                        // Text goes to the multi-line editor when any one of three limits is
                        // passed: a maximum length above 1000, a label longer than 10 characters,
                        // or a current value longer than 20. For example LongitudMaxima 500,
                        // Etiqueta "Notas" and a 25-character Valor still give the editor, because
                        // the value alone exceeds 20.
                        if ((atributoLibre.LongitudMaxima ?? 0) > 1000 || (atributoLibre.Etiqueta ?? "").Length > 10 || (atributoLibre.Valor ?? "").Length > 20)
                        {
                            vistaAtributoLibre = CrearVistaAtributoLibreTextoLargo<T>(atributoLibre, agrupacion);
                        }
                        else
                        {
                            vistaAtributoLibre = CrearVistaAtributoLibreTexto<T>(atributoLibre);
                        }
                        break;
                    }
                    case 2:
                    {
                        vistaAtributoLibre = CrearVistaAtributoLibreNumerico<T>(atributoLibre);
                        break;
                    }
                    case 3:
                    {
                        vistaAtributoLibre = CrearVistaAtributoLibreFecha<T>(atributoLibre);
                        break;
                    }
                    case 4:
                    {
                        vistaAtributoLibre = CrearVistaAtributoLibreBooleano<T>(atributoLibre);
                        break;
                    }
                    case 5:
                    {
                        vistaAtributoLibre = CrearVistaAtributoLibreEnumerado<T>(atributoLibre);
                        break;
                    }
                    default:
                    {
                        vistaAtributoLibre = CrearVistaAtributoLibreTexto<T>(atributoLibre);
                        break;
                    }
                }
                // Bound after the switch so every control type, whichever factory built it,
                // follows the same operation source.
                vistaAtributoLibre.SetBinding(AtributoLibreView<T>.OperacionProperty, BindingOperacion);
            }
            return vistaAtributoLibre;
        }

        /// <summary>
        /// Shared wrapper for all factories: lays out label and control, hooks change tracking and
        /// registers the callbacks that AtributoLibreView.OnPropertyChanged fires. Most factories
        /// assign OnIsEnabledPropertyChanged again after this returns, which replaces the
        /// default-value handler registered here.
        /// </summary>
        private AtributoLibreView<T> CrearAtributoLibre<T>(AtributoLibre atributoLibre, View atributo, string nombreAtributoValor, bool vertical = false) where T : class
        {
            AtributoLibreView<T> vistaAtributoLibre;
            // The label text is rewritten later by MarcarAtributoObligatorio, so this initial
            // Etiqueta only stays as is while the attribute is not mandatory.
            Label tag = new()
            {
                Text = atributoLibre.Etiqueta,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                TextColor = RecursosInfo.LilaOBNEVO,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Start
            };
            // The vertical layout, used for the multi-line editor, stacks the label above the
            // control. The horizontal layout puts the label on the left, taking the remaining
            // width, and sizes the control's column to its content.
            if (vertical)
            {
                vistaAtributoLibre = new AtributoLibreView<T>
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Margin = 10,
                    RowSpacing = 10,

                };
                // Star row for the label and auto row for the control, so the editor's row grows
                // with its text.
                vistaAtributoLibre.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                vistaAtributoLibre.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                vistaAtributoLibre.Children.Add(tag);
                vistaAtributoLibre.SetColumn(tag, 0);
                vistaAtributoLibre.SetRow(tag, 0);
                vistaAtributoLibre.Children.Add(atributo);
                vistaAtributoLibre.SetColumn(atributo, 0);
                vistaAtributoLibre.SetRow(atributo, 1);
            }
            else
            {
                vistaAtributoLibre = new AtributoLibreView<T>
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Margin = 10,
                    ColumnSpacing = 10,
                };
                // Column 0 takes the leftover width for the label; column 1 is only as wide as the
                // control needs.
                vistaAtributoLibre.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                vistaAtributoLibre.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });
                vistaAtributoLibre.Children.Add(tag);
                vistaAtributoLibre.SetColumn(tag, 0);
                vistaAtributoLibre.SetRow(tag, 0);
                vistaAtributoLibre.Children.Add(atributo);
                vistaAtributoLibre.SetColumn(atributo, 1);
                vistaAtributoLibre.SetRow(atributo, 0);
            }
            UtilidadesPresentacion.AddFocusAtributoAVistaAtributo(vistaAtributoLibre, atributo);
            // When no property name is given, as for the date-and-time composite, no change
            // tracking is attached here, and edits neither set PendienteSinc nor reach
            // OnValueChanged through this path.
            if (!string.IsNullOrEmpty(nombreAtributoValor))
            {
                atributo.PropertyChanged += (sender, e) =>
                {
                    // Only the named value property counts, so focus, size or other property
                    // changes on the control neither mark the attribute pending nor reach
                    // OnValueChanged.
                    if (e.PropertyName == nombreAtributoValor)
                    {
                        atributoLibre.PendienteSinc = true;
                        OnValueChanged?.Invoke(sender, e);
                    }
                };
            }
            // Runs every time Obligatorio is raised, including the re-raise after each IsEnabled
            // change, so the asterisk and the required-field notification follow both the
            // mandatory flag and the enabled state.
            vistaAtributoLibre.OnObligatorioPropertyChanged = () =>
            {
                switch (atributoLibre.IdTipoDatoSencillo ?? 0)
                {
                    case 0:
                    case 2:
                    case 3:
                    case 4:
                    case 3005:
                        MarcarAtributoObligatorio<T>(atributoLibre, atributo, tag, vistaAtributoLibre.Obligatorio);
                        break;
                    // An enumeration whose option list is missing or empty is never marked
                    // mandatory. With at least one option it is handled the same as every other
                    // type.
                    case 5:
                        if (atributoLibre.ListaValoresEnumerado != null && atributoLibre.ListaValoresEnumerado.Count > 0)
                        {
                            MarcarAtributoObligatorio<T>(atributoLibre, atributo, tag, vistaAtributoLibre.Obligatorio);
                        } else
                        {
                            MarcarAtributoObligatorio<T>(atributoLibre, atributo, tag, false);
                        }
                        break;
                    default :
                        MarcarAtributoObligatorio<T>(atributoLibre, atributo, tag, vistaAtributoLibre.Obligatorio);
                        break;
                }
            };
            // Default-value handler: when a view becomes enabled in Alta mode and its value is
            // still blank, ValorDefecto is copied in. Example: ValorDefecto "0", Valor "" and the
            // view enabled for an add sets Valor to "0".
            vistaAtributoLibre.OnIsEnabledPropertyChanged = () =>
            {
                if (vistaAtributoLibre.IsEnabled && vistaAtributoLibre.Operacion == OperacionFicha.Alta
                            && string.IsNullOrWhiteSpace(atributoLibre.Valor)
                            && atributoLibre.ValorDefecto != null)
                {
                    atributoLibre.Valor = atributoLibre.ValorDefecto;
                }
            };
            // Set last, after both callbacks exist, so a true value at once runs
            // OnObligatorioPropertyChanged and marks the label. A false value equals the
            // property's default, raises no change and leaves the plain label.
            vistaAtributoLibre.Obligatorio = atributoLibre.Obligatorio;
            return vistaAtributoLibre;
        }

        /// <summary>
        /// A true flag appends " *" to the label, so Etiqueta "Peso" shows as "Peso *"; false
        /// restores the plain Etiqueta. Check boxes are never subscribed to or unsubscribed from
        /// the required-field notification.
        /// </summary>
        private void MarcarAtributoObligatorio<T>(AtributoLibre atributoLibre, View atributo, Label tag, bool obligatorio) where T : class
        {
            if (obligatorio)
            {
                tag.Text = atributoLibre.Etiqueta + " *";
                if (atributo is not CheckBox)
                {
                    UtilidadesPresentacion.SubscribirNotificacionCampoObligatorio<T>(atributo);
                }
            }
            else
            {
                tag.Text = atributoLibre.Etiqueta;
                if (atributo is not CheckBox)
                {
                    UtilidadesPresentacion.UnSubscribirNotificacionCampoObligatorio<T>(atributo);
                }
            }

        }

        /// <summary>
        /// Builds a borderless picker whose items are the attribute's options; the selection is
        /// stored in Valor as the chosen option's Id in text form.
        /// </summary>
        private AtributoLibreView<T> CrearVistaAtributoLibreEnumerado<T>(AtributoLibre atributoLibre) where T : class
        {
            PickerWithoutBorders atributo = new()
            {
                Title = Traductor.Traducir("general.elegirOpcion"),
                PlaceholderColor = PlaceHolderColor,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.End,
                TextAlignment = CustomPickerTextAlignment.Rigth,
                HideBorder = true,
            };
            // A missing or empty list, or any option with a null Valor, leaves the picker disabled
            // with a "no options" title and no bindings, so Valor and its default are left
            // untouched.
            if (atributoLibre.ListaValoresEnumerado == null || atributoLibre.ListaValoresEnumerado.Count < 1 || atributoLibre.ListaValoresEnumerado.Any(valorEnumeradoAtributoLibre => valorEnumeradoAtributoLibre.Valor == null))
            {
                atributo.IsEnabled = false;
                atributo.Title = Traductor.Traducir("general.sinOpciones");
            } else
            {
                // Options are copied into a new list ordered by Orden, with ties in Orden ordered
                // by Id.
                atributoLibre.ListaValoresEnumerado = [.. atributoLibre.ListaValoresEnumerado.OrderBy(x => x.Orden).ThenBy(x => x.Id)];
                if (!atributoLibre.Obligatorio)
                {
                    // Non-mandatory attributes get the empty option at index 0, inserted after
                    // sorting so it stays first in the list.
                    atributoLibre.ListaValoresEnumerado.Insert(0, ValorEnumeradoAtributoLibre.OpcicioNull);
                }
                atributo.BindingContext = atributoLibre;
                atributo.SetBinding(Picker.ItemsSourceProperty, "ListaValoresEnumerado");
                atributo.ItemDisplayBinding = new Binding("Valor");
                // The sorted list is handed to the converter as its parameter, so it can turn the
                // stored Id string into the matching option and the chosen option back into text.
                atributo.SetBinding(Picker.SelectedItemProperty, new Binding("Valor", BindingMode.TwoWay, new EnumeradoConverter(), atributoLibre.ListaValoresEnumerado));
                // The blank-value default is applied after the bindings are in place; every
                // factory repeats this same rule.
                if (string.IsNullOrWhiteSpace(atributoLibre.Valor) && atributoLibre.ValorDefecto != null)
                {
                    atributoLibre.Valor = atributoLibre.ValorDefecto;
                }
            }
            // SelectedItem is the property watched for PendienteSinc and OnValueChanged.
            AtributoLibreView<T> vistaAtributoLibre = CrearAtributoLibre<T>(atributoLibre, atributo, Picker.SelectedItemProperty.PropertyName);
            // Replaces the default-value handler from CrearAtributoLibre: enabling restores the
            // prompt title and disabling clears it, so a read-only picker shows no prompt.
            vistaAtributoLibre.OnIsEnabledPropertyChanged = () =>
            {
                if (vistaAtributoLibre.IsEnabled)
                {
                    atributo.Title = Traductor.Traducir("general.elegirOpcion");
                } else
                {
                    atributo.Title = null;
                }
            };
            return vistaAtributoLibre;
        }

        private AtributoLibreView<T> CrearVistaAtributoLibreNumerico<T>(AtributoLibre atributoLibre) where T : class
        {
            // Numeric entry with the numeric keyboard; a null LongitudMaxima becomes int.MaxValue,
            // which means no practical length limit.
            EntryWithoutBorders atributo = new()
            {
                Placeholder = atributoLibre.Etiqueta,
                PlaceholderColor = PlaceHolderColor,
                Keyboard = Keyboard.Numeric,
                MaxLength = atributoLibre.LongitudMaxima ?? int.MaxValue,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.End
            };
            // Every edit is passed through the non-numeric filter. Reassigning Text raises
            // TextChanged again only when the filter removed something, so the second pass finds
            // nothing to remove and the cycle ends.
            atributo.TextChanged += (sender, e) => {
                atributo.Text = UtilidadesTexto.EliminarCaracteresNoNumericos(atributo.Text);
            };
            atributo.BindingContext = atributoLibre;
            atributo.SetBinding(Entry.TextProperty, "Valor", BindingMode.TwoWay);
            if (string.IsNullOrWhiteSpace(atributoLibre.Valor) && atributoLibre.ValorDefecto != null)
            {
                atributoLibre.Valor = atributoLibre.ValorDefecto;
            }
            AtributoLibreView<T> vistaAtributoLibre = CrearAtributoLibre<T>(atributoLibre, atributo, Entry.TextProperty.PropertyName);
            // The placeholder shows the label only while the entry is editable; once disabled it
            // is cleared.
            vistaAtributoLibre.OnIsEnabledPropertyChanged = () =>
            {
                if (vistaAtributoLibre.IsEnabled)
                {
                    atributo.Placeholder = atributoLibre.Etiqueta;
                } else
                {
                    atributo.Placeholder = null;
                }
            };
            return vistaAtributoLibre;
        }

        /// <summary>
        /// Single-line text entry, also used for any type id without its own factory; emoticons are
        /// removed on every change.
        /// </summary>
        private AtributoLibreView<T> CrearVistaAtributoLibreTexto<T>(AtributoLibre atributoLibre) where T : class
        {
            EntryWithoutBorders atributo = new()
            {
                Placeholder = atributoLibre.Etiqueta,
                PlaceholderColor = PlaceHolderColor,
                Keyboard = Keyboard.Default,
                MaxLength = atributoLibre.LongitudMaxima ?? int.MaxValue,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.End
            };
            // Same self-correcting cycle as the numeric filter: a second TextChanged only follows
            // when characters were actually removed.
            atributo.TextChanged += (sender, e) => {
                atributo.Text = UtilidadesTexto.EliminarEmoticonos(atributo.Text);
            };
            atributo.BindingContext = atributoLibre;
            atributo.SetBinding(Entry.TextProperty, "Valor", BindingMode.TwoWay);
            if (string.IsNullOrWhiteSpace(atributoLibre.Valor) && atributoLibre.ValorDefecto != null)
            {
                atributoLibre.Valor = atributoLibre.ValorDefecto;
            }
            AtributoLibreView<T> vistaAtributoLibre = CrearAtributoLibre<T>(atributoLibre, atributo, Entry.TextProperty.PropertyName);
            vistaAtributoLibre.OnIsEnabledPropertyChanged = () =>
            {
                if (vistaAtributoLibre.IsEnabled)
                {
                    atributo.Placeholder = atributoLibre.Etiqueta;
                } else
                {
                    atributo.Placeholder = null;
                }
            };
            return vistaAtributoLibre;
        }
        /// <summary>
        /// Multi-line editor for long text, placed under its label through the vertical layout of
        /// CrearAtributoLibre.
        /// </summary>
        private AtributoLibreView<T> CrearVistaAtributoLibreTextoLargo<T>(AtributoLibre atributoLibre, Expander agrupacion) where T : class
        {
            EditorWithoutBorders atributo = new()
            {
                Placeholder = atributoLibre.Etiqueta,
                PlaceholderColor = PlaceHolderColor,
                Keyboard = Keyboard.Default,
                MaxLength = atributoLibre.LongitudMaxima ?? int.MaxValue,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                AutoSize = EditorAutoSizeOption.TextChanges,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            // The editor auto-sizes with its text, so the enclosing expander is asked to lay out
            // again on every change to make room. When agrupacion is null only the filtering runs.
            atributo.TextChanged += (sender, e) => {
                atributo.Text = UtilidadesTexto.EliminarEmoticonos(atributo.Text);
                agrupacion?.ForceLayout();
            };
            atributo.BindingContext = atributoLibre;
            atributo.SetBinding(Entry.TextProperty, "Valor", BindingMode.TwoWay);
            if (string.IsNullOrWhiteSpace(atributoLibre.Valor) && atributoLibre.ValorDefecto != null)
            {
                atributoLibre.Valor = atributoLibre.ValorDefecto;
            }
            AtributoLibreView<T> vistaAtributoLibre = CrearAtributoLibre<T>(atributoLibre, atributo, Entry.TextProperty.PropertyName, vertical: true);
            vistaAtributoLibre.OnIsEnabledPropertyChanged = () =>
            {
                if (vistaAtributoLibre.IsEnabled)
                {
                    atributo.Placeholder = atributoLibre.Etiqueta;
                } else
                {
                    atributo.Placeholder = null;
                }
            };
            return vistaAtributoLibre;
        }

        /// <summary>
        /// Date-only picker. Valor holds the date as "dd/MM/yyyy" text, and StringToFechaConverter
        /// translates it in both directions.
        /// </summary>
        private AtributoLibreView<T> CrearVistaAtributoLibreFecha<T>(AtributoLibre atributoLibre) where T : class
        {
            // The transparent background lets the picker blend into the white row it sits in.
            NullDatePicker atributo = new()
            {
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                BackgroundColor = Colors.Transparent
            };
            atributo.BindingContext = atributoLibre;
            atributo.SetBinding(NullDatePicker.DateProperty, new Binding("Valor", BindingMode.TwoWay, new StringToFechaConverter()));
            if (string.IsNullOrWhiteSpace(atributoLibre.Valor) && atributoLibre.ValorDefecto != null)
            {
                atributoLibre.Valor = atributoLibre.ValorDefecto;
            }
            // Date changes are what mark the attribute pending and notify OnValueChanged.
            AtributoLibreView<T> vistaAtributoLibre = CrearAtributoLibre<T>(atributoLibre, atributo, NullDatePicker.DateProperty.PropertyName);
            vistaAtributoLibre.OnIsEnabledPropertyChanged = () =>
            {
                if (vistaAtributoLibre.IsEnabled)
                {
                    atributo.PlaceholderText = atributoLibre.Etiqueta;
                } else
                {
                    atributo.PlaceholderText = null;
                }
            };
            return vistaAtributoLibre;
        }

        /// <summary>
        /// Composite of a date picker and a time picker that both write into one "dd/MM/yyyy
        /// HH:mm:ss" Valor; each converter keeps the other half of the stored value when it writes
        /// back.
        /// </summary>
        private AtributoLibreView<T> CrearVistaAtributoLibreFechahora<T>(AtributoLibre atributoLibre) where T : class
        {
            NullDatePicker atributoFecha = new()
            {
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.EndAndExpand
            };
            atributoFecha.BindingContext = atributoLibre;
            // The date picker passes itself as the converter parameter so ConvertBack can read the
            // time part from the attribute in its BindingContext.
            atributoFecha.SetBinding(DatePicker.DateProperty, new Binding("Valor", BindingMode.TwoWay, new DateTimeToDateTimeOffsetConverter(), atributoFecha));

            NullTimePicker atributoHora = new()
            {
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.EndAndExpand
            };
            atributoHora.BindingContext = atributoLibre;
            // The time picker passes itself as the converter parameter so ConvertBack can keep the
            // stored date part.
            atributoHora.SetBinding(NullTimePicker.TimeProperty, new Binding("Valor", BindingMode.TwoWay, new DateTimeToTimeSpanConverter(), atributoHora));
            StackLayout atributo = new()
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Margin = 0,
                Spacing = 5
            };
            atributo.Children.Add(atributoFecha);
            atributo.Children.Add(atributoHora);
            // Change notifications for the composite are raised here, with the StackLayout as
            // sender, because CrearAtributoLibre is given no property name for it.
            atributoFecha.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == NullDatePicker.DateProperty.PropertyName)
                {
                    OnValueChanged?.Invoke(atributo, e);
                }
            };
            atributoHora.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == NullDatePicker.DateProperty.PropertyName)
                {
                    OnValueChanged?.Invoke(atributo, e);
                }
            };
            if (string.IsNullOrWhiteSpace(atributoLibre.Valor) && atributoLibre.ValorDefecto != null)
            {
                atributoLibre.Valor = atributoLibre.ValorDefecto;
            }
            // The null property name means CrearAtributoLibre adds no change tracking, so
            // PendienteSinc is not set by this composite.
            AtributoLibreView<T> vistaAtributoLibre = CrearAtributoLibre<T>(atributoLibre, atributo, null);
            vistaAtributoLibre.OnIsEnabledPropertyChanged = () =>
            {
                if (vistaAtributoLibre.IsEnabled)
                {
                    atributoFecha.PlaceholderText = atributoLibre.Etiqueta;
                } else
                {
                    atributoFecha.PlaceholderText = null;
                }
            };
            return vistaAtributoLibre;
        }

        /// <summary>
        /// Time-only picker bound to Valor through StringToTiempoConverter.
        /// </summary>
        private AtributoLibreView<T> CrearVistaAtributoLibreHora<T>(AtributoLibre atributoLibre) where T : class
        {
            NullTimePicker atributo = new()
            {
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.EndAndExpand
            };
            atributo.BindingContext = atributoLibre;
            atributo.SetBinding(NullTimePicker.TimeProperty, new Binding("Valor", BindingMode.TwoWay, new StringToTiempoConverter()));
            if (string.IsNullOrWhiteSpace(atributoLibre.Valor) && atributoLibre.ValorDefecto != null)
            {
                atributoLibre.Valor = atributoLibre.ValorDefecto;
            }
            AtributoLibreView<T> vistaAtributoLibre = CrearAtributoLibre<T>(atributoLibre, atributo, NullTimePicker.TimeProperty.PropertyName);
            vistaAtributoLibre.OnIsEnabledPropertyChanged = () =>
            {
                if (vistaAtributoLibre.IsEnabled)
                {
                    atributo.PlaceholderText = atributoLibre.Etiqueta;
                } else
                {
                    atributo.PlaceholderText = null;
                }
            };
            return vistaAtributoLibre;
        }

        /// <summary>
        /// Check box whose checked state is stored in Valor through TagSiNoToBoolConverter. It sets
        /// no placeholder handler of its own, so CrearAtributoLibre's default-value handler stays
        /// in place for it.
        /// </summary>
        private AtributoLibreView<T> CrearVistaAtributoLibreBooleano<T>(AtributoLibre atributoLibre) where T : class
        {
            CheckBox atributo = new()
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.EndAndExpand,
            };
            atributo.BindingContext = atributoLibre;
            atributo.SetBinding(CheckBox.IsCheckedProperty, new Binding("Valor", BindingMode.TwoWay, new TagSiNoToBoolConverter()));
            if (string.IsNullOrWhiteSpace(atributoLibre.Valor) && atributoLibre.ValorDefecto != null)
            {
                atributoLibre.Valor = atributoLibre.ValorDefecto;
            }
            return CrearAtributoLibre<T>(atributoLibre, atributo, CheckBox.IsCheckedProperty.PropertyName);
        }

        /// <summary>
        /// Adds one expandable section titled nombreAgrupacion to the StackLayout found by name
        /// inside vistaGeneral; a null list adds nothing. Errors are contained at two levels: a
        /// failing attribute is logged, reported with a toast and skipped while the rest are built,
        /// and a failure of the section itself is logged and toasted with nothing added.
        /// </summary>
        public void CrearAgrupacionAtributosLibres<T>(View vistaGeneral, string nombreVistaAtributosLibres, string nombreAgrupacion, List<AtributoLibre> listaAtributosLibres) where T : class
        {
            if (listaAtributosLibres != null)
            {
                try
                {
                    Expander agrupacion = new();
                    var gesture = new TapGestureRecognizer();
                    // Tapping the section runs the shared scroll handler from
                    // UtilidadesPresentacion.
                    gesture.Tapped += UtilidadesPresentacion.ScrollOnExpanderTapped;
                    agrupacion.GestureRecognizers.Add(gesture);
                    StackLayout vistaAtributosLibres = new()
                    {
                        Spacing = 0,
                        BackgroundColor = Colors.White,
                    };
                    // Attributes appear in the order of the list, each followed by its own
                    // separator line.
                    foreach (var atributoLibre in listaAtributosLibres)
                    {
                        try
                        {
                            // Each attribute gets its own white container, so its control and the
                            // separator below it stay together.
                            StackLayout atributo = new()
                            {
                                Spacing = 0,
                                BackgroundColor = Colors.White,
                            };
                            atributo.Children.Add(CrearVistaAtributoLibre<T>(atributoLibre, agrupacion));
                            // A one-unit-high line separates this attribute from the next.
                            atributo.Children.Add(new BoxView()
                            {
                                BackgroundColor = RecursosInfo.GrisRenrotix,
                                Margin = 0,
                                HeightRequest = 1,
                                HorizontalOptions = LayoutOptions.FillAndExpand
                            });
                            vistaAtributosLibres.Children.Add(atributo);
                        }
                        catch (Exception ex)
                        {
                            Log.e("Error al crear el atributo libre " + atributoLibre?.Etiqueta, ex);
                            UtilidadesDialogos.Toast(Traductor.Traducir("general.errorInterno"));
                        }
                    }
                    // The header holds the bold section title on the left and an expand or
                    // collapse icon on the right inside one grid, followed by a separator line.
                    StackLayout header = new()
                    {
                        Spacing = 0,
                        BackgroundColor = Colors.White,
                        Children =
                        {
                            new Grid
                            {
                                Margin = 5,
                                Children =
                                {
                                    new Label
                                    {
                                        Text = nombreAgrupacion,
                                        FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                                        FontAttributes = FontAttributes.Bold,
                                        TextColor = RecursosInfo.LilaOBNEVO,
                                        HorizontalOptions = LayoutOptions.StartAndExpand,
                                        VerticalOptions = LayoutOptions.Center,
                                        HorizontalTextAlignment = TextAlignment.Start,
                                        VerticalTextAlignment = TextAlignment.Center
                                    },
                                    new Microsoft.Maui.Controls.Image
                                    {
                                        HeightRequest = 16,
                                        WidthRequest = 16,
                                        HorizontalOptions = LayoutOptions.End,
                                        VerticalOptions = LayoutOptions.Center,
                                        Triggers =
                                        {
                                            new DataTrigger(typeof(Microsoft.Maui.Controls.Image))
                                            {
                                                // Both triggers watch the expander's IsExpanded, so
                                                // the icon swaps with no extra code: expanded shows
                                                // the collapse icon and collapsed shows the expand
                                                // icon.
                                                Binding = new Binding("." + Expander.IsExpandedProperty.PropertyName, source: agrupacion),
                                                Value = true,
                                                Setters =
                                                {
                                                    new Setter
                                                    {
                                                        Property = Microsoft.Maui.Controls.Image.SourceProperty,
                                                        Value = "icono_colapsar.png",
                                                    }
                                                }
                                            },
                                            new DataTrigger(typeof(Microsoft.Maui.Controls.Image))
                                            {
                                                Binding = new Binding("." + Expander.IsExpandedProperty.PropertyName, source: agrupacion),
                                                Value = false,
                                                Setters =
                                                {
                                                    new Setter
                                                    {
                                                        Property = Microsoft.Maui.Controls.Image.SourceProperty,
                                                        Value = "icono_expandir.png",
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            },
                            new BoxView()
                            {
                                BackgroundColor = RecursosInfo.GrisRenrotix,
                                Margin = 0,
                                HeightRequest = 1,
                                HorizontalOptions = LayoutOptions.FillAndExpand
                            }
                        }
                    };
                    agrupacion.Header = header;
                    agrupacion.Content = vistaAtributosLibres;
                    // Sections start open. A name that does not resolve to a StackLayout makes the
                    // next line throw, and the outer catch handles it.
                    agrupacion.IsExpanded = true;
                    (vistaGeneral.FindByName(nombreVistaAtributosLibres) as StackLayout)!.Children.Add(agrupacion);
                }
                catch (Exception ex)
                {
                    Log.e("Error al crear la agrupación " + nombreAgrupacion, ex);
                    UtilidadesDialogos.Toast(Traductor.Traducir("general.errorInterno"));
                }
            }
        }

        /// <summary>
        /// Grid holding one label and one control that exposes bindable Obligatorio and Operacion.
        /// T only serves as the declaring type of the two bindable properties and as the type
        /// argument passed on by the builder.
        /// </summary>
        public class AtributoLibreView<T> : Grid
        {
            public AtributoLibreView() : base() { }
            /// <summary>
            /// Reads false while the view is disabled, even when true was stored, so a read-only
            /// view never shows as mandatory. The setter stores the raw flag unchanged.
            /// </summary>
            public bool Obligatorio
            {
                get
                {
                    return (bool)GetValue(ObligatorioProperty) && IsEnabled;
                }
                set
                {
                    SetValue(ObligatorioProperty, value);
                }
            }

            /// <summary>
            /// Defaults to Alta; each change drives IsEnabled through OnOperacionPropertyChanged.
            /// </summary>
            public OperacionFicha Operacion
            {
                get
                {
                    return (OperacionFicha)GetValue(OperacionProperty);
                }
                set
                {
                    SetValue(OperacionProperty, value);
                }
            }

            /// <summary>
            /// The base call runs first, so ordinary PropertyChanged subscribers see the change
            /// before the callbacks run. An IsEnabled change runs the enabled callback and then
            /// re-raises Obligatorio, because the Obligatorio getter depends on IsEnabled. Trace:
            /// stored Obligatorio true, Operacion set to Consulta, IsEnabled becomes false, the
            /// placeholder is cleared, then Obligatorio is re-raised, reads false, and the label
            /// loses " *".
            /// </summary>
            protected override void OnPropertyChanged(string propertyName = null)
            {
                base.OnPropertyChanged(propertyName);
                if (propertyName == ObligatorioProperty.PropertyName)
                {
                    OnObligatorioPropertyChanged?.Invoke();
                }
                else if (propertyName == IsEnabledProperty.PropertyName)
                {
                    OnIsEnabledPropertyChanged?.Invoke();
                    OnPropertyChanged(ObligatorioProperty.PropertyName);
                }
                else if (propertyName == OperacionProperty.PropertyName)
                {
                    OnOperacionPropertyChanged();
                }
            }


            /// <summary>
            /// Alta and Modificacion enable the view and Consulta disables it; any other value
            /// leaves IsEnabled as it was. Assigning an IsEnabled value equal to the current one
            /// raises no change, so no callback runs then.
            /// </summary>
            public void OnOperacionPropertyChanged()
            {
                switch (Operacion)
                {
                    case OperacionFicha.Alta:
                        IsEnabled = true;
                        break;
                    case OperacionFicha.Consulta:
                        IsEnabled = false;
                        break;
                    case OperacionFicha.Modificacion:
                        IsEnabled = true;
                        break;
                    default:
                        break;
                }
            }

            /// <summary>
            /// Assigned by CrearAtributoLibre; each invocation is null-checked, so a view without
            /// it simply skips the step.
            /// </summary>
            public Action OnObligatorioPropertyChanged { get; set; }

            /// <summary>
            /// First assigned by CrearAtributoLibre, then replaced by most factories with a
            /// placeholder or title toggle.
            /// </summary>
            public Action OnIsEnabledPropertyChanged { get; set; }

            /// <summary>
            /// Static, so one definition is shared by every view with the same T; the default is
            /// false and the binding mode one-way.
            /// </summary>
            public static BindableProperty ObligatorioProperty =
            BindableProperty.Create("Obligatorio", typeof(bool), typeof(T), false, BindingMode.OneWay);

            /// <summary>
            /// Defaults to Alta. A default value raises no change, so a view whose Operacion is
            /// never bound stays enabled.
            /// </summary>
            public static BindableProperty OperacionProperty =
            BindableProperty.Create("Operacion", typeof(OperacionFicha), typeof(T), OperacionFicha.Alta, BindingMode.OneWay);
        }

        #region converters

        /// <summary>
        /// Maps between the Id string stored in Valor and an option object from the list passed as
        /// the parameter.
        /// </summary>
        private class EnumeradoConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                // Example: Valor "7" selects the option whose Id prints as "7". Options with a
                // null Id are never matched, and no match yields null, so the picker shows no
                // selection; a non-string value or a missing list yields an empty string.
                if (value is string valueAtributoLibre && parameter is List<ValorEnumeradoAtributoLibre> opcionesSeleccionar)
                {
                    return opcionesSeleccionar.FirstOrDefault(v => v.Id != null && v.Id.ToString().Equals(valueAtributoLibre));
                }
                else
                {
                    return "";
                }
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                // Stores the picked option's Id as text; anything else, including no selection,
                // writes null into Valor.
                if (value is ValorEnumeradoAtributoLibre valorSeleccionado)
                {
                    return valorSeleccionado.Id.ToString();
                }
                return null;
            }
        }

        /// <summary>
        /// Converts between the full date-time string in Valor and the date shown by the date
        /// picker, keeping the stored time part on the way back.
        /// </summary>
        private class DateTimeToDateTimeOffsetConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                if (value != null && value is string valor)
                {
                    // Keeps only the date part, at midnight. Text in any other shape makes
                    // ParseExact throw FormatException.
                    return DateTime.ParseExact(valor, "dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture).Date;
                }
                else
                {
                    return null;
                }
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                if (value != null && value is DateTime fecha)
                {
                    // The time to keep starts as midnight today and is replaced by the time parsed
                    // from the stored Valor when the picker and its context are available.
                    DateTime horaActual = DateTime.Today;
                    if (parameter != null && parameter is DatePicker datePicker && datePicker.BindingContext != null)
                    {
                        // TryParse uses the current culture, and on failure it sets horaActual to
                        // DateTime.MinValue, so the kept time becomes 00:00:00. Example: a stored
                        // time of 14:30:00 and a newly picked day give that day followed by
                        // 14:30:00.
                        DateTime.TryParse(((AtributoLibre)datePicker.BindingContext).Valor, out horaActual);
                    }
                    DateTime resultado = fecha.Date;
                    resultado = resultado.Add(horaActual.TimeOfDay);
                    return resultado.ToString("dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture);
                }
                else
                {
                    return "";
                }
            }
        }

        /// <summary>
        /// Counterpart for the time picker: it reads the time of day from Valor and, on the way
        /// back, keeps the stored date.
        /// </summary>
        private class DateTimeToTimeSpanConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                if (value != null && value is string valor)
                {
                    // Only the time of day is returned. As with the date converter, a differently
                    // formatted string makes ParseExact throw.
                    return DateTime.ParseExact(valor, "dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture).TimeOfDay;
                }
                else
                {
                    return null;
                }
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                if (value != null && value is TimeSpan hora)
                {
                    DateTime fechaActual = DateTime.Today;
                    if (parameter != null && parameter is TimePicker timePicker && timePicker.BindingContext != null)
                    {
                        // On a failed parse fechaActual becomes DateTime.MinValue, so the date
                        // part falls back to that value rather than today.
                        DateTime.TryParse(((AtributoLibre)timePicker.BindingContext).Valor, out fechaActual);
                    }
                    DateTime resultado = fechaActual.Date;
                    // Example: picking 09:15 gives the stored date followed by 09:15:00 in the
                    // same fixed format.
                    resultado = resultado.Add(hora);
                    return resultado.ToString("dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture);
                }
                else
                {
                    return "";
                }
            }
        }

        /// <summary>
        /// Date only, with no time part: the picked date is written as "dd/MM/yyyy" and read back
        /// with the same exact format.
        /// </summary>
        private class StringToFechaConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                if (value != null && value is string valor)
                {
                    // Any other shape, including a value that also carries a time, makes
                    // ParseExact throw FormatException; a null or non-string value gives a null
                    // date.
                    return DateTime.ParseExact(valor, "dd/MM/yyyy", CultureInfo.InvariantCulture);
                }
                else
                {
                    return null;
                }
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                if (value != null && value is DateTime fecha)
                {
                    // Anything that is not a DateTime, including a cleared date, stores an empty
                    // string in Valor.
                    return fecha.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);
                }
                else
                {
                    return "";
                }
            }
        }

        #endregion
    }
}
