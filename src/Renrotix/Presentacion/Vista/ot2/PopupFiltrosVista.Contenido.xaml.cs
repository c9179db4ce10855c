/*
 * Builds the whole content of a filter popup in code, binding every control by property name to
 * PopupFiltrosModeloVista. None of the bindings names a source, so they all resolve against
 * whatever binding context the view receives. Text entries, pickers and the check box push user
 * edits back to the view model, while labels and the priority list only display values. The
 * Asignable row and the zone section show or hide from view-model flags.
 */
using RenleZa.Presentacion.ModeloVista.ot2;
using RenleZa.Presentacion.Vista.Elemento;
using Microsoft.Maui.Controls;

namespace RenleZa.Presentacion.Vista.ot2;

public partial class PopupFiltrosVista : BasePopup<PopupFiltrosModeloVista>
{
	public PopupFiltrosVista()
	{
		InitializeComponent();
		// Content is assigned after InitializeComponent, so this code-built tree replaces any
		// content the XAML part declared.
		Content = CrearContenido();
	}

	/// <summary>
	/// Each call creates fresh controls. Using nameof keeps the path strings in step with
	/// view-model renames, but a path is still only checked at runtime against the actual binding
	/// context.
	/// </summary>
	private static View CrearContenido()
	{
		var botonLeerQR = new Button { Text = "QR" };
		botonLeerQR.SetBinding(Button.CommandProperty, nameof(PopupFiltrosModeloVista.CommandLeerQR));

		var botonEliminarFiltros = new Button { Text = "Eliminar filtros" };
		botonEliminarFiltros.SetBinding(Button.CommandProperty, nameof(PopupFiltrosModeloVista.CommandEliminarFiltros));

		var entradaIdOT = new Entry { Placeholder = "OT" };
		entradaIdOT.SetBinding(Entry.TextProperty, nameof(PopupFiltrosModeloVista.IdOT), BindingMode.TwoWay);

		var selectorCategoria = new Picker { Title = "Categoría" };
		selectorCategoria.SetBinding(Picker.ItemsSourceProperty, nameof(PopupFiltrosModeloVista.ListaCategorias));
		// The picker matches SelectedItem against the items from ListaCategorias, so a Categoria
		// value that is not one of those items shows no selection.
		selectorCategoria.SetBinding(Picker.SelectedItemProperty, nameof(PopupFiltrosModeloVista.Categoria), BindingMode.TwoWay);

		var selectorSolicitudTipo = new Picker { Title = "Tipo de solicitud" };
		selectorSolicitudTipo.SetBinding(Picker.ItemsSourceProperty, nameof(PopupFiltrosModeloVista.ListaSolicitudTipos));
		selectorSolicitudTipo.SetBinding(Picker.SelectedItemProperty, nameof(PopupFiltrosModeloVista.SolicitudTipo), BindingMode.TwoWay);

		var entradaAsunto = new Entry { Placeholder = "Asunto / Observaciones" };
		entradaAsunto.SetBinding(Entry.TextProperty, nameof(PopupFiltrosModeloVista.AsuntoObservaciones), BindingMode.TwoWay);

		var selectorEstado = new Picker { Title = "Estado" };
		selectorEstado.SetBinding(Picker.ItemsSourceProperty, nameof(PopupFiltrosModeloVista.ListaEstadoOTs));
		selectorEstado.SetBinding(Picker.SelectedItemProperty, nameof(PopupFiltrosModeloVista.EstadoOT), BindingMode.TwoWay);

		var casillaAsignable = new CheckBox();
		casillaAsignable.SetBinding(CheckBox.IsCheckedProperty, nameof(PopupFiltrosModeloVista.Asignable), BindingMode.TwoWay);
		var filaAsignable = new HorizontalStackLayout
		{
			Children = { casillaAsignable, new Label { Text = "Asignable", VerticalOptions = LayoutOptions.Center } }
		};
		// With no converter, the row is visible only while BuscadorOTs evaluates to true.
		filaAsignable.SetBinding(VisualElement.IsVisibleProperty, nameof(PopupFiltrosModeloVista.BuscadorOTs));

		var entradaIdEspacio = new Entry { Placeholder = "Espacio" };
		entradaIdEspacio.SetBinding(Entry.TextProperty, nameof(PopupFiltrosModeloVista.IdEspacio), BindingMode.TwoWay);
		var etiquetaReferenciaEspacio = new Label();
		// One-way display of the space reference. Nothing here writes it, so it changes only when
		// the view model updates it.
		etiquetaReferenciaEspacio.SetBinding(Label.TextProperty, nameof(PopupFiltrosModeloVista.ReferenciaEspacio));
		var botonEliminarIdEspacio = new Button { Text = "X" };
		botonEliminarIdEspacio.SetBinding(Button.CommandProperty, nameof(PopupFiltrosModeloVista.CommandEliminarIdEspacio));
		// The clear command receives the current IdEspacio value as its parameter when the button
		// is pressed.
		botonEliminarIdEspacio.SetBinding(Button.CommandParameterProperty, nameof(PopupFiltrosModeloVista.IdEspacio));

		var entradaIdZona = new Entry { Placeholder = "Zona" };
		entradaIdZona.SetBinding(Entry.TextProperty, nameof(PopupFiltrosModeloVista.IdZona), BindingMode.TwoWay);
		var etiquetaReferenciaZona = new Label();
		etiquetaReferenciaZona.SetBinding(Label.TextProperty, nameof(PopupFiltrosModeloVista.ReferenciaZona));
		var botonEliminarIdZona = new Button { Text = "X" };
		botonEliminarIdZona.SetBinding(Button.CommandProperty, nameof(PopupFiltrosModeloVista.CommandEliminarIdZona));
		// Same pattern as the space clear button, passing the current IdZona to the zone clear
		// command.
		botonEliminarIdZona.SetBinding(Button.CommandParameterProperty, nameof(PopupFiltrosModeloVista.IdZona));
		var seccionZona = new VerticalStackLayout
		{
			Children =
			{
				new HorizontalStackLayout { Children = { entradaIdZona, botonEliminarIdZona } },
				etiquetaReferenciaZona
			}
		};
		// Hiding the section hides the zone entry, its clear button and its reference label
		// together.
		seccionZona.SetBinding(VisualElement.IsVisibleProperty, nameof(PopupFiltrosModeloVista.MostrarFiltroZona));

		var entradaFamilia = new Entry { Placeholder = "Familia" };
		entradaFamilia.SetBinding(Entry.TextProperty, nameof(PopupFiltrosModeloVista.NombreFamilia), BindingMode.TwoWay);

		var entradaServicioTipo = new Entry { Placeholder = "Tipo de servicio" };
		entradaServicioTipo.SetBinding(Entry.TextProperty, nameof(PopupFiltrosModeloVista.NombreServicioTipo), BindingMode.TwoWay);

		var listaPrioridades = new CollectionView();
		// No ItemTemplate or selection binding is set, so priorities are shown in the default item
		// format and cannot be picked here.
		listaPrioridades.SetBinding(ItemsView.ItemsSourceProperty, nameof(PopupFiltrosModeloVista.ListaPrioridades));

		// The ScrollView lets the long form scroll inside the popup. Children appear top to bottom
		// in the order listed.
		return new ScrollView
		{
			Content = new VerticalStackLayout
			{
				Spacing = 8,
				Padding = 12,
				Children =
				{
					new HorizontalStackLayout { Children = { botonLeerQR, botonEliminarFiltros } },
					entradaIdOT,
					selectorCategoria,
					selectorSolicitudTipo,
					entradaAsunto,
					selectorEstado,
					filaAsignable,
					new HorizontalStackLayout { Children = { entradaIdEspacio, botonEliminarIdEspacio } },
					etiquetaReferenciaEspacio,
					seccionZona,
					entradaFamilia,
					entradaServicioTipo,
					listaPrioridades
				}
			}
		};
	}
}
