/*
 * Drives a popup that shows or edits one material line of a work order. The constructor binds four
 * bindable view properties to the view model, and their change callbacks decide which of the name
 * and description fields is required. When a material id is present, the description stops being
 * required. When a description is typed, the name stops being required. Clearing either value
 * re-enables the other. Required-field notifications are subscribed when the popup opens or when a
 * field becomes required, and all three are unsubscribed when the popup closes.
 */
using CommunityToolkit.Maui.Core;
using RenleZa.Nucleo.Modelo.ot2;
using RenleZa.Nucleo.Utilidades;
using RenleZa.Presentacion.ModeloVista.ot2.FichaOT;
using RenleZa.Presentacion.Vista.Elemento;
using RenleZa.Presentacion.Interfaz.ot2;
using RenleZa.Recursos.Diccionario;
using System.Collections.ObjectModel;

namespace RenleZa.Presentacion.Vista.ot2.FichaOT
{
    public partial class PopupMaterialVista : BasePopup<PopupMaterialModeloVista> 
    {
        /// <summary>
        /// Mode fixed in the constructor and read by the Opened handler to choose between
        /// required-field styling and read-only styling.
        /// </summary>
        public readonly OperacionFicha OperacionFicha;
        public readonly bool EnLocal;
        

        /// <summary>
        /// Wrapper over the bindable property. The constructors bind it to the view model's
        /// IdMaterial, so a model change reaches OnIdMaterialPropertyChanged.
        /// </summary>
        public long? IdMaterial
        {
            get { return (long?)GetValue(IdMaterialProperty); }
            set { SetValue(IdMaterialProperty, value); }
        }
        public string DescripcionMaterial
        {
            get { return (string)GetValue(DescripcionMaterialProperty); }
            set { SetValue(DescripcionMaterialProperty, value); }
        }
        /// <summary>
        /// Bound to the view model property HabilitarCampoNombre, not to a property of the same
        /// name. Its callback relays the value to ObligaCampoNombre.
        /// </summary>
        public bool HabilitarCampoMaterial
        {
            get { return (bool)GetValue(HabilitarCampoMaterialProperty); }
            set { SetValue(HabilitarCampoMaterialProperty, value); }
        }
        /// <summary>
        /// Bound to the view model property HabilitarCampoDescripcionMaterial. It is also set
        /// locally by the id callback, and its callback relays the value to ObligaCampoDescripcion.
        /// </summary>
        public bool HabilitarCampoDescripcion
        {
            get { return (bool)GetValue(HabilitarCampoDescripcionProperty); }
            set { SetValue(HabilitarCampoDescripcionProperty, value); }
        }

        /// <summary>
        /// Constructor for a line with no existing material, taking a currency code. The operation
        /// is kept exactly as passed.
        /// </summary>
        public PopupMaterialVista(ObservableCollection<InterfazMaterial> listaMateriales, List<OTMaterial> listaMaterialesEliminados, bool enLocal, OperacionFicha operacion, Action clasificarMateriales, Action marcarModificada, long? idOt, long? idTipoMovimiento, long? idSubtipoMovimiento, string codigoDivisa) : base(listaMateriales, listaMaterialesEliminados, enLocal, operacion, clasificarMateriales, marcarModificada, idOt, idTipoMovimiento, idSubtipoMovimiento, codigoDivisa)
        {
            InitializeComponent();

            OperacionFicha = operacion;

            EnLocal = enLocal;

            // The paths are strings resolved against the binding context. Renaming a view model
            // property breaks them without a compile error, and the first two deliberately use
            // names that differ from the view properties.
            this.SetBinding(HabilitarCampoDescripcionProperty, "HabilitarCampoDescripcionMaterial");
            this.SetBinding(HabilitarCampoMaterialProperty, "HabilitarCampoNombre");
            this.SetBinding(IdMaterialProperty, nameof(IdMaterial));
            this.SetBinding(DescripcionMaterialProperty, nameof(DescripcionMaterial));

            // Opened adds the required-field subscriptions and Closed removes them, so both
            // handlers are attached in every constructor.
            Opened += PopupMaterialVista_Opened;
            Closed += PopupMaterialVista_Closed;
        }

