/*
 * Sets up navigation: the login page is the shell's only root item, and every other page is a
 * named route whose page comes from the dependency container. DiRouteFactory resolves TPage from
 * the container whenever its route is navigated to, so each page receives its constructor
 * dependencies instead of being built with new.
 */
using Microsoft.Extensions.DependencyInjection;
using NorveRia.App.Pages;

namespace NorveRia.App;

public partial class AppShell : Shell
{
    public AppShell(LoginPage loginPage)
    {
        InitializeComponent();
        Items.Add(new ShellContent { Title = "Login", Route = "login", Content = loginPage });

        Routing.RegisterRoute("register", new DiRouteFactory<RegisterPage>());
        Routing.RegisterRoute("couple", new DiRouteFactory<CoupleOnboardingPage>());
        Routing.RegisterRoute("home", new DiRouteFactory<HomePage>());
        Routing.RegisterRoute("wishlists", new DiRouteFactory<WishlistsPage>());
        Routing.RegisterRoute("wishlist", new DiRouteFactory<WishlistDetailPage>());
        Routing.RegisterRoute("item", new DiRouteFactory<ItemDetailPage>());
        Routing.RegisterRoute("stores", new DiRouteFactory<StorePickerPage>());
        Routing.RegisterRoute("capture", new DiRouteFactory<WebViewCapturePage>());
    }
}

public sealed class DiRouteFactory<TPage> : RouteFactory where TPage : Element
{
    /// <summary>
    /// This overload goes through ServiceHelper, so it only works after ServiceHelper.Initialize
    /// has run during startup.
    /// </summary>
    public override Element? GetOrCreate() => ServiceHelper.Get<TPage>();

    public override Element? GetOrCreate(IServiceProvider services) =>
        services.GetRequiredService<TPage>();
}
