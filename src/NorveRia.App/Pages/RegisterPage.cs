/*
 * Creates an account from name, email and password, then sends the user to the couple onboarding
 * route; failures are shown in the error label instead.
 */
using NorveRia.App.Services;
using NorveRia.App.Theme;

namespace NorveRia.App.Pages;

public class RegisterPage : ContentPage
{
    private readonly NorveRiaApiClient _api;
    private readonly Entry _name;
    private readonly Entry _email;
    private readonly Entry _password;
    private readonly Label _status;

    public RegisterPage(NorveRiaApiClient api)
    {
        _api = api;
        Title = "Create account";
        BackgroundColor = NorveRiaTheme.Cream;
        _name = NorveRiaTheme.Field("Your name");
        _email = NorveRiaTheme.Field("you@email.com", Keyboard.Email);
        _password = NorveRiaTheme.Field("Password", isPassword: true);
        _status = NorveRiaTheme.ErrorLabel();

        var submit = NorveRiaTheme.PrimaryButton("Create account");
        submit.Clicked += OnRegister;

        Content = new ScrollView
        {
            Content = new VerticalStackLayout
            {
                Padding = new Thickness(24),
                Spacing = 16,
                Children =
                {
                    NorveRiaTheme.PageTitle("Join NorveRia"),
                    NorveRiaTheme.Body("One account. One couple. Shared wishes."),
                    NorveRiaTheme.FieldBlock("Name", _name),
                    NorveRiaTheme.FieldBlock("Email", _email),
                    NorveRiaTheme.FieldBlock("Password", _password),
                    submit,
                    _status
                }
            }
        };
    }

    /// <summary>
    /// Any exception, including one from navigation, is caught so this async void handler reports
    /// it in the label rather than leaving it unhandled.
    /// </summary>
    private async void OnRegister(object? sender, EventArgs e)
    {
        try
        {
            NorveRiaTheme.ShowError(_status, null);
            // Name and email are trimmed and the password is not; a null entry becomes an empty
            // string, so the API receives a value even for a field that was never touched.
            await _api.RegisterAsync(
                _email.Text?.Trim() ?? "",
                _password.Text ?? "",
                _name.Text?.Trim() ?? "");
            // Unlike sign-in, there is no couple lookup here, so a just-created account goes
            // straight to onboarding.
            await Shell.Current.GoToAsync("couple");
        }
        catch (Exception ex)
        {
            NorveRiaTheme.ShowError(_status, ex.Message);
        }
    }
}
