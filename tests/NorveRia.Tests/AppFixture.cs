using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using NorveRia.App.Pages;
using NorveRia.App.Services;
using NorveRia.Contracts.Products;
using NorveRia.Device;
using Xunit;
using Xunit.Sdk;

namespace NorveRia.Tests;

/// <summary>
/// The API stand-in on a free loopback port, and the one app of this test run on the phone
/// stand-in, pointed at it.
/// </summary>
public sealed class AppFixture : IAsyncLifetime
{
    private WebApplication _api = null!;
    public Phone Phone { get; private set; } = null!;
    public Page FirstPage { get; private set; } = null!;
    public string FirstScreen { get; private set; } = "";
    public NorveRiaApiClient Api => Phone.Services.GetRequiredService<NorveRiaApiClient>();

    public async Task InitializeAsync()
    {
        _api = NorveRiaApi.Build(["--urls", "http://127.0.0.1:0"]);
        await _api.StartAsync();
        Environment.SetEnvironmentVariable("NORVERIA_API_URL", _api.Urls.First());
        Phone = Phone.Start();
        FirstPage = Phone.Page;
        FirstScreen = Phone.Settle();
    }

    public async Task DisposeAsync() => await _api.StopAsync();

    /// <summary>Registers a new user, who is then the signed-in one.</summary>
    public async Task<string> NewUserAsync(string? couple = null)
    {
        var email = $"{Guid.NewGuid():N}@test.example";
        await Api.RegisterAsync(email, "secret", "Tester");
        if (couple is not null) await Api.CreateCoupleAsync(couple);
        return email;
    }

    public async Task<CaptureProductResponse> CaptureAsync(Guid wishlistId, int store, decimal price, string title)
    {
        var stores = await Api.GetStoresAsync();
        return await Api.CaptureAsync(new CaptureProductRequest(wishlistId, stores[store].Id, $"https://{stores[store].Domain}/p",
            title, "Brand", null, "", null, null, price, "BRL", null, "JsonLd"));
    }

    /// <summary>Back to the sign-in page, as after a fresh start.</summary>
    public async Task SignInPageAsync()
    {
        await Shell.Current.GoToAsync("//login");
        Until<LoginPage>();
    }

    public async Task SignInAsync(string email)
    {
        await SignInPageAsync();
        Type("you@email.com", email);
        Type("Password", "secret");
        Tap("<Sign in>");
    }

    /// <summary>A new user with a couple, signed in through the screen, on the home page.</summary>
    public async Task HomeAsync()
    {
        await SignInAsync(await NewUserAsync($"Couple {Guid.NewGuid():N}"));
        Until<HomePage>();
    }

    public void Type(string field, string text) => Phone.Type(Phone.Find(field), text);
    public void Tap(string text) => Phone.Tap(Phone.Find(text));

    public void Answer(string text)
    {
        Until(() => Phone.Prompt is not null, () => "No prompt opened.");
        Phone.Answer(text);
    }

    public void UntilAlert(string text) =>
        Until(() => Phone.Alerts.Contains(text), () => $"No alert \"{text}\" among: {string.Join("; ", Phone.Alerts)}");

    /// <summary>Waits for the current page to be a TPage and for the screen to show every given text.</summary>
    public string Until<TPage>(params string[] texts)
    {
        var screen = "";
        Until(() =>
        {
            try { screen = Phone.Render(); } catch (InvalidOperationException) { return false; }
            return Phone.Page is TPage && texts.All(screen.Contains);
        }, () => $"Expected {typeof(TPage).Name} showing {string.Join(", ", texts)}; got {Phone.Page.GetType().Name}:\n{screen}");
        return screen;
    }

    private static void Until(Func<bool> done, Func<string> failure)
    {
        for (var end = DateTime.UtcNow.AddSeconds(15); DateTime.UtcNow < end; Thread.Sleep(50))
            if (done()) return;
        throw new XunitException(failure());
    }
}

[CollectionDefinition(nameof(AppCollection))]
public sealed class AppCollection : ICollectionFixture<AppFixture>;
