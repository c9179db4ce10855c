/*
 * A ListView that loads more data as the user scrolls. When the row for the last item of an IList
 * source appears, LoadMoreCommand runs if it can execute. Replacing ItemsSource triggers an
 * unanimated ScrollTo call. The two refresh colours default to white and are only stored as
 * bindable values here.
 */
using System.Windows.Input;

namespace RenleZa.Presentacion.Controles;

public class CustomListView : ListView
{
    public static readonly BindableProperty RefreshColorProperty =
        BindableProperty.Create(nameof(RefreshColor), typeof(Color), typeof(CustomListView), Colors.White, propertyChanged: null);

    public static readonly BindableProperty RefreshBackgroundColorProperty =
        BindableProperty.Create(nameof(RefreshBackgroundColor), typeof(Color), typeof(CustomListView), Colors.White, propertyChanged: null);

    public static readonly BindableProperty LoadMoreCommandProperty =
        BindableProperty.Create(nameof(LoadMoreCommand), typeof(ICommand), typeof(CustomListView), default(ICommand));


    /// <summary>
    /// Set to the item whose appearance last ran LoadMoreCommand. Nothing in this class reads it.
    /// </summary>
    object LastItem;

    public Color RefreshColor
    {
        get => (Color)GetValue(RefreshColorProperty);
        set => SetValue(RefreshColorProperty, value);
    }

    public Color RefreshBackgroundColor
    {
        get => (Color)GetValue(RefreshBackgroundColorProperty);
        set => SetValue(RefreshBackgroundColorProperty, value);
    }

    public ICommand LoadMoreCommand
    {
        get => (ICommand)GetValue(LoadMoreCommandProperty);
        set => SetValue(LoadMoreCommandProperty, value);
    }

    public CustomListView()
	{
		ItemAppearing += CustomListView_ItemAppearing;
		PropertyChanged += CustomListView_PropertyChanged;
	}

    public CustomListView(ListViewCachingStrategy cachingStrategy) : base(cachingStrategy)
    {
        ItemAppearing += CustomListView_ItemAppearing;
        PropertyChanged += CustomListView_PropertyChanged;
    }

    private void CustomListView_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
	{
		if (e.PropertyName.Equals(IsRefreshingProperty.PropertyName))
		{
			bool isRefresing = IsRefreshing;
        }
		else if (e.PropertyName.Equals(ItemsSourceProperty.PropertyName))
        {
            ScrollTo(this, ScrollToPosition.MakeVisible, false);
        }
    }

	private void CustomListView_ItemAppearing(object sender, ItemVisibilityEventArgs e)
	{
		// Sources that do not implement IList never trigger loading. The match uses object ==,
		// which compares references, so a boxed value-type item never equals the last element.
		if (ItemsSource is System.Collections.IList items)
		{
			if (e.Item == items[items.Count - 1])
			{
				// The command gets a null parameter for both CanExecute and Execute. The item is
				// recorded only when Execute actually ran.
				if (LoadMoreCommand != null)
					if (LoadMoreCommand.CanExecute(null))
                    {
                        LoadMoreCommand.Execute(null);
                        LastItem = e.Item;
                    }
            }
        }
	}
}
