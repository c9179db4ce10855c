namespace RenleZa.Presentacion.Vista.ot2;

using RenleZa.Presentacion.Vista.Elemento;
using RenleZa.Presentacion.ModeloVista.ot2;
using Microsoft.Maui.Controls.Xaml;
using System.Runtime.CompilerServices;

[XamlFilePath("Presentacion\\Vista\\ot2\\PopupClasificacionVista.xaml")]
public partial class PopupClasificacionVista : BasePopup<PopupClasificacionModeloVista>
{
}
