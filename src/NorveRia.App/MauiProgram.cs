/*
 * Builds the app host. It registers the fonts under the alias names the theme refers to, then a
 * session service, a typed HTTP client for the API, the shell and every page. It then passes the
 * built service provider to ServiceHelper so route factories can resolve pages later.
 */
using Microsoft.Maui.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.DependencyInjection;
using NorveRia.App.Pages;
using NorveRia.App.Services;

namespace NorveRia.App;

public static class MauiProgram
{
    public static MauiApp CreateMauiApp()
    {
        var builder = MauiApp.CreateBuilder();
        builder
            .UseMauiApp<App>()
            .ConfigureFonts(fonts =>
            {
                fonts.AddFont("Outfit-Regular.ttf", "Outfit");
                fonts.AddFont("Outfit-Medium.ttf", "OutfitMedium");
                fonts.AddFont("Outfit-SemiBold.ttf", "OutfitSemiBold");
                fonts.AddFont("Fraunces-Bold.ttf", "Fraunces");
                fonts.AddFont("OpenSans-Regular.ttf", "OpenSansRegular");
                fonts.AddFont("OpenSans-Semibold.ttf", "OpenSansSemibold");
            });

        // A singleton, so every page that depends on it shares one session.
        builder.Services.AddSingleton<SessionService>();
        builder.Services.AddHttpClient<NorveRiaApiClient>(client =>
        {
            // A set environment variable overrides the default address, and a value that is not a
            // valid absolute URI makes new Uri throw when the client is configured.
            var baseUrl = Environment.GetEnvironmentVariable("NORVERIA_API_URL") ?? "https://wishlist-api.example";
            client.BaseAddress = new Uri(baseUrl);
            client.Timeout = TimeSpan.FromSeconds(60);
        });

        // The shell is a singleton because App keeps one instance. The pages are transient, so
        // each navigation to a route gets a fresh page.
        builder.Services.AddSingleton<AppShell>();
        builder.Services.AddTransient<LoginPage>();
        builder.Services.AddTransient<RegisterPage>();
        builder.Services.AddTransient<CoupleOnboardingPage>();
        builder.Services.AddTransient<HomePage>();
        builder.Services.AddTransient<WishlistsPage>();
        builder.Services.AddTransient<WishlistDetailPage>();
        builder.Services.AddTransient<ItemDetailPage>();
        builder.Services.AddTransient<StorePickerPage>();
        builder.Services.AddTransient<WebViewCapturePage>();

        var app = builder.Build();
        // This must run before any route is used, since DiRouteFactory's parameterless overload
        // reads ServiceHelper.Services.
        ServiceHelper.Initialize(app.Services);
        return app;
    }
}
