/*
 * Main page of the app, whose toolbar is rebuilt in code each time the page appears: a refresh
 * item bound to the view model's update command, a notifications item, and a menu item that opens
 * or closes the enclosing flyout. The notification count arrives through a one-way binding to the
 * view model. Each change to that count redraws a badge on the notifications item. A hardware back
 * press first goes to MenuBotones and only falls through to default navigation when that call
 * declines it.
 */
using RenleZa.Nucleo;
using RenleZa.Nucleo.Implementaciones;
using RenleZa.Nucleo.Modelo;
using RenleZa.Presentacion.ModeloVista;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;

namespace RenleZa.Presentacion.Vista;

public partial class PaginaPrincipalVista : BaseContentPage<PaginaPrincipalModeloVista>
{
    /// <summary>
    /// Set in OnAppearing from the BindingContext; it stays null if the context is of another type.
    /// </summary>
    PaginaPrincipalModeloVista paginaPrincipalModeloVista;

    /// <summary>
    /// The default of 0 shows an empty badge, and every change re-runs CambiarNumeroNotificacion.
    /// </summary>
    public static BindableProperty NumeroNotificacionesProperty =
	        BindableProperty.Create(
		        nameof(NumeroNotificaciones),
		        typeof(int),
		        typeof(PaginaPrincipalVista),
		        defaultValue: 0,
		        defaultBindingMode: BindingMode.OneWay,
		        propertyChanged: OnNumeroNotificacionesPropertyChanged);

    public int NumeroNotificaciones
    {
	    get => (int)GetValue(NumeroNotificacionesProperty);
	    set => SetValue(NumeroNotificacionesProperty, value);
    }
	
    public PaginaPrincipalVista()
    {
        InitializeComponent();

        // Removes any toolbar items the markup created, so the set of items comes only from the
        // Anadir methods.
        ToolbarItems.Clear();
        // Binds to the property of the same name on the BindingContext, so the view model's count
        // flows into this page.
        this.SetBinding(NumeroNotificacionesProperty, nameof(NumeroNotificaciones));
    }
    
    static void OnNumeroNotificacionesPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
	    if (bindable is PaginaPrincipalVista paginaPrincipalVista)
	    {
		    paginaPrincipalVista.CambiarNumeroNotificacion();
	    }
    }

    public void AnadirToolbarItemSincronizarOTs(bool mostrarPendienteSincronizar = false)
    {
	    // StyleId is the key for finding items, so the string must match exactly across every
	    // method here.
	    var toolbarItemRefrescarExistente = ToolbarItems.FirstOrDefault(toolbarItem => toolbarItem.StyleId == "Refrescar");
	    if (toolbarItemRefrescarExistente is null)
	    {
		    var toolbarItemRefrescar = new ToolbarItem
		    {
			    StyleId = "Refrescar",
			    IconImageSource = mostrarPendienteSincronizar ? "icono_refrescar_alerta_blanco" : DeviceInfo.Platform == DevicePlatform.Android ? "icono_refrescar_lila" : "icono_refrescar_blanco",
			    Priority = 2,
			    Order = ToolbarItemOrder.Secondary
		    };
		
		    toolbarItemRefrescar.SetBinding(MenuItem.CommandProperty, nameof(PaginaPrincipalModeloVista.CommandActualizarDatosApp));

		    // The refresh item is added once; a later call with the alert flag restyles the
		    // existing refresh item instead of adding a second one.
		    ToolbarItems.Add(toolbarItemRefrescar);
	    }
	    else
	    {
		    // Uses the alert icon when work is pending, otherwise lilac on Android and white
		    // elsewhere.
		    toolbarItemRefrescarExistente.IconImageSource = mostrarPendienteSincronizar ? "icono_refrescar_alerta_blanco" : DeviceInfo.Platform == DevicePlatform.Android ? "icono_refrescar_lila" : "icono_refrescar_blanco";
	    }
    }

    public void AnadirToolbarItemNotificaciones()
    {
	    // Without a OneSignal app id the item is never added, and badge updates then do nothing.
	    if (!ToolbarItems.Any(toolbarItem => toolbarItem.StyleId == "Notificaciones") && Ajustes.IdAppOneSignal is not null)
	    {
		    var toolbarItemNotificaciones = new ToolbarItem
		    {
			    StyleId = "Notificaciones",
			    Priority = 1,
			    Order = ToolbarItemOrder.Secondary,
			    IconImageSource = "icono_notificaciones"
		    };
		
		    toolbarItemNotificaciones.SetBinding(MenuItem.CommandProperty, nameof(PaginaPrincipalModeloVista.CommandNotificaciones));
	    
		    ToolbarItems.Add(toolbarItemNotificaciones);
		    // Applies the current count right away, since it may have been set before the item
		    // existed.
		    CambiarNumeroNotificacion();
	    }
    }
	
    public void AnadirToolbarMenu()
    {
	    if (!ToolbarItems.Any(toolbarItem => toolbarItem.StyleId == "Menu"))
	    {
		    Element elementoPadre = Parent;

		    // Walks up the parent chain to the nearest FlyoutPage; if none is found, no menu item
		    // is added on this call.
		    while (elementoPadre is not null && !(elementoPadre is FlyoutPage))
		    {
			    elementoPadre = elementoPadre.Parent;
		    }

		    if (elementoPadre is FlyoutPage paginaBaseVista)
		    {
			    ToolbarItems.Add(new ToolbarItem
			    {
				    StyleId = "Menu",
				    IconImageSource = ImageSource.FromFile("icono_menu_blanco"),
				    Order = ToolbarItemOrder.Secondary,
				    Command = new Command(() =>
				    {
					    paginaBaseVista.IsPresented = !paginaBaseVista.IsPresented;
				    }),
				    Priority = 0
			    });
		    }
	    }
    }

    void CambiarNumeroNotificacion()
    {
	    // The badge is attached to the notifications item; until that item exists nothing is set.
	    var toolbarItemNotificaciones = ToolbarItems.FirstOrDefault(toolbarItem => toolbarItem.StyleId == "Notificaciones");
	    if (toolbarItemNotificaciones is null)
	    {
		    return;
	    }
	    // A count of 3 shows "3", while 0 shows an empty string, which clears the badge text.
	    ToolbarItemBadgeService.Instance.SetBadge(this, toolbarItemNotificaciones, NumeroNotificaciones == 0 ? string.Empty : NumeroNotificaciones.ToString(), Colors.Red, Colors.White);
    }
    
    protected override bool OnBackButtonPressed()
    {
	    // Returning true consumes the back press, so the page stays open.
	    if (MenuBotones.EliminarNivel())
	    {
		    return true;
	    }
	    
	    return base.OnBackButtonPressed();
    }

    protected override void OnAppearing()
    {
	    base.OnAppearing();

	    paginaPrincipalModeloVista = BindingContext as PaginaPrincipalModeloVista;

	    // Runs on every appearance, but the StyleId checks prevent duplicates, and the refresh
	    // icon is reset to its non-alert form because the flag defaults to false.
	    MainThread.InvokeOnMainThreadAsync(() =>
	    {
		    AnadirToolbarItemSincronizarOTs();
		    AnadirToolbarItemNotificaciones();
		    AnadirToolbarMenu();
	    });
    }
}
