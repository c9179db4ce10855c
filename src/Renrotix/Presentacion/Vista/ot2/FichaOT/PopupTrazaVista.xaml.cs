/*
 * Popup code-behind that takes an OTTraza, passes it to the BasePopup constructor, then loads its
 * XAML layout.
 */
using RenleZa.Nucleo.Modelo.ot2;
using RenleZa.Presentacion.ModeloVista.ot2.FichaOT;
using RenleZa.Presentacion.Vista.Elemento;
using System.Runtime.CompilerServices;

namespace RenleZa.Presentacion.Vista.ot2.FichaOT
{
	public partial class PopupTrazaVista : BasePopup<PopupTrazaModeloVista>
	{
		public PopupTrazaVista(OTTraza otTraza): base(otTraza)
		{
			// Runs after the base constructor, so whatever the base does with otTraza happens
			// before the controls are built.
			InitializeComponent();
		}
	}
}
