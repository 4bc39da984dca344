using NorveRia.App.Pages;
using Xunit;

namespace NorveRia.Tests;

[Collection(nameof(AppCollection))]
public class ScreenTests(AppFixture app)
{
    [Fact]
    public async Task AppOpensOnSignInAndShowsARefusedSignIn()
    {
        Assert.IsType<LoginPage>(app.FirstPage);
        Assert.Contains("[1] you@email.com: ", app.FirstScreen);
        Assert.Contains("[2] Password: ", app.FirstScreen);
        Assert.Contains("[3] <Sign in>", app.FirstScreen);
        Assert.Contains("[4] <Create account>", app.FirstScreen);

        var email = await app.NewUserAsync();
        await app.SignInPageAsync();
        app.Type("you@email.com", email);
        app.Type("Password", "wrong");
        app.Tap("<Sign in>");

        app.Until<LoginPage>("401 (Unauthorized)");
    }
}