        /// <summary>
        /// Constructor for an existing material, which must not be null because its IdAlmacen is
        /// read below.
        /// </summary>
        public PopupMaterialVista(ObservableCollection<InterfazMaterial> listaMateriales, List<OTMaterial> listaMaterialesEliminados, bool enLocal, InterfazMaterial material, OperacionFicha operacion, Action clasificarMateriales, Action marcarModificada, long? idOt, long? idTipoMovimiento, long? idSubtipoMovimiento, string divisa) : base(listaMateriales, listaMaterialesEliminados, enLocal, material, operacion, clasificarMateriales, marcarModificada, idOt, idTipoMovimiento, idSubtipoMovimiento, divisa)
        {
            InitializeComponent();

            EnLocal = enLocal;
            // The mode is chosen by precedence. A material with an IdAlmacen is always Consulta.
            // Otherwise, a local popup is always Modificacion. Otherwise the passed operation is
            // used. Example: IdAlmacen null, enLocal true and operacion Consulta give
            // Modificacion.
            OperacionFicha = material.IdAlmacen != null ? OperacionFicha.Consulta : EnLocal ? OperacionFicha.Modificacion : operacion;

            this.SetBinding(HabilitarCampoDescripcionProperty, "HabilitarCampoDescripcionMaterial");
            this.SetBinding(HabilitarCampoMaterialProperty, "HabilitarCampoNombre");
            this.SetBinding(IdMaterialProperty, nameof(IdMaterial));
            this.SetBinding(DescripcionMaterialProperty, nameof(DescripcionMaterial));

            Opened += PopupMaterialVista_Opened;
            Closed += PopupMaterialVista_Closed;
        }

        /// <summary>
        /// Same as the first constructor but without a currency code.
        /// </summary>
        public PopupMaterialVista(ObservableCollection<InterfazMaterial> listaMateriales, List<OTMaterial> listaMaterialesEliminados, bool enLocal, OperacionFicha operacion, Action clasificarMateriales, Action marcarModificada, long? idOt, long? idTipoMovimiento, long? idSubtipoMovimiento) : base(listaMateriales, listaMaterialesEliminados, enLocal, operacion, clasificarMateriales, marcarModificada, idOt, idTipoMovimiento, idSubtipoMovimiento)
        {
            InitializeComponent();

            OperacionFicha = operacion;

            EnLocal = enLocal;

            this.SetBinding(HabilitarCampoDescripcionProperty, "HabilitarCampoDescripcionMaterial");
            this.SetBinding(HabilitarCampoMaterialProperty, "HabilitarCampoNombre");
            this.SetBinding(IdMaterialProperty, nameof(IdMaterial));
            this.SetBinding(DescripcionMaterialProperty, nameof(DescripcionMaterial));

            Opened += PopupMaterialVista_Opened;
            Closed += PopupMaterialVista_Closed;
        }

        /// <summary>
        /// Same as the second constructor but without a currency code, with the same mode
        /// precedence.
        /// </summary>
        public PopupMaterialVista(ObservableCollection<InterfazMaterial> listaMateriales, List<OTMaterial> listaMaterialesEliminados, bool enLocal, InterfazMaterial material, OperacionFicha operacion, Action clasificarMateriales, Action marcarModificada, long? idOt, long? idTipoMovimiento, long? idSubtipoMovimiento) : base(listaMateriales, listaMaterialesEliminados, enLocal, material, operacion, clasificarMateriales, marcarModificada, idOt, idTipoMovimiento, idSubtipoMovimiento)
        {
            InitializeComponent();

            EnLocal = enLocal;
            OperacionFicha = material.IdAlmacen != null ? OperacionFicha.Consulta : EnLocal ? OperacionFicha.Modificacion : operacion;

            this.SetBinding(HabilitarCampoDescripcionProperty, "HabilitarCampoDescripcionMaterial");
            this.SetBinding(HabilitarCampoMaterialProperty, "HabilitarCampoNombre");
            this.SetBinding(IdMaterialProperty, nameof(IdMaterial));
            this.SetBinding(DescripcionMaterialProperty, nameof(DescripcionMaterial));

            Opened += PopupMaterialVista_Opened;
            Closed += PopupMaterialVista_Closed;
        }

