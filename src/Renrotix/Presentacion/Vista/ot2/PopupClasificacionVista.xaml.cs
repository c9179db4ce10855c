/*
 * Defines a popup view whose constructor hands the given classification argument to BasePopup
 * first, then loads the controls declared in its paired XAML file.
 */
using CommunityToolkit.Maui.Views;

using RenleZa.Nucleo.Elementos;
using RenleZa.Nucleo.Modelo.ot2;
using RenleZa.Presentacion.ModeloVista.ot2;
using RenleZa.Presentacion.Vista.Elemento;


namespace RenleZa.Presentacion.Vista.ot2;

public partial class PopupClasificacionVista : BasePopup<PopupClasificacionModeloVista>
{
    public PopupClasificacionVista(Interfaz<ClasificacionesMisOTS> clasificacion) : base(clasificacion)
    {
        InitializeComponent();
    }
}
