/*
 * Builds the preferences page in code: a scrolling column with a property section, a date section
 * and a set of toggle options. Every control binds by member name to PreferenciasModeloVista, so
 * values and commands live in that view-model and the page only lays them out. The constructor
 * builds the whole tree once. Two static helpers produce the repeated date rows and switch rows,
 * taking member names as strings so each row binds to a different property. Whole sections appear
 * or hide through bound boolean properties rather than code in the page.
 */
using CommunityToolkit.Maui.Converters;
using RenleZa;
using RenleZa.Presentacion.ModeloVista.ot2;
using Microsoft.Maui.Controls;


namespace RenleZa.Presentacion.Vista.ot2;

public partial class PreferenciasVista : BaseContentPage<PreferenciasModeloVista>
{
    /// <summary>
    /// Bindings set by name apply to whatever BindingContext the page receives later, so the tree
    /// can be built here before any view-model is attached.
    /// </summary>
    public PreferenciasVista()
    {
        Content = CrearContenido();
    }

    private View CrearContenido()
    {
        var seccionInmueble = new VerticalStackLayout { Spacing = 6 };
        // This section shows only while MostrarPreferenciasVersionRenrotix is true, and the switch
        // added below edits that same value, so turning that switch off hides the property picker.
        seccionInmueble.SetBinding(VisualElement.IsVisibleProperty, nameof(PreferenciasModeloVista.MostrarPreferenciasVersionRenrotix));

        // The entry is read-only, so the user can't type a name; tapping it runs the selector
        // command, and the bound NombreInmueble supplies the displayed text.
        var entradaInmueble = new Entry { Placeholder = "Inmueble", IsReadOnly = true };
        var tocarInmueble = new TapGestureRecognizer();
        tocarInmueble.SetBinding(TapGestureRecognizer.CommandProperty, nameof(PreferenciasModeloVista.CommandAbrirSelectorInmueble));
        entradaInmueble.GestureRecognizers.Add(tocarInmueble);

        var botonEliminarInmueble = new Button { Text = "Eliminar" };
        botonEliminarInmueble.SetBinding(Button.CommandProperty, nameof(PreferenciasModeloVista.CommandEliminarInmueble));

        entradaInmueble.SetBinding(Entry.TextProperty, nameof(PreferenciasModeloVista.NombreInmueble), BindingMode.TwoWay);

        // The star column lets the entry take the remaining width, while the auto column keeps the
        // delete button at its natural size.
        var filaInmueble = new Grid
        {
            ColumnDefinitions =
            {
                new ColumnDefinition { Width = GridLength.Star },
                new ColumnDefinition { Width = GridLength.Auto }
            },
            ColumnSpacing = 6
        };
        filaInmueble.Add(entradaInmueble, 0, 0);
        filaInmueble.Add(botonEliminarInmueble, 1, 0);

        seccionInmueble.Add(new Label { Text = "Inmueble", FontAttributes = FontAttributes.Bold });
        seccionInmueble.Add(filaInmueble);

        // The picker's choices come from ListaFechasVisualizacion, and the chosen item is written
        // back to CampoFechaVisualizacion.
        var selectorFechas = new Picker { Title = "Fechas de visualización" };
        selectorFechas.SetBinding(Picker.ItemsSourceProperty, nameof(PreferenciasModeloVista.ListaFechasVisualizacion));
        selectorFechas.SetBinding(Picker.SelectedItemProperty, nameof(PreferenciasModeloVista.CampoFechaVisualizacion), BindingMode.TwoWay);

        var seccionFechas = new VerticalStackLayout { Spacing = 6 };
        // This section's visibility depends only on MostrarPickerFecha; nothing in this page links
        // it to the picker above.
        seccionFechas.SetBinding(VisualElement.IsVisibleProperty, nameof(PreferenciasModeloVista.MostrarPickerFecha));

        seccionFechas.Add(CrearFilaFecha(
            "Día de inicio",
            nameof(PreferenciasModeloVista.DiaInicio),
            nameof(PreferenciasModeloVista.CommandEliminarDiaInicio)));
        seccionFechas.Add(CrearFilaFecha(
            "Día de fin",
            nameof(PreferenciasModeloVista.DiaFin),
            nameof(PreferenciasModeloVista.CommandEliminarDiaFin)));

        var seccionOpciones = new VerticalStackLayout { Spacing = 6 };
        seccionOpciones.Add(CrearFilaInterruptor("Preferencias de versión", nameof(PreferenciasModeloVista.MostrarPreferenciasVersionRenrotix), BindingMode.TwoWay));
        seccionOpciones.Add(CrearFilaInterruptor("Mostrar observaciones de OT no programada", nameof(PreferenciasModeloVista.MostrarObservacionesOTNoProgramada), BindingMode.TwoWay));
        seccionOpciones.Add(CrearFilaInterruptor("Mostrar proveedor", nameof(PreferenciasModeloVista.MostrarProveedor), BindingMode.TwoWay));
        seccionOpciones.Add(CrearFilaInterruptor("Mostrar periodicidad", nameof(PreferenciasModeloVista.MostrarPeriodicidad), BindingMode.TwoWay));

        // OneWay means the switch only reflects CambiosEstadoOnline and never writes it back;
        // disabling the whole row also blocks toggling, so the row is display-only.
        var filaEstadoOnline = CrearFilaInterruptor("Cambios de estado en línea", nameof(PreferenciasModeloVista.CambiosEstadoOnline), BindingMode.OneWay);
        filaEstadoOnline.IsEnabled = false;
        seccionOpciones.Add(filaEstadoOnline);

        var avisoEstadoOnline = new Label { Text = "Los cambios de estado se envían en línea", FontSize = 12 };
        // The notice follows the same flag, so it appears exactly when the disabled switch shows
        // as on.
        avisoEstadoOnline.SetBinding(VisualElement.IsVisibleProperty, nameof(PreferenciasModeloVista.CambiosEstadoOnline));
        seccionOpciones.Add(avisoEstadoOnline);

        // A ScrollView lets the sections stay reachable when they are taller than the screen; they
        // stack in the order listed.
        return new ScrollView
        {
            Content = new VerticalStackLayout
            {
                Padding = 12,
                Spacing = 12,
                Children =
                {
                    seccionInmueble,
                    new Label { Text = "Fechas", FontAttributes = FontAttributes.Bold },
                    selectorFechas,
                    seccionFechas,
                    new Label { Text = "Opciones", FontAttributes = FontAttributes.Bold },
                    seccionOpciones
                }
            }
        };
    }

