/*
 * UI tests that drive the app's pages through the shared fixture: each test signs in or builds
 * data through the API, then taps and types on the rendered screen text and expects a given page
 * type to show given text or alert. All tests run against one fixture, so each starts from its own
 * sign-in or home step and uses fresh users and unique names instead of relying on state left by
 * another test. Failing server calls are checked through the exact status text the pages show.
 */
using Microsoft.Extensions.DependencyInjection;
using NorveRia.App.Pages;
using NorveRia.App.Services;
using Xunit;

namespace NorveRia.Tests;

/// <summary>
/// xUnit gives every test in this collection the same AppFixture instance and runs them one after
/// another rather than in parallel, which the shared phone and Shell state depend on.
/// </summary>
[Collection(nameof(AppCollection))]
public class ScreenTests(AppFixture app)
{
    /// <summary>
    /// Appends the first 8 hex digits of a hyphen-free Guid, e.g. "Lamp 3f2a9c1b", so names stay
    /// distinct on a shared backend and a Contains check can only match this test's data.
    /// </summary>
    private static string Unique(string name) => $"{name} {Guid.NewGuid().ToString("N")[..8]}";

    [Fact]
    public async Task AppOpensOnSignInAndShowsARefusedSignIn()
    {
        Assert.IsType<LoginPage>(app.FirstPage);
        // The sign-in screen renders each control as a numbered line, with field placeholders
        // followed by their typed text.
        Assert.Contains("[1] you@email.com: ", app.FirstScreen);
        Assert.Contains("[2] Password: ", app.FirstScreen);
        Assert.Contains("[3] <Sign in>", app.FirstScreen);
        Assert.Contains("[4] <Create account>", app.FirstScreen);

        var email = await app.NewUserAsync();
        await app.SignInPageAsync();
        app.Type("you@email.com", email);
        app.Type("Password", "wrong");
        app.Tap("<Sign in>");

        // A wrong password keeps the user on the sign-in page, which shows the HTTP status text.
        app.Until<LoginPage>("401 (Unauthorized)");
    }

    [Fact]
    public async Task SignInGoesHomeWithACoupleAndToOnboardingWithout()
    {
        // The trailing space in "Pair " matches the prefix before Unique's random suffix.
        var paired = await app.NewUserAsync(Unique("Pair"));
        var solo = await app.NewUserAsync();

        await app.SignInAsync(paired);
        app.Until<HomePage>("Pair ");
        // The same sign-in page, now for another user: the first user's token must not be sent.
        await app.SignInAsync(solo);
        app.Until<CoupleOnboardingPage>();
    }

    [Fact]
    public async Task CreateAccountGoesToOnboardingAndATakenEmailShowsTheError()
    {
        // A fresh address lets the first registration succeed, so the identical second one can
        // only fail on the taken email.
        var email = $"{Guid.NewGuid():N}@test.example";
        async Task RegisterAsync()
        {
            await app.SignInPageAsync();
            app.Tap("<Create account>");
            app.Until<RegisterPage>();
            app.Type("Your name", "Ana");
            app.Type("you@email.com", email);
            app.Type("Password", "secret");
            app.Tap("<Create account>");
        }

        await RegisterAsync();
        app.Until<CoupleOnboardingPage>();
        await RegisterAsync();
        app.Until<RegisterPage>("409 (Conflict)");
    }

