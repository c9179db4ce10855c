/*
 * Backs a XAML-defined popup typed to PopupMotivoParadaModeloVista, handing its OTSubestado
 * callback to the base popup before building the markup's controls.
 */
using RenleZa.Nucleo.Modelo.ot2;
using RenleZa.Presentacion.ModeloVista.ot2.FichaOT;
using RenleZa.Presentacion.Vista.Elemento;
using Microsoft.Maui.Controls;

namespace RenleZa.Presentacion.Vista.ot2.FichaOT;

public partial class PopupMotivoParadaVista : BasePopup<PopupMotivoParadaModeloVista>
{
    public PopupMotivoParadaVista(Action<OTSubestado> informarMotivoParada) : base(informarMotivoParada)
    {
        // Runs after the base constructor has received the callback, so the markup's controls are
        // created last.
        InitializeComponent();
    }
}
