/*
 * Shows a popup of string options; choosing one raises OpcionSeleccionada with that string and
 * closes the popup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommunityToolkit.Maui.Views;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;


namespace RenleZa.Presentacion.Vista.Elemento;

public partial class SelectorPopup : Popup
{
    public List<string> Opciones { get; set; }

    public SelectorPopup(List<string> opciones)
    {
        InitializeComponent();
        Opciones = opciones;
        // Set after Opciones so bindings read the list when the context is applied.
        BindingContext = this;
    }

    public event EventHandler<string> OpcionSeleccionada;

    private void OnSeleccionCambiada(object sender, SelectionChangedEventArgs e)
    {
        // A cleared or non-string selection is ignored and the popup stays open.
        if (e.CurrentSelection.FirstOrDefault() is string seleccion)
        {
            OpcionSeleccionada?.Invoke(this, seleccion);
            Close();
        }
    }
}
