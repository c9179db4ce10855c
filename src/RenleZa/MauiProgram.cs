using CommunityToolkit.Maui;
using RenleZa.Nucleo.Componentes;
using RenleZa.Nucleo.Implementaciones;
using RenleZa.Presentacion.Controles;
using Microsoft.Extensions.Logging;
using ZXing.Net.Maui.Controls;
using Microsoft.Maui.LifecycleEvents;
using Microsoft.Maui.Platform;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Handlers;
using Microsoft.Maui.Controls;

#if ANDROID
using Android.Content;
using Microsoft.Maui.Controls.Platform;
using Microsoft.Maui.Controls.Compatibility.Platform.Android;
using AndroidX.AppCompat.Widget;
using Android.Graphics.Drawables;
using Android.Graphics;
#elif IOS
using RenleZa.Platforms.iOS;
#endif

namespace RenleZa;

public static class MauiProgram
{
	public static MauiApp CreateMauiApp()
	{
		var builder = MauiApp.CreateBuilder();
		builder
			.UseMauiApp<App>()
			.UseMauiCommunityToolkit()
#if ANDROID
            .UseMauiCommunityToolkitMediaElement()
#endif
            .ConfigureFonts(fonts =>
			{
				fonts.AddFont("OpenSans-Regular.ttf", "OpenSansRegular");
				fonts.AddFont("OpenSans-Semibold.ttf", "OpenSansSemibold");
			})
			.ConfigureLifecycleEvents(events =>
			{	
				#if ANDROID
				events.AddAndroid(android => android.OnResume((activity) => {
                    App.RegenerarToolbarItemsPaginaPrincipal();
                }));
				#endif
			})
			.ConfigureMauiHandlers(handlers =>
			{	
#if ANDROID
				handlers.AddHandler(typeof(EntryWithoutBorders), typeof(EntryWithoutBordersRender));
				handlers.AddHandler(typeof(CustomEntry), typeof(CustomEntryRender));
				handlers.AddHandler(typeof(EditorWithoutBorders), typeof(EditorWithoutBordersRender));
				handlers.AddHandler(typeof(PickerWithoutBorders), typeof(PickerWithoutBordersRenderer));
#endif
			});

#if ANDROID
		builder.Services.AddSingleton<IToolbarItemBadgeService, ToolbarItemBadgeServiceAndroid>();
		builder.Services.AddSingleton<IAlertaDialog, AlertaDialogAndroid>();
		builder.Services.AddSingleton<IUtilidadesPlataformas, UtilidadesPlataformasAndroid>();
#else
		builder.Services.AddSingleton<IToolbarItemBadgeService, ToolbarItemBadgeServiceComun>();
		builder.Services.AddSingleton<IUtilidadesPlataformas, UtilidadesPlataformasComun>();
#endif

		return builder.Build();
	}
}
