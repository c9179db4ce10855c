/*
 * Drives the login page's fields from the selected login manager: a two-way bindable GestorLogin
 * chooses which inputs are visible and when the login button is enabled. On first appearance,
 * text-change handlers re-check the button, and a PropertyChanged handler rebuilds the layout when
 * GestorLogin changes. The rebuild fades the field container out, applies one of four layouts and
 * fades it back in. Editing the server field clears the manager in both the view and Ajustes,
 * which switches to the server-only layout. In session-refresh mode the user field is locked and
 * the server controls are hidden.
 */
using Controls.UserDialogs.Maui;

using System.ComponentModel;

using RenleZa.Nucleo;
using RenleZa.Nucleo.Elementos;
using RenleZa.Nucleo.Utilidades;
using RenleZa.Presentacion.ModeloVista;

namespace RenleZa.Presentacion.Vista;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class LoginVista : BaseContentPage<LoginModeloVista>
{
    /// <summary>
    /// Set once from the constructor, before Init reads it to pick the session-refresh layout.
    /// </summary>
    public bool ActualizarSesion;

    /// <summary>
    /// Guards the one-time handler wiring in OnAppearing, so repeated appearances do not stack
    /// duplicate subscriptions.
    /// </summary>
    private bool _FirstTimeAppearing = true;
    
    /// <summary>
    /// Starts from the value stored in Ajustes. It is two-way, so a change made in the view flows
    /// back to the binding context.
    /// </summary>
    public static readonly BindableProperty GestorLoginProperty =
        BindableProperty.Create(nameof(GestorLogin), typeof (int?), typeof(LoginVista),
                                defaultValue: Ajustes.GestorLogin,
                                defaultBindingMode: BindingMode.TwoWay);

    /// <summary>
    /// Esta propiedad se utiliza para poder desde la top que enlaza con esta vista seleccionar el tipo de gestor login
    /// y eso a su vez permite tener una vista con u a otra combinación de campos que posteriormente se utilizarán de forma dinámica
    /// para realizar el login	
    /// </summary>
    public int? GestorLogin
    {
        get => (int?)GetValue(GestorLoginProperty);
        set => SetValue(GestorLoginProperty, value);
    }

    public bool BotonLoginActivado { get; set; }

    
    #region Constructores Públicos
    public LoginVista(bool actualizarSesion = false) : base(actualizarSesion)
    {
        this.ActualizarSesion = actualizarSesion;
                
        InitializeComponent();

        this.Init();
    }
    #endregion
    
    
    #region Métodos Privados
    private void Init()
    {
        // Binds to a property of the same name on the binding context, so the model view can
        // change the layout.
        this.SetBinding(GestorLoginProperty, nameof(GestorLogin));
        // Session refresh re-authenticates a known user: the name is locked, the password is
        // emptied for re-entry, and the server and switch controls are hidden.
        if(this.ActualizarSesion)
        {
            this.EntradaUsuario.IsEnabled = false;
            this.EntradaPwd.Text          = null;
            this.EntradaServidor.IsVisible = false;
            this.BotonRecargarServidor.IsVisible = false;
            this.AgrupacionSwitchs.IsVisible = false;
        }
    }
    #endregion


