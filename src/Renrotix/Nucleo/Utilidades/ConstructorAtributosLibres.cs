/*
 * Builds .NET MAUI views for free-form attributes, where a numeric type id on each attribute
 * selects the view, and groups them under a collapsible Expander added to a named StackLayout.
 * CrearAgrupacionAtributosLibres walks a list of AtributoLibre, and CrearVistaAtributoLibre picks
 * a builder for each one. Each builder creates a control with a two-way binding to the attribute's
 * Valor text, and CrearAtributoLibre puts that control and its label into an AtributoLibreView<T>
 * grid. In that grid, Operacion sets IsEnabled, and each IsEnabled change re-runs the required
 * marking and the per-view callbacks. Private converters translate the Valor string to and from
 * picker items, dates and times. BindingOperacion must be set before any view is created, and
 * OnValueChanged is raised when a control's tracked value changes.
 */
using CommunityToolkit.Maui.Views;
using Renrotix.Nucleo.Modelo.AtributosLibres;
using Renrotix.Presentacion.Converter;
using Renrotix.Presentacion.Controles;
using Renrotix.Recursos;
using Renrotix.Recursos.Diccionario;
using Maui.Tabs.Components;
using Microsoft.Maui.Controls;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using System;
using IValueConverter = Microsoft.Maui.Controls.IValueConverter;
using Microsoft.Maui.Layouts;
using Microsoft.Maui;
using Microsoft.Maui.Controls.Shapes;

namespace Renrotix.Nucleo.Utilidades;

public class ConstructorAtributosLibres
{
    /// <summary>
    /// Raised with the control as sender when the tracked value property of a built control
    /// changes; a null delegate just skips the call.
    /// </summary>
    public Action<object, PropertyChangedEventArgs>? OnValueChanged;
    /// <summary>
    /// Binding path applied to each created view's Operacion property; it has no explicit source,
    /// so it resolves against the view's BindingContext and must be assigned before views are
    /// built.
    /// </summary>
    public string BindingOperacion;
    /// <summary>
    /// Shared placeholder colour for the picker and the entry controls.
    /// </summary>
    private readonly Color PlaceHolderColor = RecursosInfo.GrisClaro;


    public ConstructorAtributosLibres()
    {
    }

    /// <summary>
    /// Returns null when atributoLibre is null; otherwise it picks a builder by IdTipoDatoSencillo
    /// and binds the result's Operacion to BindingOperacion. The expander argument is only passed
    /// on to the long-text builder.
    /// </summary>
    public View CrearVistaAtributoLibre<T>(AtributoLibre atributoLibre, Expander agrupacion) where T : class
    {
        View vistaAtributoLibre = null;
        if (atributoLibre != null)
        {
            // Type 5 goes to the picker, 2 to the numeric entry, 1 to plain or long text, 4 to the
            // date picker and 3 to the checkbox; any other id falls back to a single-line text
            // entry.
            switch (atributoLibre.IdTipoDatoSencillo)
            {
                case 5:
                    vistaAtributoLibre = CrearVistaAtributoLibreEnumerado<T>(atributoLibre);
                    break;
                case 2:
                    vistaAtributoLibre = CrearVistaAtributoLibreNumerico<T>(atributoLibre);
                    break;
                case 1:
                    // Long text is chosen when any one test holds: LongitudMaxima above 1000, a
                    // label longer than 10 characters, or a current value longer than 20. A null
                    // LongitudMaxima compares false. Example: a 13-character label with
                    // LongitudMaxima 50 gives the multi-line editor, while a 5-character label, a
                    // 4-character value and LongitudMaxima 50 give the single-line entry.
                    var texto = atributoLibre.LongitudMaxima > 1000 || (atributoLibre.Etiqueta ?? "").Length > 10 || (atributoLibre.Valor ?? "").Length > 20;
                    if (texto)
                        vistaAtributoLibre = CrearVistaAtributoLibreTextoLargo<T>(atributoLibre, agrupacion);
                    else
                        vistaAtributoLibre = CrearVistaAtributoLibreTexto<T>(atributoLibre);
                    break;
                case 4:
                    vistaAtributoLibre = CrearVistaAtributoLibreFecha<T>(atributoLibre);
                    break;
                case 3:
                    vistaAtributoLibre = CrearVistaAtributoLibreBooleano<T>(atributoLibre);
                    break;
                default:
                    vistaAtributoLibre = CrearVistaAtributoLibreTexto<T>(atributoLibre);
                    break;
            }

            // Done after the switch so that every type gets the binding; when Operacion later
            // changes, AtributoLibreView<T> switches IsEnabled, and that re-runs the enabled and
            // required callbacks wired by the builders.
            vistaAtributoLibre.SetBinding(AtributoLibreView<T>.OperacionProperty, BindingOperacion);
        }
        return vistaAtributoLibre;
    }

