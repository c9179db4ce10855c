using System.Windows.Input;

namespace RenleZa.Presentacion.Behavior;

/// <summary>
/// Runs Command with the tapped row's item when a row of the list is tapped, and clears the
/// selection afterwards so the same row can be tapped again. The behaviour takes the list's binding
/// context, so Command binds against the list's view model.
/// </summary>
public class ItemTappedBehavior : Behavior<ListView>
{
    public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command),
        typeof(ICommand), typeof(ItemTappedBehavior), null);

    public ICommand Command
    {
        get => (ICommand)GetValue(CommandProperty);
        set => SetValue(CommandProperty, value);
    }

    protected override void OnAttachedTo(ListView bindable)
    {
        base.OnAttachedTo(bindable);
        BindingContext = bindable.BindingContext;
        bindable.BindingContextChanged += Lista_BindingContextChanged;
        bindable.ItemTapped += Lista_ItemTapped;
    }

    protected override void OnDetachingFrom(ListView bindable)
    {
        bindable.BindingContextChanged -= Lista_BindingContextChanged;
        bindable.ItemTapped -= Lista_ItemTapped;
        base.OnDetachingFrom(bindable);
    }

    private void Lista_BindingContextChanged(object sender, EventArgs e)
    {
        BindingContext = ((BindableObject)sender).BindingContext;
    }

    private void Lista_ItemTapped(object sender, ItemTappedEventArgs e)
    {
        if (Command != null && Command.CanExecute(e.Item))
        {
            Command.Execute(e.Item);
        }

        if (sender is ListView lista)
        {
            lista.SelectedItem = null;
        }
    }
}