    /// <summary>
    /// Builds a label, date picker and delete button in three columns, with the picker two-way
    /// bound to propiedadFecha and the button to propiedadComando.
    /// </summary>
    private static View CrearFilaFecha(string texto, string propiedadFecha, string propiedadComando)
    {
        var selectorFecha = new DatePicker();
        selectorFecha.SetBinding(DatePicker.DateProperty, propiedadFecha, BindingMode.TwoWay);

        var botonEliminar = new Button { Text = "Eliminar" };
        botonEliminar.SetBinding(Button.CommandProperty, propiedadComando);
        // IsNotNullConverter shows the delete button only while the bound date has a value; for
        // example, a null DiaFin hides its button, so there is nothing to clear.
        botonEliminar.SetBinding(VisualElement.IsVisibleProperty, new Binding(propiedadFecha, converter: new IsNotNullConverter()));

        var fila = new Grid
        {
            ColumnDefinitions =
            {
                new ColumnDefinition { Width = GridLength.Auto },
                new ColumnDefinition { Width = GridLength.Star },
                new ColumnDefinition { Width = GridLength.Auto }
            },
            ColumnSpacing = 6
        };
        fila.Add(new Label { Text = texto, VerticalOptions = LayoutOptions.Center }, 0, 0);
        fila.Add(selectorFecha, 1, 0);
        fila.Add(botonEliminar, 2, 0);
        return fila;
    }

    /// <summary>
    /// The caller passes the binding mode: TwoWay for switches the user edits, OneWay for a switch
    /// that should only display its property.
    /// </summary>
    private static View CrearFilaInterruptor(string texto, string propiedad, BindingMode modo)
    {
        var interruptor = new Switch();
        interruptor.SetBinding(Switch.IsToggledProperty, propiedad, modo);

        var fila = new Grid
        {
            ColumnDefinitions =
            {
                new ColumnDefinition { Width = GridLength.Star },
                new ColumnDefinition { Width = GridLength.Auto }
            },
            ColumnSpacing = 6
        };
        fila.Add(new Label { Text = texto, VerticalOptions = LayoutOptions.Center }, 0, 0);
        fila.Add(interruptor, 1, 0);
        return fila;
    }
}
