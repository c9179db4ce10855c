/*
 * Builds the free-attribute controls of an object sheet popup. Each constructor binds
 * ListaAtributosLibres and MostrarPestanaAtributosLibres to the view model's AtributosLibres and
 * MostrarPestanaAtributosLibres. A change to the list reaches CrearListaAtributosLibres through
 * OnListaAtributosLibresPropertyChanged. That method clears the "VistaAtributosLibres" stacks on
 * both tabs, sorts the attributes, groups them by tab and then by grouping, and hands each
 * grouping to ConstructorAtributosLibres for either the general tab or the free-attributes tab.
 * Edits in those controls call MarcarModificada when one was supplied.
 */
using RenleZa.Nucleo.Modelo;
using RenleZa.Nucleo.Modelo.AtributosLibres;
using RenleZa.Nucleo.Utilidades;
using RenleZa.Presentacion.ModeloVista.ot2.FichaOT;
using RenleZa.Presentacion.ModeloVista.ot2.FichaOT.PopupFichaObjeto;
using RenleZa.Presentacion.Vista.Elemento;
using RenleZa.Recursos.Diccionario;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.StyleSheets;
using System.Collections.ObjectModel;

namespace RenleZa.Presentacion.Vista.ot2.FichaOT;

public partial class PopupFichaObjetoVista : BasePopup<PopupFichaObjetoModeloVista>
{
    public readonly OperacionFicha OperacionFicha;

    /// <summary>
    /// Called from the OnValueChanged handler that CrearListaAtributosLibres gives every generated
    /// control.
    /// </summary>
    private readonly Action MarcarModificada;

    /// <summary>
    /// Backed by a bindable property, so assigning it through its binding is what starts a rebuild
    /// of the attribute controls.
    /// </summary>
    public List<AtributoLibre> ListaAtributosLibres
    {
        get => (List<AtributoLibre>)GetValue(ListaAtributosLibresProperty);
        set => SetValue(ListaAtributosLibresProperty, value);
    }

    /// <summary>
    /// Set to true during a rebuild once any grouping lands outside the general tab;
    /// CrearListaAtributosLibres never sets it back to false.
    /// </summary>
    public bool MostrarPestanaAtributosLibres
    {
        get => (bool)GetValue(MostrarPestanaAtributosLibresProperty);
        set => SetValue(MostrarPestanaAtributosLibresProperty, value);
    }

    public PopupFichaObjetoVista(ObservableCollection<Objeto> listaObjetos, Objeto objeto, OperacionFicha operacion, Action marcarModificada, Action ordenarObjetos, List<Objeto> listaObjetosEliminados)
        : base(listaObjetos, objeto, operacion, marcarModificada, ordenarObjetos, listaObjetosEliminados)
    {
        // Runs before the bindings because a rebuild looks up SolapaGeneralFichaObjetoVista and
        // SolapaAtributosLibresFichaObjetoVista, which exist only after InitializeComponent.
        InitializeComponent();

        this.OperacionFicha = operacion;
        this.MarcarModificada = marcarModificada;
        // The binding paths name view-model members, so they resolve against whatever
        // BindingContext the popup has.
        this.SetBinding(ListaAtributosLibresProperty, nameof(PopupFichaObjetoModeloVista.AtributosLibres));
        this.SetBinding(MostrarPestanaAtributosLibresProperty, nameof(PopupFichaObjetoModeloVista.MostrarPestanaAtributosLibres));

    }

    /// <summary>
    /// Same setup as the constructor above, except that no objeto is passed to the base.
    /// </summary>
    public PopupFichaObjetoVista(ObservableCollection<Objeto> listaObjetos, OperacionFicha operacion, Action marcarModificada, Action ordenarObjetos, List<Objeto> listaObjetosEliminados)
        : base(listaObjetos, operacion, marcarModificada, ordenarObjetos, listaObjetosEliminados)
    {
        InitializeComponent();

        this.OperacionFicha = operacion;
        this.MarcarModificada = marcarModificada;
        this.SetBinding(ListaAtributosLibresProperty, nameof(PopupFichaObjetoModeloVista.AtributosLibres));
        this.SetBinding(MostrarPestanaAtributosLibresProperty, nameof(PopupFichaObjetoModeloVista.MostrarPestanaAtributosLibres));
    }

    /// <summary>
    /// This constructor keeps no change callback, so MarcarModificada stays null here and an edited
    /// field flags nothing.
    /// </summary>
    public PopupFichaObjetoVista(Objeto objeto, OperacionFicha operacion)
        : base(objeto, operacion)
    {
        InitializeComponent();

        this.OperacionFicha = operacion;
        this.SetBinding(ListaAtributosLibresProperty, nameof(PopupFichaObjetoModeloVista.AtributosLibres));
        this.SetBinding(MostrarPestanaAtributosLibresProperty, nameof(PopupFichaObjetoModeloVista.MostrarPestanaAtributosLibres));
    }

