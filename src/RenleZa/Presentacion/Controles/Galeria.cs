/*
 * Builds a grid of views from a bound collection and rebuilds it whole whenever the source, the
 * template or the column count changes, or an observable source reports any change.
 * OnItemsSourceChanged moves the CollectionChanged subscription from the old collection to the new
 * one, so only the current source triggers rebuilds. Construir clears children, rows and columns
 * first, so every rebuild starts from an empty grid.
 */
using System.Collections;
using System.Collections.Specialized;
using RenleZa.Nucleo.Utilidades;

namespace RenleZa.Presentacion.Controles;

/// <summary>
/// Grid that lays out one view per item of ItemsSource, built from ItemTemplate, filling rows of
/// MaxColumns cells from left to right. With MaxColumns 3, seven items take three rows: 3, 3 and 1.
/// </summary>
public class Galeria : Grid
{
    /// <summary>
    /// A collection that does not implement INotifyCollectionChanged is read only when this
    /// property is set; later changes to it show nothing until it is set again.
    /// </summary>
    public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource),
        typeof(IEnumerable), typeof(Galeria), null, BindingMode.OneWay, propertyChanged: OnItemsSourceChanged);

    public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(nameof(ItemTemplate),
        typeof(DataTemplate), typeof(Galeria), null, BindingMode.OneWay, propertyChanged: OnDisposicionChanged);

    /// <summary>
    /// Values below 1 are read as 1.
    /// </summary>
    public static readonly BindableProperty MaxColumnsProperty = BindableProperty.Create(nameof(MaxColumns),
        typeof(int), typeof(Galeria), 1, BindingMode.OneWay, propertyChanged: OnDisposicionChanged);

    public IEnumerable ItemsSource
    {
        get => (IEnumerable)GetValue(ItemsSourceProperty);
        set => SetValue(ItemsSourceProperty, value);
    }

    public DataTemplate ItemTemplate
    {
        get => (DataTemplate)GetValue(ItemTemplateProperty);
        set => SetValue(ItemTemplateProperty, value);
    }

    public int MaxColumns
    {
        get => (int)GetValue(MaxColumnsProperty);
        set => SetValue(MaxColumnsProperty, value);
    }

    private static void OnItemsSourceChanged(BindableObject bindable, object oldValue, object newValue)
    {
        Galeria galeria = (Galeria)bindable;
        // Unsubscribing here keeps a replaced collection from rebuilding this grid and from
        // holding on to it through the handler.
        if (oldValue is INotifyCollectionChanged coleccionAnterior)
        {
            coleccionAnterior.CollectionChanged -= galeria.ItemsSource_CollectionChanged;
        }
        if (newValue is INotifyCollectionChanged coleccionNueva)
        {
            coleccionNueva.CollectionChanged += galeria.ItemsSource_CollectionChanged;
        }
        galeria.Construir();
    }

    private static void OnDisposicionChanged(BindableObject bindable, object oldValue, object newValue)
    {
        ((Galeria)bindable).Construir();
    }

    /// <summary>
    /// Any change, even one added item, rebuilds every cell instead of touching only the affected
    /// one.
    /// </summary>
    private void ItemsSource_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        Construir();
    }

    /// <summary>
    /// Rebuilds every cell. Columns share the width equally even when the last row is not full, so
    /// cells keep the same size on every row.
    /// </summary>
    private void Construir()
    {
        try
        {
            Children.Clear();
            RowDefinitions.Clear();
            ColumnDefinitions.Clear();

            // The clearing above runs first, so setting either property to null leaves the grid
            // empty.
            if (ItemsSource == null || ItemTemplate == null)
            {
                return;
            }

            int columnas = Math.Max(1, MaxColumns);
            for (int c = 0; c < columnas; c++)
            {
                ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            }

            int indice = 0;
            foreach (object item in ItemsSource)
            {
                // With 3 columns, item 4 goes to row 4 / 3 = 1 and column 4 % 3 = 1; a row is
                // added only when its first item arrives.
                int fila = indice / columnas;
                if (fila >= RowDefinitions.Count)
                {
                    RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                }

                // A template whose content is not a View adds nothing, but indice still advances,
                // so that cell stays empty and later items keep their places.
                if (ItemTemplate.CreateContent() is View vista)
                {
                    vista.BindingContext = item;
                    this.Add(vista, indice % columnas, fila);
                }

                indice++;
            }
        }
        catch (Exception e)
        {
            // A failure midway leaves the cells built so far, and the exception does not reach
            // whoever set the property.
            Log.e("Error al construir la galería", e);
        }
    }
}
