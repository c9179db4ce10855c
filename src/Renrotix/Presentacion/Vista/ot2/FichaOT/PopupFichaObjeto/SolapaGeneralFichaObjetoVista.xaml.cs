using System.Reflection.Emit;

namespace RenleZa.Presentacion.Vista.ot2.FichaOT.PopupFichaObjeto;

public partial class SolapaGeneralFichaObjetoVista : ContentView
{

    public double AlturaSolapaGeneralFichaObjeto { get; set; }

    /// <summary>
    /// The default is written as 0d because it must match the double return type; an int 0 here
    /// would be rejected when the property is created. With OneWay, values flow only from the
    /// binding source into this view, and OnAlturaSolapaGeneralFichaObjetoPropertyChanged runs when
    /// the stored value changes.
    /// </summary>
    public static BindableProperty AlturaSolapaGeneralFichaObjetoProperty = BindableProperty.Create(
    propertyName: "AlturaSolapaGeneralFichaObjeto",
    returnType: typeof(double),
    declaringType: typeof(SolapaGeneralFichaObjetoVista),
    defaultValue: 0d,
    defaultBindingMode: BindingMode.OneWay,
    propertyChanged: OnAlturaSolapaGeneralFichaObjetoPropertyChanged);

    public SolapaGeneralFichaObjetoVista()
    {
        InitializeComponent();
    }

    /// <summary>
    /// The popup gives the general tab the height it has room for; the tab takes it as its
    /// requested height.
    /// </summary>
    private static void OnAlturaSolapaGeneralFichaObjetoPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is SolapaGeneralFichaObjetoVista vista && newValue is double altura && altura > 0)
        {
            vista.HeightRequest = altura;
        }
    }
}
