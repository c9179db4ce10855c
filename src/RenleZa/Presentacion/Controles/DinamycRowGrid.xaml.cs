/*
 * Lays out children left to right, row by row, across the number of equal star columns set through
 * Columnas. A new star row is added whenever the existing rows are full. Its own HeightRequest is
 * resized so that each row is as tall as one column is wide. Columnas must be set before any Add,
 * because Add takes the child count modulo the column count. Remove rebuilds the whole layout
 * through Reorganizar, which re-adds the remaining children in order.
 */
using MoreLinq;

namespace RenleZa.Presentacion.Controles;

public class DinamycRowGrid : Grid
{
    public int Columnas
    {
        set
        {
            // This replaces every column, but rows and cell positions of existing children are not
            // recomputed.
            ColumnDefinitions.Clear();
            for (int i = 0; i < value; i++)
                ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
        }
    }
    public View VistaSeleccionada;

    public DinamycRowGrid()
    {
        SizeChanged += (sender, e) =>
        {
            RecaulcularAltura();
        };
        // This copies ColumnSpacing once, at construction. Later changes to ColumnSpacing are not
        // mirrored.
        RowSpacing = ColumnSpacing;
    }

    public new void Add(View view)
    {
        // A new row starts when the row in use is full. With 3 columns, the 4th view sees a count
        // of 3 and gets a new row, then lands in column (4-1)%3 = 0 of row 1.
        if (Children.Count % ColumnDefinitions.Count == 0)
        {
            RowDefinitions.Add(new RowDefinition { Height = new GridLength(1.0, GridUnitType.Star) });
        }

        Children.Add(view);
        Grid.SetColumn(view, (Children.Count - 1) % ColumnDefinitions.Count);
        Grid.SetRow(view, RowDefinitions.Count - 1);

        RecaulcularAltura();

        OnPropertyChanged("Add");
    }

    public void Add(View view, string commandName, object commandParameter)
    {
        TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
        tapGestureRecognizer.Tapped += async (sender, e) =>
        {
            VistaSeleccionada = (View)sender; // Debo definir esto, sino tengo un crash en android, al primer click
            await ((View)sender).FadeTo(0.3f, 100, Easing.CubicOut);
            await ((View)sender).FadeTo(1, 100, Easing.SinOut);
        };

        // The command is looked up by name on the BindingContext. The parameter binding has no
        // path, so commandParameter itself is passed.
        tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(commandName));
        tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding { Source = commandParameter });

        view.GestureRecognizers.Add(tapGestureRecognizer);
        Add(view);
    }

    public bool Remove(View view)
    {
        // If the view is not a child, the layout is left unchanged and false is returned.
        if (Children.Remove(view))
        {
            Reorganizar();
            OnPropertyChanged("Remove");
            return true;
        }

        return false;
    }

    /// <summary>
    /// Rebuilds the grid after a removal. Row definitions are cleared and children are re-added
    /// through Add, which assigns their rows and columns again.
    /// </summary>
    void Reorganizar()
    {
        // The children are copied before Children.Clear, because Add puts them back and assigns
        // new cells in the original order.
        List<IView> childrens = Children.Select(item => { return item; }).ToList();

        Children.Clear();
        RowDefinitions.Clear();

        childrens.ForEach(item => { Add((View)item); });
        childrens.Clear();

        RecaulcularAltura();
    }

    void RecaulcularAltura()
    {
        // Cells are sized as squares. With Width 320, 3 columns and ColumnSpacing 10, each cell is
        // (320-20)/3 = 100, and 2 rows give a HeightRequest of 200. Row spacing is not added.
        double AnchoElemento = (Width - ((ColumnDefinitions.Count - 1) * ColumnSpacing)) / ColumnDefinitions.Count;
        HeightRequest = AnchoElemento * RowDefinitions.Count;
    }
}
