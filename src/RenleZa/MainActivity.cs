using Android.App;
using Android.Content.PM;
using AndroidX.AppCompat.App;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using AndroidX.AppCompat.App;
using Java.Util;
using Controls.UserDialogs.Maui;
using System;

namespace RenleZa
{
    /// <summary>
    /// Launcher activity with the splash theme. The listed configuration changes are handled in
    /// place instead of recreating the activity.
    /// </summary>
    [Activity(Theme = "@style/MainTheme.Splash", MainLauncher = true, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.UiMode | ConfigChanges.ScreenLayout | ConfigChanges.SmallestScreenSize | ConfigChanges.Density)]
    public class MainActivity : MauiAppCompatActivity
    {
        /// <summary>
        /// Set in OnCreate. It is null until the first activity instance is created, and afterwards
        /// points at the most recently created instance.
        /// </summary>
        public static Activity CurrentActivity { get; private set; }

        protected override void OnCreate(Bundle? savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            CurrentActivity = this;
            // The app theme replaces the splash theme after base.OnCreate has run.
            SetTheme(Resource.Style.MainTheme_AppBarTextStyle);
            AlertConfig.DefaultPositiveButtonTextColor = Colors.Blue;
            // Forces light mode for AppCompat components regardless of the system night setting.
            AppCompatDelegate.DefaultNightMode = AppCompatDelegate.ModeNightNo;

            var uiModeManager = (Android.App.UiModeManager)GetSystemService(Android.Content.Context.UiModeService);
            // On API 34 and above, the per-app night mode is also set through UiModeManager. The
            // null check covers the service being unavailable.
            if (OperatingSystem.IsAndroidVersionAtLeast(34) && uiModeManager != null)
            {
                uiModeManager.SetApplicationNightMode((int)UiNightMode.No);
            }
        }
        
        public static Activity GetCurrentActivity()
        {
            return CurrentActivity;
        }
    }
}
