/*
 * Declares the bindable state of the FichaOTVista page: a list of AtributoLibre, flags for showing
 * the save, upload and unassign buttons, the OperacionFicha value, a modified flag, a flag for the
 * attributes tab and an expander flag. Each flag or value is registered as a static
 * BindableProperty keyed by the name of a matching CLR property. Five of them pass value updates
 * to static handlers in this class.
 */
namespace RenleZa.Presentacion.Vista.ot2
{
    #region using
    using RenleZa.Nucleo.Modelo.AtributosLibres;
    using RenleZa.Nucleo.Utilidades;
    using RenleZa.Presentacion.ModeloVista.ot2;
    using Microsoft.Maui.Controls.Xaml;
    #endregion
    [XamlFilePath("Presentacion\\Vista\\ot2\\FichaOTVista.xaml")]
    public partial class FichaOTVista : BaseContentPage<FichaOTModeloVista>
    {
        #region Propiedades
        public List<AtributoLibre> ListaAtributosLibres { get; set; }

        public bool MostrarBotonGuardar { get; set; }
        public bool MostrarBotonSubir { get; set; }
        public bool MostrarBotonDesasignar { get; set; }

        public OperacionFicha Operacion { get; set; }

        public bool OTModificada { get; set; }
        public bool MostrarPestanaAtributosLibres { get; set; }

        public bool BotonExpander { get; set; }
        #endregion

        #region Bindable Properties

        /// <summary>
        /// The new empty list is the default when nothing is bound; TwoWay sends page edits back to
        /// the source, and the handler runs after the value has changed.
        /// </summary>
        public static readonly BindableProperty ListaAtributosLibresProperty =
        BindableProperty.Create(nameof(ListaAtributosLibres), typeof(List<AtributoLibre>),typeof(FichaOTVista), new List<AtributoLibre>(), BindingMode.TwoWay, null, OnListaAtributosLibresPropertyChanged, null, null, null);


        /// <summary>
        /// The three button flags are TwoWay and use propertyChanging, so their handlers run before
        /// the new value is stored.
        /// </summary>
        public static BindableProperty MostrarBotonGuardarProperty =
               BindableProperty.Create(nameof(MostrarBotonGuardar), typeof(bool), typeof(FichaOTVista), null, BindingMode.TwoWay, propertyChanging: OnMostrarBotonGuardarPropertyChanged);

        public static BindableProperty MostrarBotonSubirProperty =
               BindableProperty.Create(nameof(MostrarBotonSubir), typeof(bool), typeof(FichaOTVista), null, BindingMode.TwoWay, propertyChanging: OnMostrarBotonSubirPropertyChanged);

        public static BindableProperty MostrarBotonDesasignarProperty =
           BindableProperty.Create(nameof(MostrarBotonDesasignar), typeof(bool), typeof(FichaOTVista), null, BindingMode.TwoWay, propertyChanging: OnMostrarBotonDesasignarPropertyChanged);


        /// <summary>
        /// Starts as Alta and is OneWay, so the page takes it from the source without writing it
        /// back.
        /// </summary>
        public static BindableProperty OperacionProperty =
        BindableProperty.Create(nameof(Operacion), typeof(OperacionFicha), typeof(FichaOTVista), OperacionFicha.Alta, BindingMode.OneWay, propertyChanging: OnOperacionPropertyChanged);
        
        /// <summary>
        /// No handler, so changes to this flag only flow through the TwoWay binding.
        /// </summary>
        public static BindableProperty OTModificadaProperty =
                   BindableProperty.Create(nameof(OTModificada), typeof(bool), typeof(FichaOTVista), null, BindingMode.TwoWay);
        
        public static BindableProperty MostrarPestanaAtributosLibresProperty =
                  BindableProperty.Create(nameof(MostrarPestanaAtributosLibres), typeof(bool), typeof(FichaOTVista), false, BindingMode.TwoWay);
        
        /// <summary>
        /// OneWay with a false default, unlike the TwoWay tab flag above.
        /// </summary>
        public static BindableProperty BotonExpanderProperty =
                BindableProperty.Create(nameof(BotonExpander), typeof(bool), typeof(FichaOTVista), false, BindingMode.OneWay);


        #endregion
    }
}
