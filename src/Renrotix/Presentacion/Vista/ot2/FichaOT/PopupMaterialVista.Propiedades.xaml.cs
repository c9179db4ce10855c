/*
 * Declares four bindable properties for the material popup: a material id, its description and two
 * flags for enabling fields. A hosting page binds values into the popup through these properties.
 * Each one binds two-way by default, so a value changed inside the popup flows back to the bound
 * source unless the binding asks for another mode. Each one routes changes through a
 * propertyChanging callback, which runs before the new value is stored.
 */
using RenleZa.Presentacion.ModeloVista.ot2.FichaOT;
using RenleZa.Presentacion.Vista.Elemento;
using Microsoft.Maui.Controls;

namespace RenleZa.Presentacion.Vista.ot2.FichaOT
{
    public partial class PopupMaterialVista : BasePopup<PopupMaterialModeloVista>
    {
        /// <summary>
        /// A nullable long with a null default, so the popup has no material id until a binding or
        /// caller sets one.
        /// </summary>
        public static BindableProperty IdMaterialProperty = BindableProperty.Create(nameof(IdMaterial),
                                                            typeof(long?),
                                                            typeof(PopupMaterialVista),
                                                            null,
                                                            propertyChanging: OnIdMaterialPropertyChanged,
                                                            defaultBindingMode: BindingMode.TwoWay);

        /// <summary>
        /// Kept separate from the id, so a description can be bound and changed whether or not an
        /// id is set.
        /// </summary>
        public static BindableProperty DescripcionMaterialProperty = BindableProperty.Create(nameof(DescripcionMaterial),
                                                                    typeof(string),
                                                                    typeof(PopupMaterialVista),
                                                                    null,
                                                                    propertyChanging: OnDescripcionMaterialPropertyChanged,
                                                                    defaultBindingMode: BindingMode.TwoWay);

        /// <summary>
        /// Together with the next property, this lets the host enable the material field and the
        /// description field separately.
        /// </summary>
        public static BindableProperty HabilitarCampoMaterialProperty = BindableProperty.Create(nameof(HabilitarCampoMaterial),
                                                            typeof(bool),
                                                            typeof(PopupMaterialVista),
                                                            null,
                                                            propertyChanging: OnHabilitarCampoMaterialPropertyChanged,
                                                            defaultBindingMode: BindingMode.TwoWay);

        public static BindableProperty HabilitarCampoDescripcionProperty = BindableProperty.Create(nameof(HabilitarCampoDescripcion),
                                                                    typeof(bool),
                                                                    typeof(PopupMaterialVista),
                                                                    null,
                                                                    propertyChanging: OnHabilitarCampoDescripcionPropertyChanged,
                                                                    defaultBindingMode: BindingMode.TwoWay);
    }
}
