/*
 * A button that recolours itself for three states: activated, blocked and deactivated.
 * CambiarEstado maps each state to a text colour and a background colour. OnPropertyChanged calls
 * CambiarEstado whenever IsEnabled changes. It also records the first BackgroundColor set from
 * outside, and the activated state uses that colour in place of the AzulClaroRenrotix resource.
 * The cambiandoEstado flag keeps the colours that CambiarEstado writes from being recorded.
 * Setting Estado does not by itself call CambiarEstado.
 */
using System.Runtime.CompilerServices;

namespace RenleZa.Presentacion.Controles;

public class RenrotixBoton : Button
{
    /// <summary>
    /// Read once when the type is first used. Application.Current must already hold the
    /// "AzulClaroRenrotix" resource by then, or type initialisation fails.
    /// </summary>
    private static readonly Color AzulClaroRenrotix = (Color)Application.Current.Resources["AzulClaroRenrotix"];
    private static readonly Color WhiteSmoke = Colors.WhiteSmoke;

    /// <summary>
    /// This stays null until a BackgroundColor is assigned from outside CambiarEstado. After that
    /// it never changes, so later outside colours are not recorded.
    /// </summary>
    Color ColorActivado;

    /// <summary>
    /// True only while CambiarEstado is writing colours, which happens synchronously within the
    /// call.
    /// </summary>
    bool cambiandoEstado;

    public static readonly BindableProperty EstadoBotonProperty =
        BindableProperty.Create(nameof(Estado), typeof(EstadoBoton), typeof(RenrotixBoton), null);

    public EstadoBoton Estado
    {
        get => (EstadoBoton)GetValue(EstadoBotonProperty);
        set => SetValue(EstadoBotonProperty, value);
    }

    public RenrotixBoton()
    {
        HeightRequest = 45;
    }

    public void CambiarEstado(EstadoBoton Estado)
    {
        cambiandoEstado = true;
        // An Estado value other than these three leaves both colours unchanged.
        switch (Estado)
        {
            case EstadoBoton.Activado:
                TextColor = Colors.White;
                // Without a recorded colour, Activado shows white text on the AzulClaroRenrotix
                // resource colour.
                BackgroundColor = ColorActivado != null ? ColorActivado : AzulClaroRenrotix;
                break;

            case EstadoBoton.Bloqueado:
                TextColor = WhiteSmoke;
                BackgroundColor = Colors.LightGray;
                break;

            case EstadoBoton.Desactivado:
                TextColor = Colors.LightGray;
                BackgroundColor = WhiteSmoke;
                break;
        }
        cambiandoEstado = false;
    }

    protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        // For example, setting IsEnabled to false gives light gray text on WhiteSmoke. These
        // colour writes happen before base.OnPropertyChanged reports the IsEnabled change.
        if (propertyName == IsEnabledProperty.PropertyName)
            CambiarEstado(IsEnabled ? EstadoBoton.Activado : EstadoBoton.Desactivado);

        // CambiarEstado also sets BackgroundColor; those state colours are not recorded as the
        // enabled colour.
        if (propertyName == BackgroundColorProperty.PropertyName && ColorActivado == null && !cambiandoEstado)
            ColorActivado = BackgroundColor;

        base.OnPropertyChanged(propertyName);
    }
}