        /// <summary>
        /// Unsubscribes quantity, name and description whatever the mode, including fields that
        /// were never subscribed in this session.
        /// </summary>
        private void PopupMaterialVista_Closed(object sender, PopupClosedEventArgs e)
        {
            UtilidadesPresentacion.UnSubscribirNotificacionCampoObligatorio<PopupMaterialModeloVista>(this.EntryCantidadReal);
            UtilidadesPresentacion.UnSubscribirNotificacionCampoObligatorio<PopupMaterialModeloVista>(this.LabelNombreMaterial);
            UtilidadesPresentacion.UnSubscribirNotificacionCampoObligatorio<PopupMaterialModeloVista>(this.EditorDescripcion);
        }

        /// <summary>
        /// Alta and Modificacion make the real quantity required and mark its title with an
        /// asterisk. Every other mode is treated as read-only.
        /// </summary>
        private void PopupMaterialVista_Opened(object sender, PopupOpenedEventArgs e)
        {
            if (OperacionFicha.Equals(OperacionFicha.Alta) || OperacionFicha.Equals(OperacionFicha.Modificacion))
            {
                UtilidadesPresentacion.SubscribirNotificacionCampoObligatorio<PopupMaterialModeloVista>(this.EntryCantidadReal);
                TituloCantidadReal.Text = Traductor.Traducir("popupMaterial.cantidadReal") + "*";
            }

            else
            {
                // Read-only mode shows plain titles with no asterisk.
                TituloNombreMaterial.Text = Traductor.Traducir("popupMaterial.nombre");
                TituloDescripcion.Text = Traductor.Traducir("popupMaterial.descripcion");
                TituloCantidadReal.Text = Traductor.Traducir("popupMaterial.cantidadReal");

                // Black text keeps stored values from looking like placeholders in read-only mode.
                LabelNombreMaterial.TextColor = Colors.Black;
                EditorDescripcion.TextColor = Colors.Black;
            }
            
        }

        private void Comentarios_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Emoji are stripped before counting, so the counter reflects the text that is kept.
            EditorComentarios.Text = UtilidadesTexto.EliminarEmoticonos(EditorComentarios.Text);

            // Builds the "used/max" counter, with null text counting as zero. Example: 12
            // characters with MaxLength 500 show "12/500".
            NumeroCaracteresComentarios.Text = (EditorComentarios.Text ?? "").Length.ToString() + "/" + EditorComentarios.MaxLength.ToString();
        }

        /// <summary>
        /// A non-null id means a catalogue material is chosen: its name shows in black and the
        /// description is no longer required. A null id puts the translated placeholder back in the
        /// name label in placeholder color, and makes the description required again.
        /// </summary>
        private static void OnIdMaterialPropertyChanged(BindableObject bindable, object oldValue, object newValue) 
        {
            var popMaterialVista = bindable as PopupMaterialVista;
            if (popMaterialVista != null)
            {
                if (newValue != null)
                {
                    popMaterialVista.LabelNombreMaterial.TextColor = Colors.Black;
                    popMaterialVista.HabilitarCampoDescripcion = false;
                }

                else
                {
                    popMaterialVista.LabelNombreMaterial.Text = Traductor.Traducir("popupMaterial.placeholderNombreMaterial");
                    popMaterialVista.LabelNombreMaterial.TextColor = UtilidadesPresentacion.ColorPlaceHolder;
                    popMaterialVista.HabilitarCampoDescripcion = true;
                }
            }
        }

        /// <summary>
        /// Only null or an exact empty string re-enables the name field. Whitespace alone counts as
        /// a description: a single space disables the name.
        /// </summary>
        private static void OnDescripcionMaterialPropertyChanged(BindableObject bindable, object oldValue, object newValue) 
        {
            var popMaterialVista = bindable as PopupMaterialVista;
            if (popMaterialVista != null)
            {
                if (newValue != null && newValue.ToString() != string.Empty) 
                {
                    popMaterialVista.HabilitarCampoMaterial = false;
                }

                else
                {
                    popMaterialVista.HabilitarCampoMaterial = true;
                }
            }
        }


