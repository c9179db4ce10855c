/*
 * Popup view that passes the given Zona to its BasePopup, typed with PopupFichaZonaModeloVista,
 * and then loads the controls declared in its XAML.
 */
using RenleZa.Presentacion.Vista.Elemento;
using RenleZa.Presentacion.ModeloVista.ot2.FichaOT;
using CommunityToolkit.Maui.Views;
using RenleZa.Nucleo.Modelo;

namespace RenleZa.Presentacion.Vista.ot2.FichaOT;

public partial class PopupFichaZonaVista : BasePopup<PopupFichaZonaModeloVista>
{
	public PopupFichaZonaVista(Zona zona) : base(zona)
	{
		InitializeComponent();
	}

}
