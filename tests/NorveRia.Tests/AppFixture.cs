using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using NorveRia.App;
using NorveRia.App.Services;
using Xunit;

namespace NorveRia.Tests;

/// <summary>
/// The API stand-in on a free loopback port and the one app of this test run, pointed at it.
/// </summary>
public sealed class AppFixture : IAsyncLifetime
{
    private WebApplication _api = null!;
    public IServiceProvider Services { get; private set; } = null!;
    public NorveRiaApiClient Api => Services.GetRequiredService<NorveRiaApiClient>();

    public async Task InitializeAsync()
    {
        _api = NorveRiaApi.Build(["--urls", "http://127.0.0.1:0"]);
        await _api.StartAsync();
        Environment.SetEnvironmentVariable("NORVERIA_API_URL", _api.Urls.First());
        Services = MauiProgram.CreateMauiApp().Services;
    }

    public async Task DisposeAsync() => await _api.StopAsync();

    public static string NewEmail() => $"{Guid.NewGuid():N}@test.example";

    /// <summary>Registers a new user, who is then the signed-in one.</summary>
    public async Task<string> NewUserAsync(string? couple = null)
    {
        var email = NewEmail();
        await Api.RegisterAsync(email, "secret", "Tester");
        if (couple is not null) await Api.CreateCoupleAsync(couple);
        return email;
    }
}

[CollectionDefinition(nameof(AppCollection))]
public sealed class AppCollection : ICollectionFixture<AppFixture>;
