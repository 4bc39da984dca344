/*
 * The Android launcher activity hosts the app. The listed configuration changes are handled in
 * place rather than restarting the activity.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;

namespace NorveRia.App;

[Activity(Theme = "@style/Maui.SplashTheme", MainLauncher = true, LaunchMode = LaunchMode.SingleTop, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.UiMode | ConfigChanges.ScreenLayout | ConfigChanges.SmallestScreenSize | ConfigChanges.Density)]
public class MainActivity : MauiAppCompatActivity
{
}
