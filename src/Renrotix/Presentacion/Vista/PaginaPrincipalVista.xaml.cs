/*
 * Builds the main page's toolbar from three bindable properties bound to same-named paths on the
 * binding context: whether OTs await sync, whether a QR-reading button shows, and a notification
 * count. OnAppearing clears the toolbar and rebuilds it on the main thread in a fixed order: sync
 * button first, then notifications, menu and QR, then the badge. Later changes to the properties
 * run static callbacks that patch the existing items. The sync icon swaps, the QR button is added
 * or removed, and the badge text is refreshed.
 */
using Renrotix.Nucleo;
using Renrotix.Nucleo.Implementaciones;
using Renrotix.Nucleo.Utilidades;
using Renrotix.Presentacion.ModeloVista;
using Renrotix.Presentacion.Vista.Elemento;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using System.Linq;

namespace Renrotix.Presentacion.Vista;

public partial class PaginaPrincipalVista : BaseContentPage<PaginaPrincipalModeloVista>
{
    /// <summary>
    /// A single shared instance, so later Contains and Remove calls find the same button by
    /// reference; its command binding is set each time it is added.
    /// </summary>
    ToolbarItem botonLeerQr = new ToolbarItem() { IconImageSource = "icono_qr_lupa_blanca", Priority = 0, Order = ToolbarItemOrder.Primary };
    /// <summary>
    /// Uses propertyChanging, so the callback runs before the stored value updates and must work
    /// from newValue rather than reading the property.
    /// </summary>
    public static BindableProperty MostrarToolbarItemQRProperty = BindableProperty.Create(nameof(MostrarToolbarItemQR), typeof(bool), typeof(PaginaPrincipalVista), defaultBindingMode: BindingMode.TwoWay, propertyChanging: OnMostrarToolbarItemQRPropertyChanged);
    public static BindableProperty OTsPendientesDeSincronizarProperty = BindableProperty.Create(nameof(OTsPendientesDeSincronizar), typeof(bool), typeof(PaginaPrincipalVista), defaultBindingMode: BindingMode.TwoWay, propertyChanging: OnOTsPendientesDeSincronizarPropertyChanged);
    /// <summary>
    /// Uses propertyChanged instead, because CambiarNumeroNotificacion reads NumeroNotificaciones
    /// and needs the new value already stored; the default of 0 gives an empty badge text.
    /// </summary>
    public static BindableProperty NumeroNotificacionesProperty = BindableProperty.Create(nameof(NumeroNotificaciones), typeof(int), typeof(PaginaPrincipalVista), 0, propertyChanged: OnNumeroNotificacionesPropertyChanged);
    public int NumeroNotificaciones
    {
        get => (int)GetValue(NumeroNotificacionesProperty);
        set => SetValue(NumeroNotificacionesProperty, value);
    }
    public bool OTsPendientesDeSincronizar
    {
        get => (bool)GetValue(OTsPendientesDeSincronizarProperty);
        set => SetValue(OTsPendientesDeSincronizarProperty, value);
    }
    public bool MostrarToolbarItemQR
    {
        get => (bool)GetValue(MostrarToolbarItemQRProperty);
        set => SetValue(MostrarToolbarItemQRProperty, value);
    }
    public PaginaPrincipalVista()
    {
        InitializeComponent();
        // Each property binds to a path of the same name on the page's binding context, so changes
        // there drive the toolbar through the callbacks below.
        SetBinding(OTsPendientesDeSincronizarProperty, nameof(OTsPendientesDeSincronizar));
        SetBinding(NumeroNotificacionesProperty, nameof(NumeroNotificaciones));
        SetBinding(MostrarToolbarItemQRProperty, nameof(MostrarToolbarItemQR));
    }
    static void OnOTsPendientesDeSincronizarPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is PaginaPrincipalVista paginaPrincipalVista)
            paginaPrincipalVista.AnadirToolbarItemSincronizarOTs((bool)newValue);
    }
    static void OnMostrarToolbarItemQRPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is PaginaPrincipalVista paginaPrincipalVista)
            paginaPrincipalVista.AnadirToolbarItemLeerQr((bool)newValue);
    }
    static void OnNumeroNotificacionesPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is PaginaPrincipalVista paginaPrincipalVista)
            paginaPrincipalVista.CambiarNumeroNotificacion();
    }
    /// <summary>
    /// Builds a fresh item but adds it only when the toolbar is empty; otherwise it copies just the
    /// chosen icon onto the item at index 0. That relies on the sync button being first, as
    /// OnAppearing adds it right after clearing.
    /// </summary>
    void AnadirToolbarItemSincronizarOTs(bool mostrarPendienteSincronizar)
    {
        ToolbarItem toolbarItemSincronizarOTs = new ToolbarItem() { Priority = 2, Order = ToolbarItemOrder.Primary };
        toolbarItemSincronizarOTs.IconImageSource = mostrarPendienteSincronizar ? "icono_refrescar_alerta_blanco" : "icono_refrescar_blanco";
        toolbarItemSincronizarOTs.SetBinding(MenuItem.CommandProperty, nameof(PaginaPrincipalModeloVista.CommandActualizarDatosApp));
        if (ToolbarItems.Count < 1)
            ToolbarItems.Add(toolbarItemSincronizarOTs);
        else
            ToolbarItems[0].IconImageSource = toolbarItemSincronizarOTs.IconImageSource;
    }
    void AnadirToolbarItemNotificaciones()
    {
        // The notifications button exists only when a OneSignal app id is set; without it
        // CambiarNumeroNotificacion finds no item and shows no badge.
        if (Ajustes.IdAppOneSignal != null)
        {
            ToolbarItem toolbarItemNotificaciones = new ToolbarItem() { StyleId = "Notificaciones", Priority = 1, Order = ToolbarItemOrder.Primary };
            toolbarItemNotificaciones.IconImageSource = "icono_notificaciones";
            toolbarItemNotificaciones.SetBinding(MenuItem.CommandProperty, nameof(PaginaPrincipalModeloVista.CommandNotificaciones));
            ToolbarItems.Add(toolbarItemNotificaciones);
        }
    }
    public void AnadirToolbarMenu()
    {
        // The check on the Menu StyleId keeps repeated calls from adding a second menu button.
        if (!ToolbarItems.Any(toolbarItem => toolbarItem.StyleId == "Menu"))
        {
            // Walks up the parent chain to the nearest FlyoutPage; if there is none, the loop ends
            // at null and no menu button is added.
            Element elemento = Parent;
            while (elemento != null && elemento is not FlyoutPage)
                elemento = elemento.Parent;
            FlyoutPage paginaBaseVista = elemento as FlyoutPage;
            if (paginaBaseVista != null)
                ToolbarItems.Add(new ToolbarItem()
                {
                    StyleId = "Menu",
                    IconImageSource = "icono_menu",
                    Order = ToolbarItemOrder.Primary,
                    Command = new Command(() =>
                    {
                        // Each tap flips the flyout between open and closed.
                        paginaBaseVista.IsPresented = !paginaBaseVista.IsPresented;
                    }),
                    Priority = 0
                });
        }
    }
    void AnadirToolbarItemLeerQr(bool mostrarBotonQr)
    {
        // Adds the shared button only when it is requested and not already in the toolbar.
        if (mostrarBotonQr && !ToolbarItems.Contains(botonLeerQr))
        {
            botonLeerQr.SetBinding(MenuItem.CommandProperty, nameof(PaginaPrincipalModeloVista.CommandLeerQR));
            ToolbarItems.Add(botonLeerQr);
        }
        else if (ToolbarItems.Contains(botonLeerQr))
            ToolbarItems.Remove(botonLeerQr);
    }
    void CambiarNumeroNotificacion()
    {
        // The badge goes on the notifications button, found by its StyleId; without it nothing is
        // shown. A zero count gives an empty badge text rather than "0".
        ToolbarItem toolbarItemNotificaciones = ToolbarItems.FirstOrDefault(toolbarItem => toolbarItem.StyleId == "Notificaciones");
        if (toolbarItemNotificaciones == null)
            return;
        if(UtilidadesSeguridad.UsuarioTieneTokenFuncionalidad(Constantes.TOKEN_FUNCIONALIDAD_LECTURA_QR_OBJETOS_AVANZADA))
            ToolbarItemBadgeService.Instance.SetBadge(this, toolbarItemNotificaciones, NumeroNotificaciones == 0 ? string.Empty : NumeroNotificaciones.ToString(), Colors.Red, Colors.White);
        else
            ToolbarItemBadgeService.Instance.SetBadge(this, toolbarItemNotificaciones, NumeroNotificaciones == 0 ? string.Empty : NumeroNotificaciones.ToString(), Colors.Red, Colors.White);
    }
    protected override void OnAppearing()
    {
        base.OnAppearing();
        // The rebuild is queued on the main thread and not awaited, so RecargarMenuLateral below
        // starts without waiting for it to finish.
        MainThread.InvokeOnMainThreadAsync(() =>
        {
            // Clearing first stops items piling up across appearances. The order that follows
            // matters: the sync item must land at index 0, and the badge can only be set once the
            // notifications item exists.
            ToolbarItems.Clear();
            AnadirToolbarItemSincronizarOTs(OTsPendientesDeSincronizar);
            AnadirToolbarItemNotificaciones();
            AnadirToolbarMenu();
            AnadirToolbarItemLeerQr(MostrarToolbarItemQR);
            CambiarNumeroNotificacion();
        });
        UtilidadesPresentacion.RecargarMenuLateral();
    }
}