    /// <summary>
    /// Puts a built control and its label into an AtributoLibreView&lt;T&gt;, adds value-change
    /// tracking when nombreAtributoValor is given, and installs the callbacks for Obligatorio and
    /// IsEnabled. vertical puts the label above the control; otherwise the label sits to its left.
    /// </summary>
    private AtributoLibreView<T> CrearAtributoLibre<T>(AtributoLibre atributoLibre, View atributo, string nombreAtributoValor, bool vertical = false) where T : class
    {
        // The label starts with Etiqueta; MarcarAtributoObligatorio later rewrites its Text to add
        // or drop the ' *' suffix.
        var tag = new Label()
        {
            Text = atributoLibre.Etiqueta,
            FontSize = 18,
            TextColor = RecursosInfo.AzulRenrotix,
            VerticalOptions = LayoutOptions.Center,
            HorizontalOptions = LayoutOptions.Start,
            VerticalTextAlignment = TextAlignment.Center,
            HorizontalTextAlignment = TextAlignment.Start
        };

        AtributoLibreView<T> vistaAtributoLibre;

        if (vertical)
        {
            vistaAtributoLibre = new()
            {
                HorizontalOptions = LayoutOptions.Fill, Margin = 10,
                RowSpacing = 10
            };
            // Vertical layout: row 0 (star) holds the label and row 1 (auto) holds the control,
            // both in column 0.
            vistaAtributoLibre.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
            vistaAtributoLibre.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });

            vistaAtributoLibre.Children.Add(tag);
            vistaAtributoLibre.SetColumn(tag, 0);
            vistaAtributoLibre.SetRow(tag, 0);

