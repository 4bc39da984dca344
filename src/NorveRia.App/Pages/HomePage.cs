using NorveRia.App.Services;
using NorveRia.App.Theme;

namespace NorveRia.App.Pages;

/// <summary>
/// The couple's start page: its name and the invite code a partner joins with, and the ways to the
/// wishlists and the stores.
/// </summary>
public class HomePage : ContentPage
{
    private readonly SessionService _session;
    private readonly Label _couple;
    private readonly Label _invite;

    public HomePage(SessionService session)
    {
        _session = session;
        Title = "Home";
        BackgroundColor = NorveRiaTheme.Cream;
        _couple = NorveRiaTheme.PageTitle("");
        _invite = NorveRiaTheme.Body("");

        var wishlists = NorveRiaTheme.PrimaryButton("Wishlists");
        wishlists.Clicked += async (_, _) => await Shell.Current.GoToAsync("wishlists");

        var stores = NorveRiaTheme.SecondaryButton("Stores");
        stores.Clicked += async (_, _) => await Shell.Current.GoToAsync("stores");

        Content = NorveRiaTheme.PageScroll(new VerticalStackLayout
        {
            Spacing = NorveRiaTheme.SpaceMd,
            Children = { _couple, _invite, wishlists, stores }
        });
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        _couple.Text = _session.Couple?.DisplayName ?? "";
        _invite.Text = $"Invite code: {_session.Couple?.InviteCode}";
    }
}
