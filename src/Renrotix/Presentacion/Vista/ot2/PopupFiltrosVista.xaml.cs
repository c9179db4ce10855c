/*
 * Builds a filters popup on a generic base popup, passing it the view flag, filter source,
 * funnel-alert callback and online flag. Once the XAML is loaded, the constructor takes the view
 * model from the binding context and subscribes to three of its events, so the view model can ask
 * expander sections to redo their layout.
 */
using System;
using System.Collections.Generic;

using RenleZa.Nucleo.Elementos;
using RenleZa.Presentacion.ModeloVista.ot2;
using Microsoft.Maui.Controls.Xaml;

namespace RenleZa.Presentacion.Vista.ot2;


[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class PopupFiltrosVista : Vista.Elemento.BasePopup<PopupFiltrosModeloVista>
{
	#region //DECLARACIONES
	private PopupFiltrosModeloVista popupFiltrosModeloVista;
	#endregion

	#region //CONSTRUCTORES	

	public PopupFiltrosVista(bool vistaMisOTs, Interfaz<Dictionary<string,object>> filtros, Action<bool> MarcarEmbudoAlerta, bool esOnline = false) : base(vistaMisOTs,filtros,MarcarEmbudoAlerta, esOnline)
	{
		InitializeComponent();
				
		// Read after InitializeComponent so any context the XAML assigns is in place; a context of
		// another type makes this cast throw.
		this.popupFiltrosModeloVista = (PopupFiltrosModeloVista)this.BindingContext;
		
		this.popupFiltrosModeloVista.ForceUpdateSizeEventExpanderDatosGenerales += OnForceUpdateSizeEventExpanderDatosGenerales;
        this.popupFiltrosModeloVista.ForceUpdateSizeEventExpanderElementosAsociados += OnForceUpdateSizeEventExpanderElementosAsociados;
        this.popupFiltrosModeloVista.ForceUpdateSizeEventExpanderOtros += OnForceUpdateSizeEventExpanderOtros;
    }
	#endregion

    #region //MÉTODOS
    void OnForceUpdateSizeEventExpanderDatosGenerales(object sender, EventArgs e)
    {
    }

    void OnForceUpdateSizeEventExpanderElementosAsociados(object sender, EventArgs e)
    {
        // ForceLayout makes the expander measure its content again, so its height follows the
        // change.
        ExpanderElementosAsociados.ForceLayout();
    }

    void OnForceUpdateSizeEventExpanderOtros(object sender, EventArgs e)
    {
		ExpanderOtros.ForceLayout();
    }

    #endregion
}
