/*
 * Declares the popup's bindable properties: task state, the reading value with its bounds, the
 * mandatory flags for observations, and the unit of measure. Each uses TwoWay binding, so changes
 * made in the popup flow back to the bound source. Several register static propertyChanging
 * handlers, defined elsewhere in the class, that react to new values.
 */
using Microsoft.Maui.Controls;
using RenleZa.Nucleo.Modelo.ot2;
using RenleZa.Presentacion.ModeloVista.ot2.FichaOT;
using RenleZa.Presentacion.Vista.Elemento;

namespace RenleZa.Presentacion.Vista.ot2.FichaOT
{
    public partial class PopupTareaVista : BasePopup<PopupTareaModeloVista>
    {
        /// <summary>
        /// propertyChanging handlers run before the new value is stored. Each receives the old and
        /// new values, so reading the property inside the handler still returns the old one.
        /// </summary>
        public static BindableProperty EstadoRealizacionObligatorioProperty = BindableProperty.Create("EstadoRealizacionObligatorio", typeof(bool), typeof(PopupTareaVista), defaultBindingMode: BindingMode.TwoWay, propertyChanging: OnEstadoRealizacionObligatorioPropertyChanged);
        public static BindableProperty TareaRealizacionProperty = BindableProperty.Create("TareaRealizacion", typeof(TareaRealizacion), typeof(PopupTareaVista), defaultBindingMode: BindingMode.TwoWay, propertyChanging: OnTareaRealizacionPropertyChanged);
        public static BindableProperty ValorLecturaProperty = BindableProperty.Create("ValorLectura", typeof(double), typeof(PopupTareaVista), defaultBindingMode: BindingMode.TwoWay, propertyChanging: OnValorLecturaPropertyChanged);
        /// <summary>
        /// The minimum and maximum have no handler, so changing them triggers nothing here. With no
        /// default given, these doubles start at 0.
        /// </summary>
        public static BindableProperty ValorLecturaMaxProperty = BindableProperty.Create("ValorLecturaMaximo", typeof(double), typeof(PopupTareaVista), defaultBindingMode: BindingMode.TwoWay);
        public static BindableProperty ValorLecturaMinProperty = BindableProperty.Create("ValorLecturaMinimo", typeof(double), typeof(PopupTareaVista), defaultBindingMode: BindingMode.TwoWay);
        public static BindableProperty ValorLecturaObligatorioProperty = BindableProperty.Create("ValorLecturaObligatorio", typeof(bool), typeof(PopupTareaVista), defaultBindingMode: BindingMode.TwoWay, propertyChanging: OnValorLecturaObligatorioPropertyChanged);
        /// <summary>
        /// These three flags are nullable bools with no default, so they start as null rather than
        /// false. Only the middle one has a change handler.
        /// </summary>
        public static BindableProperty ObligarCampoObservacionesProperty = BindableProperty.Create("ObligarCampoObservaciones", typeof(bool?), typeof(PopupTareaVista), defaultBindingMode: BindingMode.TwoWay);
        public static BindableProperty ObservacionesTareaObligadasProperty = BindableProperty.Create("ObservacionesTareaObligadas", typeof(bool?), typeof(PopupTareaVista), defaultBindingMode: BindingMode.TwoWay, propertyChanging: OnObligaCampoObservacionesPropertyChanged);
        public static BindableProperty ObligarCampoObservacionesEstadoIncorrectoProperty = BindableProperty.Create("ObligarCampoObservacionesEstadoIncorrecto", typeof(bool?), typeof(PopupTareaVista), defaultBindingMode: BindingMode.TwoWay);
        public static BindableProperty UnidadMedidaProperty = BindableProperty.Create("UnidadMedida", typeof(string), typeof(PopupTareaVista), defaultBindingMode: BindingMode.TwoWay, propertyChanging: OnUnidadMedidaPropertyChanged);
    }
}
