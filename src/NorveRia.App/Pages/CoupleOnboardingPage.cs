/*
 * Lets a signed-in user either create a couple space under a display name or join an existing one
 * with an invite code, then moves the shell to the home route. Both buttons call the API client
 * and share one status label. That label shows the new invite code in the muted colour, or any
 * exception message in the danger colour.
 */
using NorveRia.App.Services;
using NorveRia.App.Theme;

namespace NorveRia.App.Pages;

public class CoupleOnboardingPage : ContentPage
{
    private readonly NorveRiaApiClient _api;
    private readonly Entry _displayName;
    private readonly Entry _inviteCode;
    private readonly Label _status;

    public CoupleOnboardingPage(NorveRiaApiClient api)
    {
        _api = api;
        Title = "Your couple";
        BackgroundColor = NorveRiaTheme.Cream;
        _displayName = NorveRiaTheme.Field("e.g. Alex and Jordan");
        _inviteCode = NorveRiaTheme.Field("Invite code");
        // Both handlers write to this label, and its colour is set on each write because an
        // earlier failure can leave it in the danger colour.
        _status = new Label
        {
            FontFamily = "Outfit",
            FontSize = 14,
            TextColor = NorveRiaTheme.Muted
        };

        var create = NorveRiaTheme.PrimaryButton("Create couple");
        create.Clicked += async (_, _) =>
        {
            try
            {
                // The "Us" fallback applies only when Text is null; an entry of "  " trims to an
                // empty string and is sent as is.
                var couple = await _api.CreateCoupleAsync(_displayName.Text?.Trim() ?? "Us");
                // Resets the colour to muted, since a failed attempt before this one may have left
                // it as Danger.
                _status.TextColor = NorveRiaTheme.Muted;
                _status.Text = $"Invite code: {couple.InviteCode}";
                await Shell.Current.GoToAsync("home");
            }
            catch (Exception ex)
            {
                // Any exception, whether from the API request or from navigation, ends up here and
                // its message is shown.
                _status.TextColor = NorveRiaTheme.Danger;
                _status.Text = ex.Message;
            }
        };

        var join = NorveRiaTheme.SecondaryButton("Join with code");
        join.Clicked += async (_, _) =>
        {
            try
            {
                // A null entry sends an empty code; the response is not read, so success means
                // only that the call did not throw.
                await _api.JoinCoupleAsync(_inviteCode.Text?.Trim() ?? "");
                await Shell.Current.GoToAsync("home");
            }
            catch (Exception ex)
            {
                _status.TextColor = NorveRiaTheme.Danger;
                _status.Text = ex.Message;
            }
        };

        Content = new ScrollView
        {
            Content = new VerticalStackLayout
            {
                Padding = new Thickness(24),
                Spacing = 16,
                Children =
                {
                    NorveRiaTheme.PageTitle("Start together"),
                    NorveRiaTheme.Body("Create a couple space or join with an invite from your partner."),
                    NorveRiaTheme.SectionTitle("Create"),
                    NorveRiaTheme.FieldBlock("Display name", _displayName),
                    create,
                    NorveRiaTheme.Hairline(),
                    NorveRiaTheme.SectionTitle("Join"),
                    NorveRiaTheme.FieldBlock("Invite code", _inviteCode),
                    join,
                    _status
                }
            }
        };
    }
}