    [Fact]
    public async Task CreatingAndJoiningACoupleLeadHomeWithTheInviteCode()
    {
        var name = Unique("Ana and Bo");
        await app.SignInAsync(await app.NewUserAsync());
        app.Until<CoupleOnboardingPage>();
        app.Type("e.g. Alex and Jordan", name);
        app.Tap("<Create couple>");
        app.Until<HomePage>(name);
        // The couple is read from the phone's own SessionService, because the invite code is
        // generated at creation and cannot be known beforehand; Couple is expected to be set once
        // HomePage has shown.
        var code = app.Phone.Services.GetRequiredService<SessionService>().Couple!.InviteCode;
        app.Until<HomePage>($"Invite code: {code}");

        await app.SignInAsync(await app.NewUserAsync());
        app.Until<CoupleOnboardingPage>();
        // An unknown code keeps the user on onboarding with a 404 before the real code is tried.
        app.Type("Invite code", "NO-SUCH-CODE");
        app.Tap("<Join with code>");
        app.Until<CoupleOnboardingPage>("404 (Not Found)");
        app.Type("Invite code", code);
        app.Tap("<Join with code>");
        // The joining user must see the same couple name and invite code as its creator.
        app.Until<HomePage>(name, code);
    }

    [Fact]
    public async Task HomeOpensWishlistsAndStores()
    {
        await app.HomeAsync();
        app.Tap("<Wishlists>");
        app.Until<WishlistsPage>();
        await app.Phone.Back();
        app.Until<HomePage>();
        app.Tap("<Stores>");
        app.Until<StorePickerPage>();
    }

    [Fact]
    public async Task NewWishlistNeedsANameAndItsRowOpensIt()
    {
        await app.HomeAsync();
        app.Tap("<Wishlists>");
        app.Until<WishlistsPage>("No wishlists yet");
        app.Tap("<New wishlist>");
        // The whitespace-only name goes through the same prompt; Assert.Single below then proves
        // it created no wishlist.
        app.Answer("   ");
        app.Tap("<New wishlist>");
        app.Answer("Birthday");

        app.Until<WishlistsPage>("Birthday | Tap to open");
        var wishlist = Assert.Single(await app.Api.GetWishlistsAsync());
        app.Tap("Birthday");
        app.Until<WishlistDetailPage>();
        // Page query properties are strings, so the Guid is compared in its default ToString form.
        Assert.Equal(wishlist.Id.ToString(), ((WishlistDetailPage)app.Phone.Page).WishlistId);

        // With no couple yet, the API refuses both loading and creating wishlists.
        await app.SignInAsync(await app.NewUserAsync());
        app.Until<CoupleOnboardingPage>();
        // Navigating by route reaches the page directly for a user who has no couple.
        await Shell.Current.GoToAsync("wishlists");
        // The alert text is the page's prefix followed by the HttpRequestException message from a
        // non-success status.
        app.UntilAlert("Couldn’t load wishlists: Response status code does not indicate success: 409 (Conflict).");
        app.Tap("<New wishlist>");
        app.Answer("Holidays");
        app.UntilAlert("Couldn’t create wishlist: Response status code does not indicate success: 409 (Conflict).");
    }

    [Fact]
    public async Task WishlistShowsReservationsAndOpensItemsAndStores()
    {
        await app.HomeAsync();
        // Data is made through the API so the UI steps only have to read it.
        var wishlist = await app.Api.CreateWishlistAsync("Seven");
        var lamp = await app.CaptureAsync(wishlist.Id, 1, 50m, Unique("Lamp"));
        await app.CaptureAsync(wishlist.Id, 1, 20m, Unique("Mug"));
        // Reserving the lamp makes its row show "Reserved" while the mug stays "| Available".
        await app.Api.ReserveAsync(lamp.WishlistItemId);

        app.Tap("<Wishlists>");
        app.Until<WishlistsPage>("Seven");
        app.Tap("Seven");
        app.Until<WishlistDetailPage>("Reserved", "Mug ", "| Available");
        app.Tap("Lamp ");
        app.Until<ItemDetailPage>();
        var item = (ItemDetailPage)app.Phone.Page;
        // All three query values the page received are compared at once as a tuple.
        Assert.Equal((lamp.WishlistItemId.ToString(), wishlist.Id.ToString(), lamp.ProductId.ToString()), (item.ItemId, item.WishlistId, item.ProductId));

        await app.Phone.Back();
        app.Until<WishlistDetailPage>();
        app.Tap("<Add from store>");
        app.Until<StorePickerPage>("NorveRia Demo Store");
        Assert.Equal(wishlist.Id.ToString(), ((StorePickerPage)app.Phone.Page).WishlistId);

        // A random id matches no wishlist, so loading its items fails with 404.
        await Shell.Current.GoToAsync($"wishlist?id={Guid.NewGuid()}");
        app.UntilAlert("Couldn’t load items: Response status code does not indicate success: 404 (Not Found).");
    }

