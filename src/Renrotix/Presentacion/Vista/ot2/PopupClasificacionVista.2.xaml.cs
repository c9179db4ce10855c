namespace Renrotix.Presentacion.Vista.ot2;

using Renrotix.Presentacion.Vista.Elemento;
using Renrotix.Presentacion.ModeloVista.ot2;
using Microsoft.Maui.Controls.Xaml;
using System.Runtime.CompilerServices;

[XamlFilePath("Presentacion\\Vista\\ot2\\PopupClasificacionVista.xaml")]
public partial class PopupClasificacionVista : BasePopup<PopupClasificacionModeloVista>
{
}
