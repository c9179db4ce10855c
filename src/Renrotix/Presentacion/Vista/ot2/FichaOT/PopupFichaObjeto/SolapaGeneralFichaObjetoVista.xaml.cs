using Renrotix.Comun.AD.FichaOT;
using Renrotix.Comun.AD.Mantenimiento;
using Renrotix.Comun.AD.Organicas;
using Renrotix.Comun.AD.Preventivo;
using Renrotix.Comun.AD.Vehiculo;
using Renrotix.Comun.BD.Organizacion;
using Renrotix.Comun.Servicio.Enum;
using Renrotix.Comun.Servicio.FichaOT.UsuarioVencimientoOTService;
using Renrotix.Comun.Utilidad;
using Renrotix.Presentacion.Controlador.FichaOT;
using Renrotix.Presentacion.Controlador.Mantenimiento;
using Renrotix.Presentacion.Controlador.Preventivo;
using Renrotix.Presentacion.RDO;
using Renrotix.Presentacion.Vista.ot2.FichaOT.PopupFichaObjeto.ColaboradorSecundario;
using Renrotix.Presentacion.Vista.ot2.FichaOT.PopupFichaObjeto.Reubicacion;
using Renrotix.Presentacion.Vista.ot2.FichaOT.PopupFichaObjeto.Sistema;
using System.Reflection.Emit;

namespace Renrotix.Presentacion.Vista.ot2.FichaOT.PopupFichaObjeto;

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
}
