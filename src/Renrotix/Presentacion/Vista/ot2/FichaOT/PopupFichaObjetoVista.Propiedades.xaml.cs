/*
 * Registers bindable properties for the object-sheet popup so XAML can bind to them. One holds the
 * list of free attributes and calls OnListaAtributosLibresPropertyChanged when it changes. The
 * other is a flag, false by default, for showing the free-attributes tab.
 */
using RenleZa.Nucleo.Modelo.AtributosLibres;
using RenleZa.Presentacion.ModeloVista.Elemento;
using RenleZa.Presentacion.ModeloVista.ot2.FichaOT.PopupFichaObjeto;
using RenleZa.Presentacion.Vista.Elemento;
using Microsoft.Maui.Controls.Shapes;
using System.Collections.Generic;

namespace RenleZa.Presentacion.Vista.ot2.FichaOT
{
    /// <summary>
    /// Clase PopupFichaObjetoVista.
    /// </summary>
    public partial class PopupFichaObjetoVista : BasePopup<PopupFichaObjetoModeloVista>
    {
        #region ListaAtributosLibres
        /// <summary>
        /// Lista de AtributoLibre
        /// </summary>


        public static readonly BindableProperty ListaAtributosLibresProperty =
       BindableProperty.Create("ListaAtributosLibres", typeof(List<AtributoLibre>), typeof(PopupFichaObjetoVista), new List<AtributoLibre>(),
                       BindingMode.OneWay, propertyChanged: OnListaAtributosLibresPropertyChanged);
        #endregion ListaAtributosLibres

        #region Sobrantes Property
        /// <summary>
        /// Binding is one-way and no change callback is given. A bound value only updates the
        /// stored flag, and without a binding it stays false. Using nameof keeps the registered
        /// name in step if the property is renamed.
        /// </summary>
        public static BindableProperty MostrarPestanaAtributosLibresProperty = BindableProperty.Create(nameof(MostrarPestanaAtributosLibres), typeof(bool), typeof(PopupFichaObjetoVista), false, BindingMode.OneWay, null);

        #endregion Sobrantes Property
    }
}
