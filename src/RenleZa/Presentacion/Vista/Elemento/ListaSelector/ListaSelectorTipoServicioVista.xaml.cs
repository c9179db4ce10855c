/*
 * Popup view for choosing a TipoServicio that hands the selection callback to its generic popup
 * base, then builds its compiled XAML layout.
 */
using RenleZa.Nucleo.Modelo;
using RenleZa.Presentacion.ModeloVista.Elemento.ListaSelector;
using System;
using System.CodeDom.Compiler;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;



using Microsoft.Maui.Controls.PlatformConfiguration.iOSSpecific;

namespace RenleZa.Presentacion.Vista.Elemento.ListaSelector;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class ListaSelectorTipoServicioVista : BasePopup<ListaSelectorTipoServicioModeloVista>
{
    /// <summary>
    /// This class does nothing else with the callback beyond passing it to the base.
    /// </summary>
    public ListaSelectorTipoServicioVista(Action<TipoServicio> tipoServicioSeleccionado) : base(tipoServicioSeleccionado)
    {
        InitializeComponent();
    }

}
