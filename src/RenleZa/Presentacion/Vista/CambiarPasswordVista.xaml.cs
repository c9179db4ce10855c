/*
 * Password-change page whose PasswordNuevoCambiado property is bound to the view model property of
 * the same name, so the page can hand that value to callers through ObtenerPasswordNuevo. While
 * the page is visible, its three password fields are subscribed to required-field notifications
 * for CambiarPasswordModeloVista, and they are unsubscribed when it disappears.
 */
using RenleZa.Nucleo.Utilidades;
using RenleZa.Presentacion.Controles;
using RenleZa.Presentacion.ModeloVista;

namespace RenleZa.Presentacion.Vista
{
    public partial class CambiarPasswordVista : BaseContentPage<CambiarPasswordModeloVista>
    {
        /// <summary>
        /// The default value is null and no binding mode is given, so the binding in the
        /// constructor is OneWay, from the BindingContext to the page.
        /// </summary>
        public static readonly BindableProperty PasswordNuevoCambiadoProperty = BindableProperty.Create(nameof(PasswordNuevoCambiado), typeof(string), typeof(CambiarPasswordVista), default);
        public string PasswordNuevoCambiado
        {
            get { return (string)GetValue(PasswordNuevoCambiadoProperty); }
            set { SetValue(PasswordNuevoCambiadoProperty, value); }
        }

        public CambiarPasswordVista(string nombreUsuario, bool obligatorio) : base(nombreUsuario, obligatorio)
        {
            InitializeComponent();
            // This binds to the BindingContext's property of the same name, so the view model must
            // expose PasswordNuevoCambiado.
            this.SetBinding(PasswordNuevoCambiadoProperty, nameof(PasswordNuevoCambiado));
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Every subscription made here is undone in OnDisappearing, so the two lists of fields
            // must stay matched.
            UtilidadesPresentacion.SubscribirNotificacionCampoObligatorio<CambiarPasswordModeloVista>(PasswordActual);
            UtilidadesPresentacion.SubscribirNotificacionCampoObligatorio<CambiarPasswordModeloVista>(PasswordNuevo);
            UtilidadesPresentacion.SubscribirNotificacionCampoObligatorio<CambiarPasswordModeloVista>(PasswordNuevoConfirmado);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            UtilidadesPresentacion.UnSubscribirNotificacionCampoObligatorio<CambiarPasswordModeloVista>(PasswordActual);
            UtilidadesPresentacion.UnSubscribirNotificacionCampoObligatorio<CambiarPasswordModeloVista>(PasswordNuevo);
            UtilidadesPresentacion.UnSubscribirNotificacionCampoObligatorio<CambiarPasswordModeloVista>(PasswordNuevoConfirmado);

        }

        /// <summary>
        /// Returns null until the bound view model property has supplied a value.
        /// </summary>
        public string ObtenerPasswordNuevo()
        {
            return this.PasswordNuevoCambiado;
        }
    }
}