    #region Métodos Sobreescritos
    protected override void OnAppearing()
    {
        base.OnAppearing();

        // Runs on every appearance, after Init, and sets the server controls' visibility from test
        // mode alone.
        if(!Ajustes.ModoPruebas)
        {
            this.EntradaServidor.IsVisible       = false;
            this.EntradaServidor.IsEnabled       = false;
            this.BotonRecargarServidor.IsVisible = false;
            this.BotonRecargarServidor.IsEnabled = false;
        }
        else
        {
            this.EntradaServidor.IsVisible       = true;
            this.EntradaServidor.IsEnabled       = true;
            this.BotonRecargarServidor.IsVisible = true;
            this.BotonRecargarServidor.IsEnabled = true;
        }

        if(this._FirstTimeAppearing)
        {
            this._FirstTimeAppearing = false;

            this.EntradaUsuario.TextChanged += (sender, e) => { this.HabilitarBotonLoginSegunGestorLogin(); };
            this.EntradaPwd.TextChanged     += (sender, e) => { this.HabilitarBotonLoginSegunGestorLogin(); };
            
            // Any edit to the server address makes the current manager unknown. Setting
            // GestorLogin to null raises PropertyChanged, which switches to the no-manager layout.
            this.EntradaServidor.TextChanged += (sender, e) =>
            {
                int? gestorLogin = null;
                 
                this.GestorLogin            = gestorLogin;
                Ajustes.GestorLogin         = gestorLogin;
            };
            
            this.PropertyChanged += LoginVista_PropertyChanged;
            
            // Builds the initial layout, since the PropertyChanged subscription above only reacts
            // to later changes.
            this.VisibilidadCamposLoginSegunGestorLogin().SafeFireAndForget(false);
        }
    }

