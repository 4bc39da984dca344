/*
 * Shows the user's wishlists as tappable cards and lets them add a new one by name. The
 * constructor builds the layout once. Reload fills the list each time the page appears and after a
 * successful create. Both the header button and the empty view's button call CreateWishlistAsync,
 * and a tapped card navigates to the wishlist route with that item's Id. API failures show as
 * alerts instead of escaping as exceptions.
 */
using NorveRia.App.Services;
using NorveRia.App.Theme;
using NorveRia.Contracts.Wishlists;

namespace NorveRia.App.Pages;

public class WishlistsPage : ContentPage
{
    private readonly NorveRiaApiClient _api;
    private readonly CollectionView _list = new();

    public WishlistsPage(NorveRiaApiClient api)
    {
        _api = api;
        Title = "Wishlists";
        BackgroundColor = NorveRiaTheme.Cream;

        // The empty view shows whenever ItemsSource is null or empty, so this prompt is also
        // visible until the first load finishes.
        _list.EmptyView = NorveRiaTheme.EmptyState("No wishlists yet", "Create one for birthdays, holidays, or everyday wants.", "New wishlist", async (_, _) => await CreateWishlistAsync());
        _list.ItemTemplate = new DataTemplate(() =>
        {
            var title = new Label { FontFamily = "OutfitSemiBold", FontSize = 16, TextColor = NorveRiaTheme.Ink };
            title.SetBinding(Label.TextProperty, nameof(WishlistDto.Title));
            var sub = NorveRiaTheme.Caption("Tap to open");
            var cardStack = new VerticalStackLayout { Spacing = 4, Children = { title, sub } };
            var border = new Border
            {
                Stroke = NorveRiaTheme.Line,
                StrokeThickness = 1,
                BackgroundColor = NorveRiaTheme.Surface,
                Padding = new Thickness(16),
                Margin = new Thickness(0, 0, 0, 10),
                StrokeShape = new Microsoft.Maui.Controls.Shapes.RoundRectangle { CornerRadius = 14 },
                Content = cardStack
            };
            var tap = new TapGestureRecognizer();
            tap.Tapped += async (_, e) =>
            {
                if (e.Parameter is WishlistDto w)
                    await Shell.Current.GoToAsync($"wishlist?id={w.Id}");
            };
            // Binding to "." passes the card's whole WishlistDto as the tap parameter, which the
            // handler above pattern-matches to read its Id.
            tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
            border.GestureRecognizers.Add(tap);
            return border;
        });

        var newButton = NorveRiaTheme.PrimaryButton("New wishlist");
        newButton.Clicked += async (_, _) => await CreateWishlistAsync();

        Content = new Grid
        {
            Padding = 24,
            RowDefinitions = new RowDefinitionCollection(new RowDefinition(GridLength.Auto), new RowDefinition(GridLength.Star)),
            RowSpacing = 16,
            Children =
            {
                new VerticalStackLayout
                {
                    Spacing = 16,
                    Children =
                    {
                        NorveRiaTheme.PageTitle("Wishlists"),
                        NorveRiaTheme.Body("Lists you share as a couple.", 15),
                        newButton
                    }
                }.WithRow(0),
                _list.WithRow(1)
            }
        };
    }

    /// <summary>
    /// The method is async void because it overrides OnAppearing; Reload catches its own
    /// exceptions, so none escape from here.
    /// </summary>
    protected override async void OnAppearing()
    {
        base.OnAppearing();
        await Reload();
    }

    private async Task CreateWishlistAsync()
    {
        var title = await DisplayPromptAsync("Wishlist", "Give it a name");
        // A cancelled prompt returns null, and a blank name is also rejected, so nothing is sent.
        if (string.IsNullOrWhiteSpace(title))
            return;
        // On failure the method returns after the alert and skips the reload, so the list stays as
        // it was.
        try { await _api.CreateWishlistAsync(title); }
        catch (Exception ex) { await DisplayAlert("Couldn’t create wishlist", ex.Message, "OK"); return; }
        await Reload();
    }

    private async Task Reload()
    {
        try { _list.ItemsSource = await _api.GetWishlistsAsync(); }
        catch (Exception ex) { await DisplayAlert("Couldn’t load wishlists", ex.Message, "OK"); }
    }
}
