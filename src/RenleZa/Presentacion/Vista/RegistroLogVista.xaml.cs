/*
 * Code-behind for a page that shows a list of log records. The constructor binds two boolean
 * bindable properties to same-named properties of the binding context. Their change callbacks keep
 * the page in step with that context. One callback adds or removes a toolbar item that sends the
 * log, and the other disables the list while it loads.
 */
using RenleZa.Nucleo;
using RenleZa.Nucleo.Utilidades;
using RenleZa.Presentacion.ModeloVista;
using Microsoft.Maui.Controls.PlatformConfiguration.iOSSpecific;

namespace RenleZa.Presentacion.Vista
{
    public partial class RegistroLogVista : BaseContentPage<RegistroLogModeloVista>
    {
        /// <summary>
        /// Uses propertyChanging, which runs before the new value is stored, so the callback has to
        /// act on newValue rather than on the getter.
        /// </summary>
        public static BindableProperty ListaRegistrosLogsVaciaProperty = BindableProperty.Create(nameof(ListaRegistrosLogsVacia),
                                                                                                  typeof(bool),
                                                                                                  typeof(RegistroLogVista),
                                                                                                  defaultBindingMode: BindingMode.OneWay,
                                                                                                  propertyChanging: OnListaRegistrosLogsVaciaPropertyChanged);

        public bool ListaRegistrosLogsVacia
        {
            get => (bool)GetValue(ListaRegistrosLogsVaciaProperty);
            set => SetValue(ListaRegistrosLogsVaciaProperty, value);
        }

        public static BindableProperty CargandoListaRegistrosLogsProperty = BindableProperty.Create(nameof(CargandoListaRegistrosLogs),
                                                                                                     typeof(bool),
                                                                                                     typeof(RegistroLogVista),
                                                                                                     defaultBindingMode: BindingMode.OneWay,
                                                                                                     propertyChanging: OnCargandoListaRegistrosLogsPropertyChanged);

        public bool CargandoListaRegistrosLogs
        {
            get => (bool)GetValue(CargandoListaRegistrosLogsProperty);
            set => SetValue(CargandoListaRegistrosLogsProperty, value);
        }

        public RegistroLogVista()
        {
            InitializeComponent();

            // Empties any toolbar items declared in XAML, so the Count == 0 check below starts
            // from an empty toolbar.
            ToolbarItems.Clear();
            // With the default OneWay mode, the page only reads the value from the binding context
            // and never writes back to it.
            this.SetBinding(ListaRegistrosLogsVaciaProperty, nameof(ListaRegistrosLogsVacia));
            this.SetBinding(CargandoListaRegistrosLogsProperty, nameof(CargandoListaRegistrosLogs));
            // Applies the value the property holds now, which is false by default. If the user has
            // the token, the item can appear before any binding value arrives.
            AnadirToolbarItemEnviarRegistroLog(ListaRegistrosLogsVacia);
        }

        private void AnadirToolbarItemEnviarRegistroLog(bool listaRegistrosLogsVacia)
        {
            // The Count == 0 guard keeps the item from being added twice. For example, true then
            // false adds it once, and a repeated false adds nothing.
            if (!listaRegistrosLogsVacia 
                && ToolbarItems.Count == 0 
                && UtilidadesSeguridad.UsuarioTieneTokenFuncionalidad(Constantes.TOKEN_FUNCIONALIDAD_ENVIAR_LOG_SERVIDOR))
            {
                ToolbarItem itemEnviarRegistroLog = new ToolbarItem() { Priority = 1, Order = ToolbarItemOrder.Primary, IconImageSource = "icono_flecha_nube" };
                // The command resolves by name through the toolbar item's binding context.
                itemEnviarRegistroLog.SetBinding(MenuItem.CommandProperty, nameof(RegistroLogModeloVista.CommandEnviarRegistroLog));
                ToolbarItems.Add(itemEnviarRegistroLog);
            }
            else if (listaRegistrosLogsVacia)
            {
                ToolbarItems.Clear();
            }
        }

        private static void OnListaRegistrosLogsVaciaPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // Static callbacks receive any bindable, so the pattern match also gives access to the
            // instance.
            if (bindable is RegistroLogVista registroLogVista)
            {
                registroLogVista.CambiarIconosToolbarItem((bool)newValue);
            }
        }

        public void CambiarIconosToolbarItem(bool listaRegistrosLogsVacia)
        {
            AnadirToolbarItemEnviarRegistroLog(listaRegistrosLogsVacia);
        }

        private static void OnCargandoListaRegistrosLogsPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is RegistroLogVista registroLogVista)
            {
                registroLogVista.BloquearListaMientrasCarga((bool)newValue);
            }
        }

        /// <summary>
        /// Disabling the list while it loads stops the user from interacting with rows that are
        /// about to be replaced.
        /// </summary>
        public void BloquearListaMientrasCarga(bool cargando)
        {
            if (cargando)
            {
                ListaRegistrosLogs.IsEnabled = false;
            }
            else
            {
                ListaRegistrosLogs.IsEnabled = true;
            }
        }
    }
}