    private void LoginVista_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == GestorLoginProperty.PropertyName)
        {
            _ = this.VisibilidadCamposLoginSegunGestorLogin().ConfigureAwait(false);
        }
    }
    
    /// <summary>
    /// Holds the manager the current layout was built for, so unchanged values skip the fade. A
    /// null value means no manager has been applied.
    /// </summary>
    private int? GestorLoginVista;
    
    private async Task VisibilidadCamposLoginSegunGestorLogin()
    {
        // Rebuilds only when the manager differs from the last applied one, or when none is
        // applied yet. For example, going from 1 to 6 fades and rebuilds; a second 6 does nothing.
        // Null always rebuilds.
        if (this.GestorLoginVista != this.GestorLogin
         || !this.GestorLoginVista.HasValue)
        {
            var duration = 400u;
            
            
            // Primero ocultar la caja principal
            await UtilidadesPresentacion.ChangeOpacyTo(0, duration, Easing.CubicIn, this.CamposLogin);
            this.CamposLogin.IsVisible = false;

            // Disabled before the switch; each layout method then recomputes the button from its
            // own rules.
            this.BotonLogin.IsEnabled = false;

            this.GestorLoginVista = this.GestorLogin;

            // Manager 1 and any unlisted value get the default user-and-password layout; 6 and 8
            // have their own layouts; null shows only the server field.
            switch (this.GestorLogin)
            {
                case 1:
                default:
                {
                    this.VisibilidadCamposLoginGestorLoginRenrotix();

                    break;
                }
                case 6:
                {
                    this.VisibilidadCamposLoginGestorLoginLDAP();
                    
                    break;
                }
                case 8:
                {
                    this.VisibilidadCamposLoginGestorLoginKEYCLOAK();
                    
                    break;
                }
                case null:
                {
                    this.VisibilidadCamposLoginGestorLoginNoAsignado();

                    break;
                }
            }

            // Posteriormente mostrarse
            this.CamposLogin.IsVisible = true;
            await UtilidadesPresentacion.ChangeOpacyTo(1, duration, Easing.CubicIn, this.CamposLogin);
        }
    }
    
    private void VisibilidadCamposLoginGestorLoginNoAsignado()
    {
        this.EntradaUsuario.IsVisible  = false;
        this.EntradaPwd.IsVisible      = false;
        this.IconoMostrarPwd.IsVisible = false;
            
        // With the user and password rows hidden, the server entry, its loading indicator and its
        // reload button move up to row 1. Layouts that show those rows put them back in row 2.
        EntradaServidor.SetValue(Grid.RowProperty, 1);
        CargandoServidor.SetValue(Grid.RowProperty, 1);
        BotonRecargarServidor.SetValue(Grid.RowProperty, 1);

        this.SwitchRecordarPwd.IsVisible       = false;
            
        this.BotonLogin.IsEnabled = false;
    }

    private void VisibilidadCamposLoginGestorLoginRenrotix()
    {
        this.EntradaUsuario.IsVisible  = true;
        this.EntradaPwd.IsVisible      = true;
        this.IconoMostrarPwd.IsVisible = true;
            
        // Puts the server controls below the user and password fields, in row 2.
        EntradaServidor.SetValue(Grid.RowProperty, 2);
        CargandoServidor.SetValue(Grid.RowProperty, 2);
        BotonRecargarServidor.SetValue(Grid.RowProperty, 2);

        this.SwitchRecordarPwd.IsVisible       = true;
            
        this.BotonLogin.IsEnabled = this.HabilitarBotonLoginGestorLoginRenrotix();
    }

    private void VisibilidadCamposLoginGestorLoginLDAP()
    {
        this.EntradaUsuario.IsVisible  = true;
        this.EntradaPwd.IsVisible      = true;
        this.IconoMostrarPwd.IsVisible = true;
        
        EntradaServidor.SetValue(Grid.RowProperty, 2);
        CargandoServidor.SetValue(Grid.RowProperty, 2);
        BotonRecargarServidor.SetValue(Grid.RowProperty, 2);

        this.SwitchRecordarPwd.IsVisible       = true;
            
        this.BotonLogin.IsEnabled = this.HabilitarBotonLoginGestorLoginLDAP();
    }

    /// <summary>
    /// Hides the credential fields, so the login button depends only on a manager having been
    /// applied.
    /// </summary>
    private void VisibilidadCamposLoginGestorLoginKEYCLOAK()
    {
        this.EntradaUsuario.IsVisible  = false;
        this.EntradaPwd.IsVisible      = false;
        this.IconoMostrarPwd.IsVisible = false;

        EntradaServidor.SetValue(Grid.RowProperty, 1);
        CargandoServidor.SetValue(Grid.RowProperty, 1);
        BotonRecargarServidor.SetValue(Grid.RowProperty, 1);

        this.SwitchRecordarPwd.IsVisible = false;

        this.BotonLogin.IsEnabled = this.HabilitarBotonLoginGestorLoginKEYCLOAK();
    }
    
    /// <summary>
    /// Called on every user or password keystroke. It selects the rule from GestorLogin, while the
    /// rules themselves test GestorLoginVista.
    /// </summary>
    private void HabilitarBotonLoginSegunGestorLogin()
    {
        bool columnasRellenas;
            
        switch (this.GestorLogin)
        {
            case 1:
            default:
            {
                columnasRellenas = this.HabilitarBotonLoginGestorLoginRenrotix();

                break;
            }
            case 6:
            {
                columnasRellenas = this.HabilitarBotonLoginGestorLoginLDAP();
                
                break;
            }
            case 8:
            {
                columnasRellenas = this.HabilitarBotonLoginGestorLoginKEYCLOAK();
                
                break;
            }
            case null:
            {
                columnasRellenas = false;

                break;
            }
        }
            
        this.BotonLogin.IsEnabled = columnasRellenas;
    }
    
    /// <summary>
    /// Requires a user name and a password that are not blank or whitespace, plus an applied
    /// manager. For example, a user of "  " keeps the button disabled.
    /// </summary>
    private bool HabilitarBotonLoginGestorLoginRenrotix()
    {
        return !string.IsNullOrWhiteSpace(this.EntradaUsuario.Text)
            && !string.IsNullOrWhiteSpace(this.EntradaPwd.Text)
            && this.GestorLoginVista.HasValue;
    }

    private bool HabilitarBotonLoginGestorLoginLDAP()
    {
        return !string.IsNullOrWhiteSpace(this.EntradaUsuario.Text)
            && !string.IsNullOrWhiteSpace(this.EntradaPwd.Text)
            && this.GestorLoginVista.HasValue;
    }

    private bool HabilitarBotonLoginGestorLoginKEYCLOAK()
    {
        return this.GestorLoginVista.HasValue;
    }
    #endregion
}
