using Android.App;
using Android.Runtime;

namespace NorveRia.App;

/// <summary>
/// The Android application: MAUI builds the app from MauiProgram when Android starts it.
/// </summary>
[Application]
public class MainApplication : MauiApplication
{
    public MainApplication(IntPtr handle, JniHandleOwnership ownership)
        : base(handle, ownership)
    {
    }

    protected override MauiApp CreateMauiApp() => MauiProgram.CreateMauiApp();
}