    [Fact]
    public async Task StorePickerListsStoresAndMakesAWishlistWhenThereIsNone()
    {
        await app.HomeAsync();
        app.Tap("<Stores>");

        // Opening stores with no wishlist makes one named "My wishlist" and passes its id to the
        // picker.
        app.Until<StorePickerPage>("NorveRia Demo Store | demo.norveria.local", "Casa Aurora", "Loja Lumen");
        var created = Assert.Single(await app.Api.GetWishlistsAsync());
        Assert.Equal("My wishlist", created.Title);
        Assert.Equal(created.Id.ToString(), ((StorePickerPage)app.Phone.Page).WishlistId);

        await app.SignInAsync(await app.NewUserAsync());
        app.Until<CoupleOnboardingPage>();
        await Shell.Current.GoToAsync("stores");
        // A user without a couple cannot load stores and gets 409.
        app.UntilAlert("Couldn’t load stores: Response status code does not indicate success: 409 (Conflict).");
    }

    [Fact]
    public async Task CapturingTheDemoStoreAddsItsProductToTheWishlist()
    {
        await app.HomeAsync();
        app.Tap("<Stores>");
        app.Until<StorePickerPage>("NorveRia Demo Store");
        app.Tap("NorveRia Demo Store");
        // The demo store opens a built-in page whose product data the "<+>" tap captures.
        app.Until<WebViewCapturePage>("web: (built-in page)");
        app.Tap("<+>");

        app.UntilAlert("Added: Product captured (JsonLd)");
        app.Until<WishlistDetailPage>("Demo Headphones | Available");
        var item = Assert.Single(await app.Api.GetItemsAsync((await app.Api.GetWishlistsAsync())[0].Id));
        var offer = Assert.Single(await app.Api.GetOffersAsync(item.ProductId!.Value));
        // The captured offer keeps the price and currency of the demo product.
        Assert.Equal((249.90m, "BRL"), (offer.CurrentPrice, offer.Currency));
    }

    [Fact]
    public async Task ItemShowsTheBestOfferReservesOnceAndSetsAnAlert()
    {
        await app.HomeAsync();
        var wishlist = await app.Api.CreateWishlistAsync("Ten");
        var kettle = Unique("Kettle");
        // The same product name is captured twice at 120 and 95, giving one item with two offers,
        // of which 95 is expected as the best.
        await app.CaptureAsync(wishlist.Id, 1, 120m, kettle);
        await app.CaptureAsync(wishlist.Id, 2, 95m, kettle);

        app.Tap("<Wishlists>");
        app.Until<WishlistsPage>("Ten");
        app.Tap("Ten");
        app.Until<WishlistDetailPage>(kettle);
        app.Tap(kettle);
        app.Until<ItemDetailPage>("Best: 95 BRL at Loja Lumen", "Casa Aurora");

        app.Tap("<Reserve as gift>");
        app.UntilAlert("Reserved: Reserved");
        // A second reservation of the same item is refused with 409.
        app.Tap("<Reserve as gift>");
        app.UntilAlert("Couldn’t reserve: Response status code does not indicate success: 409 (Conflict).");
        app.Tap("<Alert below R$ 100>");
        app.UntilAlert("Alert set: We’ll watch for prices under R$ 100.");

        // A random product id has no offers, so loading them fails with 404.
        await Shell.Current.GoToAsync($"item?productId={Guid.NewGuid()}");
        app.UntilAlert("Couldn’t load offers: Response status code does not indicate success: 404 (Not Found).");
    }
}