        /// <summary>
        /// When true, makes the name label required with an asterisked title. A blank label gets
        /// the translated placeholder in placeholder color, while a real name stays black.
        /// </summary>
        public void ObligaCampoNombre(bool HabilitarCampoNombre) 
        {
            if (HabilitarCampoNombre)
            {
                UtilidadesPresentacion.SubscribirNotificacionCampoObligatorio<PopupMaterialModeloVista>(this.LabelNombreMaterial);
                TituloNombreMaterial.Text = Traductor.Traducir("popupMaterial.nombre") + "*";

                if (string.IsNullOrWhiteSpace(LabelNombreMaterial.Text))
                {
                    //PONMOS PLACEHOLDER
                    LabelNombreMaterial.Text = Traductor.Traducir("popupMaterial.placeholderNombreMaterial");
                    LabelNombreMaterial.TextColor = UtilidadesPresentacion.ColorPlaceHolder;
                }
                else
                {
                    LabelNombreMaterial.TextColor = Colors.Black;
                }
            }
            else
            {
                TituloNombreMaterial.Text = Traductor.Traducir("popupMaterial.nombre");
                // The label is cleared and unsubscribed only when it still shows the placeholder
                // text. A real name keeps its label text and its existing subscription.
                if (!string.IsNullOrWhiteSpace(LabelNombreMaterial.Text) && LabelNombreMaterial.Text.Equals(Traductor.Traducir("popupMaterial.placeholderNombreMaterial")))
                {
                    LabelNombreMaterial.Text = "";
                    LabelNombreMaterial.TextColor = UtilidadesPresentacion.ColorPlaceHolder;
                    UtilidadesPresentacion.UnSubscribirNotificacionCampoObligatorio<PopupMaterialModeloVista>(this.LabelNombreMaterial);
                }
            }
        }

        /// <summary>
        /// When true, the description editor becomes required, with an asterisked title and a
        /// translated placeholder. When false, the title is plain, the placeholder is cleared and
        /// the notification is unsubscribed.
        /// </summary>
        public void ObligaCampoDescripcion(bool HabilitarCampoDescripcion) 
        {
            if (HabilitarCampoDescripcion)
            {
                UtilidadesPresentacion.SubscribirNotificacionCampoObligatorio<PopupMaterialModeloVista>(this.EditorDescripcion);
                TituloDescripcion.Text = Traductor.Traducir("popupMaterial.descripcion") + "*";

                EditorDescripcion.Placeholder = Traductor.Traducir("popupMaterial.descripcion");
                EditorDescripcion.PlaceholderColor = UtilidadesPresentacion.ColorPlaceHolder;
            }
            else
            {
                TituloDescripcion.Text = Traductor.Traducir("popupMaterial.descripcion");
                EditorDescripcion.Placeholder = "";
                EditorDescripcion.PlaceholderColor = UtilidadesPresentacion.ColorPlaceHolder;
                UtilidadesPresentacion.UnSubscribirNotificacionCampoObligatorio<PopupMaterialModeloVista>(this.EditorDescripcion);
            }
        }

        /// <summary>
        /// newValue is cast directly to bool, so this callback expects the property to carry a bool
        /// and never null.
        /// </summary>
        private static void OnHabilitarCampoDescripcionPropertyChanged(BindableObject bindable, object oldValue, object newValue) 
        {
            var popMaterialVista = bindable as PopupMaterialVista;
            if (popMaterialVista != null)
            {
                popMaterialVista.ObligaCampoDescripcion((bool)newValue);
            }
        }

        /// <summary>
        /// Relays the new value to ObligaCampoNombre with the same unguarded bool cast.
        /// </summary>
        private static void OnHabilitarCampoMaterialPropertyChanged(BindableObject bindable, object oldValue, object newValue) 
        {
            var popMaterialVista = bindable as PopupMaterialVista;
            if (popMaterialVista != null)
            {
                popMaterialVista.ObligaCampoNombre((bool)newValue);
            }
        }
    }
}
