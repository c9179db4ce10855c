using System.IO;
using Microsoft.Maui.Layouts;
using System.Numerics;
using System.Runtime.CompilerServices;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace RenleZa.Presentacion.Vista.Elemento;
// All the XAML Files in this solution use partial classes to make code-behind files in C#.
// To view the code-behind source code for a XAML file, expand the XAML file in Solution Explorer and then double-click on the .cs file.
[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class CeldaRegistroLog : ViewCell
{
	/// <summary>
	/// Bindable so the page can pass its own binding context into each cell; the cell's
	/// BindingContext is the row item, so page-level commands aren't reachable through it directly.
	/// Defaults to null.
	/// </summary>
	public static BindableProperty ParentBindingContextProperty =
		BindableProperty.Create("ParentBindingContext", typeof(object), typeof(CeldaRegistroLog), null);

	public object ParentBindingContext
	{
		get { return GetValue(ParentBindingContextProperty); }
		set { SetValue(ParentBindingContextProperty, value); }
	}
	/// <summary>
	/// InitializeComponent must run first so the XAML rows exist and bind to the item.
	/// </summary>
	public CeldaRegistroLog()
	{
		InitializeComponent();
	}
}
