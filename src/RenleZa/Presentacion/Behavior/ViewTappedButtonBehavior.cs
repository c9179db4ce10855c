using System.Windows.Input;
using RenleZa.Nucleo.Elementos;
using RenleZa.Nucleo.Utilidades;

namespace RenleZa.Presentacion.Behavior;

/// <summary>
/// Makes any view act as a button: a tap plays the chosen animation on the view and runs Command
/// with CommandParameter. The behaviour takes the view's binding context, so Command and
/// CommandParameter bind as if they were written on the view itself.
/// </summary>
public class ViewTappedButtonBehavior : Behavior<View>
{
    public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command),
        typeof(ICommand), typeof(ViewTappedButtonBehavior), null);

    public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(nameof(CommandParameter),
        typeof(object), typeof(ViewTappedButtonBehavior), null);

    public static readonly BindableProperty AnimationTypeProperty = BindableProperty.Create(nameof(AnimationType),
        typeof(AnimationType), typeof(ViewTappedButtonBehavior), AnimationType.None);

    public ICommand Command
    {
        get => (ICommand)GetValue(CommandProperty);
        set => SetValue(CommandProperty, value);
    }

    public object CommandParameter
    {
        get => GetValue(CommandParameterProperty);
        set => SetValue(CommandParameterProperty, value);
    }

    public AnimationType AnimationType
    {
        get => (AnimationType)GetValue(AnimationTypeProperty);
        set => SetValue(AnimationTypeProperty, value);
    }

    private View Vista;

    private TapGestureRecognizer TapGestureRecognizer;

    protected override void OnAttachedTo(View bindable)
    {
        base.OnAttachedTo(bindable);
        Vista = bindable;
        BindingContext = bindable.BindingContext;
        bindable.BindingContextChanged += Vista_BindingContextChanged;
        TapGestureRecognizer = new TapGestureRecognizer();
        TapGestureRecognizer.Tapped += Vista_Tapped;
        bindable.GestureRecognizers.Add(TapGestureRecognizer);
    }

    protected override void OnDetachingFrom(View bindable)
    {
        bindable.BindingContextChanged -= Vista_BindingContextChanged;
        if (TapGestureRecognizer != null)
        {
            TapGestureRecognizer.Tapped -= Vista_Tapped;
            bindable.GestureRecognizers.Remove(TapGestureRecognizer);
            TapGestureRecognizer = null;
        }
        Vista = null;
        base.OnDetachingFrom(bindable);
    }

    private void Vista_BindingContextChanged(object sender, EventArgs e)
    {
        BindingContext = ((BindableObject)sender).BindingContext;
    }

    /// <summary>
    /// A disabled view ignores the tap. The command runs at once; the animation is not awaited, so
    /// it never delays or blocks the action.
    /// </summary>
    private void Vista_Tapped(object sender, TappedEventArgs e)
    {
        if (Vista == null || !Vista.IsEnabled)
        {
            return;
        }

        Animar(Vista).SafeFireAndForget(false);

        object parametro = CommandParameter;
        if (Command != null && Command.CanExecute(parametro))
        {
            Command.Execute(parametro);
        }
    }

    /// <summary>
    /// Fade is the animation the views ask for; the other kinds play nothing.
    /// </summary>
    private async Task Animar(View vista)
    {
        if (AnimationType == AnimationType.Fade)
        {
            await UtilidadesPresentacion.ChangeOpacyToAnimation(vista, EventArgs.Empty, 0.6, 100u);
        }
    }
}
