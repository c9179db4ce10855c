/*
 * Drives the change-password screen, reached either voluntarily or because the password has
 * expired (obligatorio). Bindable properties hold the three entries and their show/hide flags.
 * Aceptar validates them, asks ServicioUsuario to change the password, then calls
 * ServicioEntidad.NulificarTimestamps and leaves the page. In the mandatory case it leaves with
 * PopModalAsync and blocks both the back button and Atras; otherwise it uses PopAsync. A wrong
 * current password is shown inline through MensajeError, and other errors go to the base class
 * handler.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using RenleZa.Negocio.Servicio;
using RenleZa.Nucleo.Elementos;
using RenleZa.Nucleo.Utilidades;
using RenleZa.Persistencia;
using RenleZa.Recursos.Diccionario;
using RenleZa.ServicioWeb;

namespace RenleZa.Presentacion.ModeloVista;

public class CambiarPasswordModeloVista : BaseModeloVista
{
    /// <summary>
    /// The account whose password is changed. Only the constructor sets it.
    /// </summary>
    private string NombreUsuario = null;
    private bool _Obligatorio;
    private bool _MostrarCargando;
    private string _Mensaje;
    private string _MensajeError;
    private string _PasswordActual;
    private bool _PasswordActualIsPassword = true;
    private string _PasswordNuevo;
    private bool _PasswordNuevoIsPassword = true;
    private string _PasswordNuevoConfirmado;
    private bool _PasswordNuevoConfirmadoIsPassword = true;
    /// <summary>
    /// Holds the new password after the server accepts the change. It is set before the timestamps
    /// are cleared.
    /// </summary>
    private string _PasswordNuevoCambiado;

    public bool Obligatorio
    {
        get => _Obligatorio;
        set => SetValue(ref _Obligatorio, value);
    }

    /// <summary>
    /// Also announces CommandAceptar as changed. Its getter builds a new AsyncCommand whose
    /// can-execute reads !MostrarCargando, so the binding picks up a command that is disabled while
    /// a request runs.
    /// </summary>
    public bool MostrarCargando
    {
        get => _MostrarCargando;
        set
        {
            SetValue(ref _MostrarCargando, value);
            OnPropertyChanged(nameof(CommandAceptar));
        }
    }

    public string Mensaje
    {
        get => _Mensaje;
        set => SetValue(ref _Mensaje, value);
    }

    public string MensajeError
    {
        get => _MensajeError;
        set => SetValue(ref _MensajeError, value);
    }

    public string PasswordActual
    {
        get => _PasswordActual;
        set => SetValue(ref _PasswordActual, value);
    }

    public bool PasswordActualIsPassword
    {
        get => _PasswordActualIsPassword;
        set => SetValue(ref _PasswordActualIsPassword, value);
    }

    public string PasswordNuevo
    {
        get => _PasswordNuevo;
        set => SetValue(ref _PasswordNuevo, value);
    }

    public bool PasswordNuevoIsPassword
    {
        get => _PasswordNuevoIsPassword;
        set => SetValue(ref _PasswordNuevoIsPassword, value);
    }

    public string PasswordNuevoConfirmado
    {
        get => _PasswordNuevoConfirmado;
        set => SetValue(ref _PasswordNuevoConfirmado, value);
    }

    public bool PasswordNuevoConfirmadoIsPassword
    {
        get => _PasswordNuevoConfirmadoIsPassword;
        set => SetValue(ref _PasswordNuevoConfirmadoIsPassword, value);
    }

    public string PasswordNuevoCambiado
    {
        get => _PasswordNuevoCambiado;
        set => SetValue(ref _PasswordNuevoCambiado, value);
    }

    public ICommand CommandCambiarPasswordActualIsPassword => new Command(CambiarPasswordActualIsPassword);

    public ICommand CommandCambiarPasswordNuevoIsPassword => new Command(CambiarPasswordNuevoIsPassword);

    public ICommand CommandCambiarPasswordNuevoConfirmadoIsPassword =>
        new Command(CambiaPasswordNuevoConfirmadoIsPassword);

    public IAsyncCommand CommandAceptar => new AsyncCommand(Aceptar, () => !MostrarCargando);

    public IAsyncCommand CommandAtras => new AsyncCommand(Atras);

    /// <summary>
    /// When obligatorio is true, the expired-password text goes into Mensaje; otherwise Mensaje
    /// stays null.
    /// </summary>
    public CambiarPasswordModeloVista(string nombreUsuario, bool obligatorio)
    {
        NombreUsuario = nombreUsuario;
        Obligatorio = obligatorio;

        if (obligatorio)
            Mensaje = Traductor.Traducir("cambiarPassword.mensajeContrasenaHaCaducado");
    }

    /// <summary>
    /// Blocks the hardware back button only while the change is mandatory; the base class returns
    /// true.
    /// </summary>
    public override bool OnBackButtonPressed()
    {
        return !Obligatorio;
    }

    private void CambiarPasswordActualIsPassword()
    {
        PasswordActualIsPassword = !PasswordActualIsPassword;
    }

    private void CambiarPasswordNuevoIsPassword()
    {
        PasswordNuevoIsPassword = !PasswordNuevoIsPassword;
    }

    private void CambiaPasswordNuevoConfirmadoIsPassword()
    {
        PasswordNuevoConfirmadoIsPassword = !PasswordNuevoConfirmadoIsPassword;
    }

    private async Task Aceptar()
    {
        ServicioUsuario servicioUsuario = new ServicioUsuario();
        ServicioEntidad servicioEntidad = new ServicioEntidad();

        // ComprobarCamposObligatoriosVacios returns true when the input is usable. The request
        // therefore runs only when all three entries are non-null and the two new ones match.
        if (ComprobarCamposObligatoriosVacios())
        {
            try
            {
                // MostrarCargando is reset by hand on the success path and in both catch blocks,
                // because there is no finally.
                MostrarCargando = true;
                await servicioUsuario.CambiarPassword(NombreUsuario, PasswordActual, PasswordNuevo,
                    PasswordNuevoConfirmado);
                PasswordNuevoCambiado = PasswordNuevo;
                // Runs only after the server has accepted the change. If it throws, the general
                // catch below handles the error even though the password and PasswordNuevoCambiado
                // have already changed.
                await servicioEntidad.NulificarTimestamps();
                MostrarCargando = false;
                UtilidadesDialogos.Toast(Traductor.Traducir("cambiarPassword.mensajeContrasenaCambiadaConExito"));

                if (!Obligatorio)
                    await Application.Current.MainPage.Navigation.PopAsync();
                else
                    await Application.Current.MainPage.Navigation.PopModalAsync();
            }
            catch (WebServiceException wsException) when (ConstantesServicioWeb
                                                              .CODIGO_WS_ERROR_PASSWORD_INCORRECTO
                                                              .Equals(wsException.Codigo))
            {
                MostrarCargando = false;
                MensajeError = wsException.Message;
            }
            catch (Exception exc)
            {
                MostrarCargando = false;
                await TratarExcepcionAsync(exc, "Error al actualizar password.");
            }
        }
    }

    private bool ComprobarCamposObligatoriosVacios()
    {
        // Only null counts as missing; an empty string passes this check.
        if (PasswordActual == null || PasswordNuevo == null || PasswordNuevoConfirmado == null)
        {
            UtilidadesPresentacion.NotificarCamposObligatorios(this);
            return false;
        }

        // string.Equals compares ordinally, so "abc" and "ABC" do not match and set the mismatch
        // message. A match clears any earlier error, including one left by the server.
        if (!PasswordNuevo.Equals(PasswordNuevoConfirmado))
        {
            MensajeError = Traductor.Traducir("cambiarPassword.mensajeContrasenaNoCoinciden");
            return false;
        }
        else
        {
            MensajeError = null;
        }

        return true;
    }

    /// <summary>
    /// Does nothing in the mandatory case, consistent with OnBackButtonPressed.
    /// </summary>
    private async Task Atras()
    {
        if (!Obligatorio)
            await Application.Current.MainPage.Navigation.PopAsync();
    }
}