            vistaAtributoLibre.Children.Add(atributo);
            vistaAtributoLibre.SetColumn(atributo, 0);
            vistaAtributoLibre.SetRow(atributo, 1);
        }
        else
        {
            vistaAtributoLibre = new()
            {
                HorizontalOptions = LayoutOptions.Fill,
                Margin = 10,
                ColumnSpacing = 10
            };
            // Horizontal layout: the label column sizes to its text and the control takes the
            // remaining width.
            vistaAtributoLibre.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Auto) });
            vistaAtributoLibre.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });

            vistaAtributoLibre.Children.Add(tag);
            vistaAtributoLibre.SetColumn(tag, 0);
            vistaAtributoLibre.SetRow(tag, 0);

            vistaAtributoLibre.Children.Add(atributo);
            vistaAtributoLibre.SetColumn(atributo, 1);
            vistaAtributoLibre.SetRow(atributo, 0);
        }

        UtilidadesPresentacion.AddFocusAtributoAVistaAtributo(vistaAtributoLibre, atributo);

        // Only builders that pass a property name get tracking; the date-and-time builder passes
        // null and raises OnValueChanged through its own handlers.
        if (!string.IsNullOrEmpty(nombreAtributoValor))
        {
            // The handler is attached after the builder has bound the control and copied any
            // ValorDefecto, so those initial changes do not reach it. Later changes of the named
            // property mark the attribute PendienteSinc and are forwarded to OnValueChanged.
            atributo.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nombreAtributoValor)
                {
                    atributoLibre.PendienteSinc = true;

                    OnValueChanged?.Invoke(sender, e);
                }
            };
        }

        // Runs whenever Obligatorio changes, and also after every IsEnabled change because
        // AtributoLibreView<T> re-raises Obligatorio then; it reads the Obligatorio getter, which
        // returns false while the view is disabled.
        vistaAtributoLibre.OnObligatorioPropertyChanged = () =>
        {
            switch (atributoLibre.IdTipoDatoSencillo)
            {
                // En el caso que el atrubuto libre sea de tipo 1 (texto), 2 (numerico largo), 3 (booleano) o 4 (fecha), el '*' lo no se pondra en el control, se pondra en el
                // label (tag)
                case 1:
                case 2:
                case 3:
                case 4:
                default:
                    MarcarAtributoObligatorio<T>(atributoLibre, atributo, tag, vistaAtributoLibre.Obligatorio);
                    break;
                // En el caso que el atributo libre sea de tipo 5 (enumerado), se comprobará si tiene valores, en caso afircmativo
                // se actuará igual que en el caso de arriba, es decir, el '*' se pondra en el label (tag).
                // En caso contrario, no se pondra '*' y se pondra Obligatorio a false.
                case 5:
                    if (atributoLibre.ListaValoresEnumerado != null && atributoLibre.ListaValoresEnumerado.Count > 0)
                    {
                        MarcarAtributoObligatorio<T>(atributoLibre, atributo, tag, vistaAtributoLibre.Obligatorio);
                    }
                    else
                    {
                        MarcarAtributoObligatorio<T>(atributoLibre, atributo, tag, false);
                    }
                    break;
            }
        };

        // Copies ValorDefecto into an empty Valor when the view becomes enabled while Operacion is
        // Alta. Every builder except the checkbox one assigns its own OnIsEnabledPropertyChanged
        // after this call, which replaces this callback, so only checkbox views keep it.
        vistaAtributoLibre.OnIsEnabledPropertyChanged = () =>
        {
            var esNuevoRegistro = vistaAtributoLibre.Operacion == OperacionFicha.Alta;

            if (vistaAtributoLibre.IsEnabled && esNuevoRegistro)
            {
                if (string.IsNullOrWhiteSpace(atributoLibre.Valor) && atributoLibre.ValorDefecto != null)
                {
                    atributoLibre.Valor = atributoLibre.ValorDefecto;
                }
            }
        };

        // Set last, after both callbacks exist: a change from the default false raises
        // OnObligatorioPropertyChanged and applies the ' *'. Setting false raises no change, so
        // the label stays as it was created.
        vistaAtributoLibre.Obligatorio = atributoLibre.Obligatorio;

        return vistaAtributoLibre;
    }

    /// <summary>
    /// The label text is rebuilt from Etiqueta on every call, so repeated calls never stack
    /// asterisks; obligatorio alone decides between the marked and plain forms.
    /// </summary>
    private void MarcarAtributoObligatorio<T>(AtributoLibre atributoLibre, View atributo, Label tag, bool obligatorio)
        where T : class
    {
        // Si el atributo es obligatorio, se añade un * al final de la etiqueta, para que también tenga el mismo aspecto visual
        // que el resto de atributos obligatorios
        if (obligatorio)
        {
            tag.Text = atributoLibre.Etiqueta + " *";

            // El check de los switch no se comprueba, por imagen de la aplicación
            if (!(atributo is CheckBox))
            {
                UtilidadesPresentacion.SubscribirNotificacionCampoObligatorio<T>(atributo);
            }
        }
        else
        {
            tag.Text = atributoLibre.Etiqueta;

            // El check de los switch no comprueba, por imagen de la aplicación
            if (!(atributo is CheckBox))
            {
                UtilidadesPresentacion.UnSubscribirNotificacionCampoObligatorio<T>(atributo);
            }
        }
    }

    /// <summary>
    /// Builds the type-5 picker. Its options are the attribute's enumerated values, and Valor holds
    /// the selected option's Id as text, translated by EnumeradoConverter.
    /// </summary>
    private AtributoLibreView<T> CrearVistaAtributoLibreEnumerado<T>(AtributoLibre atributoLibre) where T : class
    {
        var atributo = new CustomPicker()
        {
            Title = Traductor.Traducir("general.elegirOpcion"),
            PlaceholderColor = PlaceHolderColor,
            FontSize = 18,
            VerticalOptions = LayoutOptions.Center,
            HorizontalOptions = LayoutOptions.Fill,
            TextAlignment = CustomPickerTextAlignment.Rigth,
            HideBorder = true
        };

        // The picker is disabled with a 'no options' title when the list is null or empty, or when
        // any entry has a null Valor (Valor is the display text). In that case no bindings are set
        // and ValorDefecto is not applied.
        if (atributoLibre.ListaValoresEnumerado == null ||
            atributoLibre.ListaValoresEnumerado.Count < 1 ||
            atributoLibre.ListaValoresEnumerado.Any(valorEnumeradoAtributoLibre => valorEnumeradoAtributoLibre.Valor == null))
        {
            atributo.IsEnabled = false;
            atributo.Title = Traductor.Traducir("general.sinOpciones");
        }
        else
        {
            // Sorted by Orden, with ties broken by Id, and stored back on the attribute so that
            // ItemsSource and the converter parameter see the same ordered list.
            atributoLibre.ListaValoresEnumerado = atributoLibre.ListaValoresEnumerado
                .OrderBy(x => x.Orden).ThenBy(x => x.Id).ToList();

            if (!atributoLibre.Obligatorio)
            {
                // Non-required attributes get OpcicioNull as the first option; the insert changes
                // the list stored on atributoLibre itself.
                atributoLibre.ListaValoresEnumerado.Insert(0, ValorEnumeradoAtributoLibre.OpcicioNull);
            }

            atributo.BindingContext = atributoLibre;

            atributo.SetBinding(Picker.ItemsSourceProperty, "ListaValoresEnumerado");
            atributo.ItemDisplayBinding = new Binding("Valor");
            // SelectedItem maps to Valor through EnumeradoConverter, with the ordered list as
            // parameter. For example, Valor '7' selects the entry whose Id prints as '7', and
            // choosing an entry writes its Id text back to Valor.
            atributo.SetBinding(
                Picker.SelectedItemProperty,
                new Binding("Valor", BindingMode.TwoWay, new EnumeradoConverter(), atributoLibre.ListaValoresEnumerado));

            // Applied once the bindings exist; ValorDefecto has to be an Id in text form for the
            // converter to find a matching entry.
            if (string.IsNullOrWhiteSpace(atributoLibre.Valor) && atributoLibre.ValorDefecto != null)
            {
                atributoLibre.Valor = atributoLibre.ValorDefecto;
            }
        }

        // Tracks SelectedItem, so a new selection sets PendienteSinc and raises OnValueChanged.
        var vistaAtributoLibre = CrearAtributoLibre<T>(
            atributoLibre,
            atributo,
            Picker.SelectedItemProperty.PropertyName);

        // Replaces the callback set by CrearAtributoLibre: while enabled the picker shows the
        // 'choose an option' title, and while disabled the title is cleared.
        vistaAtributoLibre.OnIsEnabledPropertyChanged = () =>
        {
            if (vistaAtributoLibre.IsEnabled)
            {
                atributo.Title = Traductor.Traducir("general.elegirOpcion");
            }
            else
            {
                atributo.Title = null;
            }
        };

        return vistaAtributoLibre;
    }

    private AtributoLibreView<T> CrearVistaAtributoLibreNumerico<T>(AtributoLibre atributoLibre) where T : class
    {
        // Builds the type-2 entry with a numeric keyboard; Valor stays text. A null LongitudMaxima
        // gives no length limit.
        var atributo = new EntryWithoutBorders
        {
            Placeholder = atributoLibre.Etiqueta,
            PlaceholderColor = PlaceHolderColor,
            Keyboard = Keyboard.Numeric,
            MaxLength = atributoLibre.LongitudMaxima ?? int.MaxValue,
            FontSize = 18,
            VerticalOptions = LayoutOptions.Center,
            HorizontalOptions = LayoutOptions.Fill,
            VerticalTextAlignment = TextAlignment.Center,
            HorizontalTextAlignment = TextAlignment.End
        };

        // Each edit is replaced by its EliminarCaracteresNoNumericos result; Text is a bindable
        // property, so writing back an equal value raises no further TextChanged.
        atributo.TextChanged += delegate
        {
            atributo.Text = UtilidadesTexto.EliminarCaracteresNoNumericos(atributo.Text);
        };

        atributo.BindingContext = atributoLibre;

        // The two-way binding carries the filtered text back into Valor.
        atributo.SetBinding(Entry.TextProperty, "Valor", BindingMode.TwoWay);

        // An empty or whitespace Valor takes ValorDefecto before tracking is attached, so this
        // does not mark PendienteSinc; the other builders follow the same order.
        if (string.IsNullOrWhiteSpace(atributoLibre.Valor) && atributoLibre.ValorDefecto != null)
        {
            atributoLibre.Valor = atributoLibre.ValorDefecto;
        }

        var vistaAtributoLibre = CrearAtributoLibre<T>(atributoLibre, atributo, Entry.TextProperty.PropertyName);

        // The placeholder shows the label only while the view is enabled, so an empty disabled
        // field appears blank.
        vistaAtributoLibre.OnIsEnabledPropertyChanged = () =>
        {
            if (vistaAtributoLibre.IsEnabled)
            {
                atributo.Placeholder = atributoLibre.Etiqueta;
            }
            else
            {
                atributo.Placeholder = null;
            }
        };

        return vistaAtributoLibre;
    }

    /// <summary>
    /// Same construction as the numeric entry, but with the default keyboard and emoji stripping in
    /// place of digit filtering.
    /// </summary>
    private AtributoLibreView<T> CrearVistaAtributoLibreTexto<T>(AtributoLibre atributoLibre) where T : class
    {
        var atributo = new EntryWithoutBorders
        {
            Placeholder = atributoLibre.Etiqueta,
            PlaceholderColor = PlaceHolderColor,
            Keyboard = Keyboard.Default,
            MaxLength = atributoLibre.LongitudMaxima ?? int.MaxValue,
            FontSize = 18,
            VerticalOptions = LayoutOptions.Center,
            HorizontalOptions = LayoutOptions.Fill,
            VerticalTextAlignment = TextAlignment.Center,
            HorizontalTextAlignment = TextAlignment.End
        };

        // Each edit is replaced by its EliminarEmoticonos result.
        atributo.TextChanged += delegate
        {
            atributo.Text = UtilidadesTexto.EliminarEmoticonos(atributo.Text);
        };

        atributo.BindingContext = atributoLibre;

        atributo.SetBinding(Entry.TextProperty, "Valor", BindingMode.TwoWay);

        if (string.IsNullOrWhiteSpace(atributoLibre.Valor) && atributoLibre.ValorDefecto != null)
        {
            atributoLibre.Valor = atributoLibre.ValorDefecto;
        }

        var vistaAtributoLibre = CrearAtributoLibre<T>(atributoLibre, atributo, Entry.TextProperty.PropertyName);

        vistaAtributoLibre.OnIsEnabledPropertyChanged = () =>
        {
            if (vistaAtributoLibre.IsEnabled)
            {
                atributo.Placeholder = atributoLibre.Etiqueta;
            }
            else
            {
                atributo.Placeholder = null;
            }
        };

        return vistaAtributoLibre;
    }

    /// <summary>
    /// Multi-line version of the text entry; AutoSize grows the editor as the text changes.
    /// </summary>
    private AtributoLibreView<T> CrearVistaAtributoLibreTextoLargo<T>(AtributoLibre atributoLibre, Expander agrupacion) where T : class
    {
        var atributo = new EditorWithoutBorders
        {
            Placeholder = atributoLibre.Etiqueta,
            PlaceholderColor = PlaceHolderColor,
            Keyboard = Keyboard.Default,
            MaxLength = atributoLibre.LongitudMaxima ?? int.MaxValue,
            FontSize = 18,
            AutoSize = EditorAutoSizeOption.TextChanges,
            VerticalOptions = LayoutOptions.Fill,
            HorizontalOptions = LayoutOptions.Fill
        };

        atributo.TextChanged += delegate
        {
            atributo.Text = UtilidadesTexto.EliminarEmoticonos(atributo.Text);
        };

        atributo.BindingContext = atributoLibre;

        atributo.SetBinding(Entry.TextProperty, "Valor", BindingMode.TwoWay);

        if (string.IsNullOrWhiteSpace(atributoLibre.Valor) && atributoLibre.ValorDefecto != null)
        {
            atributoLibre.Valor = atributoLibre.ValorDefecto;
        }

        // true selects the vertical layout, so the editor sits below its label with the full row
        // width.
        var vistaAtributoLibre = CrearAtributoLibre<T>(atributoLibre, atributo, Entry.TextProperty.PropertyName, true);

        vistaAtributoLibre.OnIsEnabledPropertyChanged = () =>
        {
            if (vistaAtributoLibre.IsEnabled)
            {
                atributo.Placeholder = atributoLibre.Etiqueta;
            }
            else
            {
                atributo.Placeholder = null;
            }
        };

        return vistaAtributoLibre;
    }

    /// <summary>
    /// Builds the type-4 date picker; Valor holds the date as dd/MM/yyyy text through
    /// StringToFechaConverter.
    /// </summary>
    private AtributoLibreView<T> CrearVistaAtributoLibreFecha<T>(AtributoLibre atributoLibre) where T : class
    {
        var atributo = new NullDatePicker()
        {
            FontSize = 18,
            VerticalOptions = LayoutOptions.Center,
            HorizontalOptions = LayoutOptions.End,
            BackgroundColor = Colors.Transparent
        };

        atributo.BindingContext = atributoLibre;

        atributo.SetBinding(NullDatePicker.DateProperty, "Valor", BindingMode.TwoWay,
            new StringToFechaConverter());

        if (string.IsNullOrWhiteSpace(atributoLibre.Valor) && atributoLibre.ValorDefecto != null)
        {
            atributoLibre.Valor = atributoLibre.ValorDefecto;
        }

        var vistaAtributoLibre = CrearAtributoLibre<T>(atributoLibre, atributo, NullDatePicker.DateProperty.PropertyName);

        // NullDatePicker's PlaceholderText shows the label only while the view is enabled.
        vistaAtributoLibre.OnIsEnabledPropertyChanged = () =>
        {
            if (vistaAtributoLibre.IsEnabled)
            {
                atributo.PlaceholderText = atributoLibre.Etiqueta;
            }
            else
            {
                atributo.PlaceholderText = null;
            }
        };

        return vistaAtributoLibre;
    }

    /// <summary>
    /// Builds a combined date and time editor: two pickers bound to the same Valor in dd/MM/yyyy
    /// HH:mm:ss form, where each converter keeps the other part of the stored value.
    /// </summary>
    private AtributoLibreView<T> CrearVistaAtributoLibreFechahora<T>(AtributoLibre atributoLibre) where T : class
    {
        var atributoFecha = new NullDatePicker()
        {
            FontSize = 18,
            VerticalOptions = LayoutOptions.Center,
            HorizontalOptions = LayoutOptions.End
        };

        atributoFecha.BindingContext = atributoLibre;

        // The picker itself is passed as converter parameter, which lets ConvertBack read the
        // current Valor through its BindingContext and keep the time part.
        atributoFecha.SetBinding(DatePicker.DateProperty, new Binding("Valor", BindingMode.TwoWay,
            new DateTimeToDateTimeOffsetConverter(), atributoFecha));

        var atributoHora = new NullTimePicker()
        {
            FontSize = 18,
            VerticalOptions = LayoutOptions.Center,
            HorizontalOptions = LayoutOptions.End
        };

        atributoHora.BindingContext = atributoLibre;

        atributoHora.SetBinding(TimePicker.TimeProperty, new Binding("Valor", BindingMode.TwoWay,
            new DateTimeToTimeSpanConverter(), atributoHora));

        // Horizontal container that places the two pickers side by side, aligned to the right;
        // this container is the control handed to CrearAtributoLibre.
        var atributo = new StackLayout()
        {
            Orientation = StackOrientation.Horizontal,
            HorizontalOptions = LayoutOptions.End,
            Margin = 0,
            Spacing = 5
        };

        atributo.Children.Add(atributoFecha);
        atributo.Children.Add(atributoHora);

        // Value changes are forwarded with the container as sender, not the individual picker.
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

        var vistaAtributoLibre = CrearAtributoLibre<T>(atributoLibre, atributo, null);

        vistaAtributoLibre.OnIsEnabledPropertyChanged = () =>
        {
            if (vistaAtributoLibre.IsEnabled)
            {
                atributoFecha.PlaceholderText = atributoLibre.Etiqueta;
            }
            else
            {
                atributoFecha.PlaceholderText = null;
            }
        };

        return vistaAtributoLibre;
    }

    /// <summary>
    /// Builds a time picker whose value is bound to Valor through StringToTiempoConverter.
    /// </summary>
    private AtributoLibreView<T> CrearVistaAtributoLibreHora<T>(AtributoLibre atributoLibre) where T : class
    {
        var atributo = new NullTimePicker()
        {
            FontSize = 18,
            VerticalOptions = LayoutOptions.Center,
            HorizontalOptions = LayoutOptions.End
        };

        atributo.BindingContext = atributoLibre;

        atributo.SetBinding(TimePicker.TimeProperty, "Valor", BindingMode.TwoWay, new StringToTiempoConverter());

        if (string.IsNullOrWhiteSpace(atributoLibre.Valor) && atributoLibre.ValorDefecto != null)
        {
            atributoLibre.Valor = atributoLibre.ValorDefecto;
        }

        var vistaAtributoLibre = CrearAtributoLibre<T>(atributoLibre, atributo, TimePicker.TimeProperty.PropertyName);

        vistaAtributoLibre.OnIsEnabledPropertyChanged = () =>
        {
            if (vistaAtributoLibre.IsEnabled)
            {
                atributo.PlaceholderText = atributoLibre.Etiqueta;
            }
            else
            {
                atributo.PlaceholderText = null;
            }
        };

        return vistaAtributoLibre;
    }

    /// <summary>
    /// Builds the type-3 checkbox, bound to Valor through TagSiNoToBoolConverter; it sets no
    /// enabled callback of its own, so it keeps the default-value one from CrearAtributoLibre.
    /// </summary>
    private AtributoLibreView<T> CrearVistaAtributoLibreBooleano<T>(AtributoLibre atributoLibre) where T : class
    {
        var atributo = new CheckBox()
        {
            VerticalOptions = LayoutOptions.Center,
            HorizontalOptions = LayoutOptions.End
        };

        atributo.BindingContext = atributoLibre;

        atributo.SetBinding(CheckBox.IsCheckedProperty, "Valor", BindingMode.TwoWay,
            new TagSiNoToBoolConverter());

        if (string.IsNullOrWhiteSpace(atributoLibre.Valor) && atributoLibre.ValorDefecto != null)
        {
            atributoLibre.Valor = atributoLibre.ValorDefecto;
        }

        return CrearAtributoLibre<T>(atributoLibre, atributo, CheckBox.IsCheckedProperty.PropertyName);
    }
    /// <summary>
    /// Adds one expander titled nombreAgrupacion, holding one row per attribute, to the StackLayout
    /// named nombreVistaAtributosLibres inside vistaGeneral. A null list does nothing, while an
    /// empty list still adds an expander with no rows.
    /// </summary>
    public void CrearAgrupacionAtributosLibres<T>(View vistaGeneral, string nombreVistaAtributosLibres, string nombreAgrupacion, List<AtributoLibre> listaAtributosLibres)
        where T : class
    {
        // Si la lista de atributos no es null, si que habrá que crearlos
        if (listaAtributosLibres != null)
        {
            try
            {
                // Se crea el expander donde irán todos los atributos que hay en la lista de
                // atributos libres de este objeto
                var expander = new Expander();
                expander.Focused += UtilidadesPresentacion.ScrollOnExpanderTapped;

                // Se crea el stack en el que irán todos los atributos libres
                var layoutAtributos = new StackLayout { Spacing = 0, BackgroundColor = Colors.White };

                // Se crean los atributos libres mientras haya atributos
                foreach (var atributoLibre in listaAtributosLibres)
                {
                    // A failing attribute is logged and a toast is shown, and the loop goes on
                    // with the remaining attributes.
                    try
                    {
                        // Each row is the attribute view followed by a grey separator 1 unit high.
                        var stack = new StackLayout { Spacing = 0, BackgroundColor = Colors.White };
                        stack.Children.Add(CrearVistaAtributoLibre<T>(atributoLibre, expander));
                        stack.Children.Add(new BoxView()
                        {
                            BackgroundColor = RecursosInfo.GrisRenrotix,
                            Margin = 0,
                            HeightRequest = 1,
                            HorizontalOptions = LayoutOptions.Fill
                        });
                        layoutAtributos.Children.Add(stack);
                    }
                    catch (Exception ex)
                    {
                        Log.e("Error al crear el atributo libre " + atributoLibre?.Etiqueta, ex);
                        UtilidadesDialogos.Toast(Traductor.Traducir("general.errorInterno"));
                    }
                }

                // Ahora se crea el layout donde irán los botones de expandir y plegar el expander
                var layoutBotonExpander = new StackLayout { Spacing = 0, BackgroundColor = Colors.White };
                // The header grid shows the group name on the left and a 16x16 icon on the right.
                layoutBotonExpander.Children.Add(new Grid
                {
                    Children =
                    {
                        new Label
                        {
                            Text = nombreAgrupacion,
                            FontSize = 18,
                            FontAttributes = FontAttributes.Bold,
                            TextColor = RecursosInfo.AzulRenrotix,
                            HorizontalOptions = LayoutOptions.Start,
                            VerticalOptions = LayoutOptions.Center,
                            HorizontalTextAlignment = TextAlignment.Start,
                            VerticalTextAlignment = TextAlignment.Center
                        },
                        new Image()
                        {
                            HeightRequest = 16,
                            WidthRequest = 16,
                            HorizontalOptions = LayoutOptions.End,
                            VerticalOptions = LayoutOptions.Center,
                            Triggers =
                            {
                                new DataTrigger(typeof(Image))
                                {
                                    // Two DataTriggers bound to the expander's IsExpanded swap the
                                    // icon: the collapse image while open, the expand image while
                                    // closed.
                                    Binding = new Binding(".IsExpanded", source: expander),
                                    Value = true,
                                    Setters = { new Setter
                                        {
                                            Property = Image.SourceProperty,
                                            Value = "icono_colapsar.png",
                                        }
                                    }
                                },
                                new DataTrigger(typeof(Image))
                                {
                                    Binding = new Binding(".IsExpanded", source: expander),
                                    Value = false,
                                    Setters = { new Setter
                                        {
                                            Property = Image.SourceProperty,
                                            Value = "icono_expandir.png",
                                        }
                                    }
                                }
                            }
                        }
                    },
                    Margin = 5
                });
                layoutBotonExpander.Children.Add(new BoxView()
                {
                    BackgroundColor = RecursosInfo.GrisRenrotix,
                    Margin = 0,
                    HeightRequest = 1,
                    HorizontalOptions = LayoutOptions.Fill
                });

                // Se añaden la parte de abajo del expander (la que contiene los botones), como la cabecera del expander
                expander.Header = layoutBotonExpander;

                // Se añade el layout con los atributos libres, como contenido del expander
                expander.Content = layoutAtributos;

                // Para acabar, el expander estará expandido al mostrarse por primera vez
                expander.IsExpanded = true;

                // Añadimos el expander con todos los atributos libres, al layout donde irán metidos todos los atributos libres,
                // agrupados mediante los expanders con sus cabeceras
                (vistaGeneral.FindByName(nombreVistaAtributosLibres) as StackLayout).Children.Add(expander);
            }
            catch (Exception ex)
            {
                // Also reached when vistaGeneral has no element by that name or the element is not
                // a StackLayout, because the cast then yields null and reading Children throws;
                // nothing is added in that case.
                Log.e("Error al crear la agrupación " + nombreAgrupacion, ex);
                UtilidadesDialogos.Toast(Traductor.Traducir("general.errorInterno"));
            }
        }
    }



    /// <summary>
    /// Maps Valor, an Id in text form, to the matching ValorEnumeradoAtributoLibre in the list
    /// passed as parameter, and maps a chosen entry back to its Id text.
    /// </summary>
    private class EnumeradoConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value != null && value is string valueAtributoLibre && parameter != null)
            {
                var listaObjetos = parameter as List<ValorEnumeradoAtributoLibre>;

                if (listaObjetos != null)
                {
                    // Matches by Id.ToString(): Valor '3' picks the first entry whose Id prints as
                    // '3'. No match returns null, while a non-string value or a missing list
                    // returns an empty string.
                    return listaObjetos.FirstOrDefault(v => v.Id != null && v.Id.ToString().Equals(valueAtributoLibre));
                }
            }

            return "";
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value != null && value is ValorEnumeradoAtributoLibre atributo)
            {
                // Writes the chosen entry's Id as text; any other value becomes null.
                return atributo.Id.ToString();
            }

            return null;
        }
    }

    /// <summary>
    /// Converter for the date half of a dd/MM/yyyy HH:mm:ss value: Convert yields the date at
    /// midnight, and ConvertBack joins the picked date with the time of the current Valor.
    /// </summary>
    private class DateTimeToDateTimeOffsetConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value != null && value is string fecha)
            {
                // ParseExact uses the invariant culture: '05/03/2024 14:30:00' gives 5 March 2024
                // 00:00 after .Date, and text in any other shape throws FormatException.
                return DateTime.ParseExact(fecha, "dd/MM/yyyy HH:mm:ss",
                    System.Globalization.CultureInfo.InvariantCulture).Date;
            }

            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value != null && value is DateTime dt)
            {
                var hora = DateTime.Today;
                if (parameter != null)
                {
                    var selector = parameter as DatePicker;
                    if (selector != null && selector.BindingContext != null)
                    {
                        // TryParse uses the current culture; on failure it sets hora to
                        // DateTime.MinValue, so the stored time becomes 00:00:00.
                        DateTime.TryParse(((AtributoLibre)selector.BindingContext).Valor, out hora);
                    }
                }

                // Example: a picked 10/03/2024 with Valor '05/03/2024 14:30:00' gives '10/03/2024
                // 14:30:00', because only the time of day is taken from the parsed value.
                dt = dt.Date;
                dt = dt.Add(hora.TimeOfDay);

                return dt.ToString("dd/MM/yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
            }

            return "";
        }
    }

    /// <summary>
    /// Counterpart for the time half: Convert yields TimeOfDay, and ConvertBack keeps the date of
    /// the current Valor and adds the picked time.
    /// </summary>
    private class DateTimeToTimeSpanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value != null && value is string fecha)
            {
                return DateTime.ParseExact(fecha, "dd/MM/yyyy HH:mm:ss",
                    System.Globalization.CultureInfo.InvariantCulture).TimeOfDay;
            }

            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value != null && value is TimeSpan tiempo)
            {
                var fecha = DateTime.Today;
                if (parameter != null)
                {
                    var selector = parameter as TimePicker;
                    if (selector != null && selector.BindingContext != null)
                    {
                        // Same current-culture TryParse; on failure fecha becomes
                        // DateTime.MinValue, so the result is 01/01/0001 plus the picked time.
                        DateTime.TryParse(((AtributoLibre)selector.BindingContext).Valor, out fecha);
                    }
                }

                // Example: Valor '05/03/2024 14:30:00', parsed day-first, and a picked 09:15 give
                // '05/03/2024 09:15:00'.
                fecha = fecha.Date;
                fecha = fecha.Add(tiempo);

                return fecha.ToString("dd/MM/yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
            }

            return "";
        }
    }

    /// <summary>
    /// Date converter for Valor text in dd/MM/yyyy form: '05/03/2024' becomes 5 March 2024 and
    /// back. Convert throws FormatException on any other shape, including an empty string, and
    /// returns null for a non-string; ConvertBack returns an empty string for a non-date.
    /// </summary>
    private class StringToFechaConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value != null && value is string fecha)
            {
                return DateTime.ParseExact(fecha, "dd/MM/yyyy",
                    System.Globalization.CultureInfo.InvariantCulture);
            }

            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value != null && value is DateTime dt)
            {
                return dt.ToString("dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture);
            }

            return "";
        }
    }

    /// <summary>
    /// Grid holding one attribute's label and control. It exposes Obligatorio and Operacion as
    /// bindable properties and reacts to them, and to IsEnabled, through the callbacks that the
    /// builders assign.
    /// </summary>
    public class AtributoLibreView<T> : Grid
    {
        /// <summary>
        /// Obligatorio defaults to false and Operacion to Alta; both are registered with T as the
        /// declaring type.
        /// </summary>
        public static BindableProperty ObligatorioProperty = BindableProperty.Create(nameof(Obligatorio), typeof(bool), typeof(T), false, BindingMode.OneWay);
        public static BindableProperty OperacionProperty = BindableProperty.Create(nameof(Operacion), typeof(OperacionFicha), typeof(T), OperacionFicha.Alta, BindingMode.OneWay);

        public AtributoLibreView()
        {
        }

        /// <summary>
        /// Reads false while the view is disabled, whatever value is stored.
        /// </summary>
        public bool Obligatorio
        {
            get => ((bool)GetValue(ObligatorioProperty)) && IsEnabled;
            set => SetValue(ObligatorioProperty, value);
        }

        public OperacionFicha Operacion
        {
            get => (OperacionFicha)GetValue(OperacionProperty);
            set => SetValue(OperacionProperty, value);
        }

        /// <summary>
        /// The base notification runs first, then the handling specific to each of the three
        /// properties.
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
                // Re-raises Obligatorio so that the required marking is recomputed with the new
                // IsEnabled: disabling drops the ' *' and the notification, and enabling restores
                // them when the stored value is true.
                OnPropertyChanged(ObligatorioProperty.PropertyName);
            }
            else if (propertyName == OperacionProperty.PropertyName)
            {
                OnOperacionPropertyChanged();
            }
        }

        /// <summary>
        /// Alta and Modificacion enable the view and Consulta disables it; any other value leaves
        /// IsEnabled unchanged. Operacion defaults to Alta, so a bound value of Alta raises no
        /// change and the view keeps its current IsEnabled.
        /// </summary>
        public void OnOperacionPropertyChanged()
        {
            switch (Operacion)
            {
                case (OperacionFicha.Alta):
                    IsEnabled = true;
                    break;
                case (OperacionFicha.Consulta):
                    IsEnabled = false;
                    break;
                case (OperacionFicha.Modificacion):
                    IsEnabled = true;
                    break;
            }
        }

        /// <summary>
        /// Set by the builders; assigning replaces the previous delegate rather than adding to it.
        /// </summary>
        public Action OnObligatorioPropertyChanged { get; set; }
        public Action OnIsEnabledPropertyChanged { get; set; }
    }

}
