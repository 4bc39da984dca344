/*
 * Signs a user in with email and password, then asks the API for the user's couple to pick the
 * next route. The user goes to couple onboarding when no couple exists, and to home otherwise. The
 * form fades in each time the page appears, and any failure during sign-in is shown in the error
 * label.
 */
using NorveRia.App.Services;
using NorveRia.App.Theme;

namespace NorveRia.App.Pages;

public class LoginPage : ContentPage
{
    private readonly NorveRiaApiClient _api;
    private readonly SessionService _session;
    private readonly Entry _email;
    private readonly Entry _password;
    private readonly Label _status;
    private readonly VerticalStackLayout _root;

    public LoginPage(NorveRiaApiClient api, SessionService session)
    {
        _api = api;
        _session = session;
        Title = "NorveRia";
        BackgroundColor = NorveRiaTheme.Cream;
        // Hides the shell navigation bar for this page.
        Shell.SetNavBarIsVisible(this, false);

        _email = NorveRiaTheme.Field("you@email.com", Keyboard.Email);
        _password = NorveRiaTheme.Field("Password", isPassword: true);
        _status = NorveRiaTheme.ErrorLabel();

        var login = NorveRiaTheme.PrimaryButton("Sign in");
        login.Clicked += OnLogin;

        var register = NorveRiaTheme.GhostButton("Create account");
        register.Clicked += async (_, _) => await Shell.Current.GoToAsync("register");

        _root = new VerticalStackLayout
        {
            Spacing = 16,
            VerticalOptions = LayoutOptions.Center,
            Children =
            {
                NorveRiaTheme.BrandMarkAccent(44),
                NorveRiaTheme.Body("Wishlists for two. Capture quietly, gift thoughtfully.", 15),
                new BoxView { HeightRequest = 10, Color = Colors.Transparent },
                NorveRiaTheme.FieldBlock("Email", _email),
                NorveRiaTheme.FieldBlock("Password", _password),
                login,
                register,
                _status
            }
        };

        Content = new ScrollView
        {
            Content = new Grid { Padding = new Thickness(24, 32), Children = { _root } }
        };
    }

    /// <summary>
    /// This is async void because it overrides a void method; the fade runs on every appearance,
    /// not just the first.
    /// </summary>
    protected override async void OnAppearing()
    {
        base.OnAppearing();
        await NorveRiaTheme.FadeInAsync(_root);
    }

    /// <summary>
    /// Handles the sign-in button, and any exception from the API calls or navigation is caught
    /// here and shown in the label.
    /// </summary>
    private async void OnLogin(object? sender, EventArgs e)
    {
        try
        {
            NorveRiaTheme.ShowError(_status, null);
            // Email is trimmed but the password is not, so spaces typed around a password are sent
            // as part of it; null entries become empty strings.
            await _api.LoginAsync(_email.Text?.Trim() ?? "", _password.Text ?? "");
            var couple = await _api.GetMyCoupleAsync();
            // A null couple means the account has none yet, so the user is routed to onboarding
            // instead of home.
            await Shell.Current.GoToAsync(couple is null ? "couple" : "home");
        }
        catch (Exception ex)
        {
            NorveRiaTheme.ShowError(_status, ex.Message);
        }
    }
}