    private static void OnListaAtributosLibresPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        // Acts only when the bindable is this view type; any other bindable is ignored.
        if (bindable is PopupFichaObjetoVista vista)
        {
            vista.CrearListaAtributosLibres();
        }
    }

    private void CrearListaAtributosLibres()
    {
        // One builder serves every grouping in this rebuild, so all generated controls share the
        // same change handler and the same Operacion binding path.
        ConstructorAtributosLibres constructorAtributosLibres = new ConstructorAtributosLibres()
        {
            BindingOperacion = nameof(PopupFichaObjetoModeloVista.Operacion),
            OnValueChanged = (sender, e) =>
            {
                MarcarModificada?.Invoke();
            }
        };

        try
        {
            // On a null or empty list nothing is cleared or built, so the stacks keep whatever
            // controls they already hold.
            if (ListaAtributosLibres != null && ListaAtributosLibres.Count > 0)
            {
                (SolapaGeneralFichaObjetoVista.FindByName("VistaAtributosLibres") as StackLayout).Children.Clear();

                (SolapaAtributosLibresFichaObjetoVista.FindByName("VistaAtributosLibres") as StackLayout).Children.Clear();

                // Attributes with an OrdenAtributo sort by tab order, then attribute order, then
                // label. For example, A with order 2 and C with order 1 on the same tab come out
                // as C, A.
                List<AtributoLibre> atributosOrdenados =
                ListaAtributosLibres
                .Where(al => al.OrdenAtributo != null)
                .OrderBy(al => al.OrdenSolapa)
                .ThenBy(al => al.OrdenAtributo)
                .ThenBy(al => al.Etiqueta).ToList();

                List<AtributoLibre> atributosSinOrden = ListaAtributosLibres
                .Where(al => al.OrdenAtributo == null)
                .OrderBy(al => al.OrdenSolapa)
                .ThenBy(al => al.Etiqueta).ToList();

                // Attributes without an OrdenAtributo go after every ordered one, so an unordered
                // B joins the example above as C, A, B.
                atributosOrdenados.AddRange(atributosSinOrden);

                // GroupBy keeps the element order within each group, and the stable ordering that
                // follows puts named tabs first (true sorts before false when descending), then
                // sorts them by name, with unnamed tabs last.
                var solapas = atributosOrdenados
                        .GroupBy(atributoLibre => (atributoLibre.NombreSolapa, atributoLibre.ReferenciaSolapa))
                        .OrderByDescending(solapa => solapa.Key.NombreSolapa != null)
                        .ThenBy(solapa => solapa.Key.NombreSolapa);

                foreach (var solapa in solapas)
                    if (solapa != null && solapa.Count() > 0)
                    {
                        // Within a tab, named groupings come first, sorted by OrdenAgrupacion and
                        // then by name. Groupings without a name follow and are shown under the
                        // translated "atributosLibres.sinClasificacion" label.
                        var agrupaciones = solapa
                                    .GroupBy(atributoLibre => (atributoLibre.NombreAgrupacion, atributoLibre.OrdenAgrupacion))
                                    .OrderByDescending(agrupacion => agrupacion.Key.NombreAgrupacion != null)
                                    .ThenBy(agrupacion => agrupacion.Key.OrdenAgrupacion)
                                    .ThenBy(agrupacion => agrupacion.Key.NombreAgrupacion);

                        foreach (var agrupacion in agrupaciones)
                        {
                            // The comparison is exact and case-sensitive. A null ReferenciaSolapa
                            // does not match, so its groupings go to the free-attributes tab.
                            if ("general".Equals(solapa.Key.ReferenciaSolapa))
                            {
                                constructorAtributosLibres.CrearAgrupacionAtributosLibres<PopupFichaObjetoModeloVista>(
                                    SolapaGeneralFichaObjetoVista,
                                    "VistaAtributosLibres",
                                    agrupacion.Key.NombreAgrupacion ?? Traductor.Traducir("atributosLibres.sinClasificacion"),
                                    agrupacion.ToList());
                            }
                            else
                            {
                                MostrarPestanaAtributosLibres = true;
                                constructorAtributosLibres.CrearAgrupacionAtributosLibres<PopupFichaObjetoModeloVista>(
                                    SolapaAtributosLibresFichaObjetoVista,
                                    "VistaAtributosLibres",
                                    agrupacion.Key.NombreAgrupacion ?? Traductor.Traducir("atributosLibres.sinClasificacion"),
                                    agrupacion.ToList());
                            }
                        }
                    }

            }
        }
        catch (Exception e)
        {
            // Any failure during the rebuild is logged and shown as a translated internal-error
            // toast. Controls built before the failure stay on screen.
            Log.e("Error al crear la lista de Atributos Libres", e);
            UtilidadesDialogos.Toast(Traductor.Traducir("general.errorInterno"));
        }
    }
}
