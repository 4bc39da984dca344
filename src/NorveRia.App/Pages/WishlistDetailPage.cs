/*
 * Lists the items of the wishlist named by the id query key and reloads them from the API each
 * time the page appears. Tapping an item card navigates to the item route with that item's id,
 * this wishlist's id and its product id. The add button opens the stores route with the same
 * wishlist id.
 */
using NorveRia.App.Services;
using NorveRia.App.Theme;
using NorveRia.Contracts.Wishlists;

namespace NorveRia.App.Pages;

[QueryProperty(nameof(WishlistId), "id")]
public class WishlistDetailPage : ContentPage
{
    private readonly NorveRiaApiClient _api;
    private readonly SessionService _session;
    private readonly CollectionView _items;

    public string WishlistId { get; set; } = "";

    public WishlistDetailPage(NorveRiaApiClient api, SessionService session)
    {
        _api = api;
        _session = session;
        Title = "Items";
        BackgroundColor = NorveRiaTheme.Cream;

        _items = new CollectionView
        {
            EmptyView = NorveRiaTheme.EmptyState("Nothing here yet", "Browse a store and capture something you want."),
            ItemTemplate = new DataTemplate(() =>
            {
                var title = new Label { FontFamily = "OutfitSemiBold", FontSize = 16, TextColor = NorveRiaTheme.Ink };
                title.SetBinding(Label.TextProperty, "Title");
                var sub = new Label { FontFamily = "Outfit", FontSize = 13, TextColor = NorveRiaTheme.Subtle };
                sub.SetBinding(Label.TextProperty, "ReservationState");
                var tap = new TapGestureRecognizer();
                tap.Tapped += async (_, e) =>
                {
                    // The "." binding below makes the parameter the card's own item, and any other
                    // parameter is ignored.
                    if (e.Parameter is WishlistItemDto i)
                        await Shell.Current.GoToAsync($"item?id={i.Id}&wishlistId={WishlistId}&productId={i.ProductId}");
                };
                tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
                return new Border
                {
                    Stroke = NorveRiaTheme.Line, StrokeThickness = 1, BackgroundColor = NorveRiaTheme.Surface,
                    Padding = 16, Margin = new Thickness(0, 0, 0, 10),
                    StrokeShape = new Microsoft.Maui.Controls.Shapes.RoundRectangle { CornerRadius = 14 },
                    Content = new VerticalStackLayout { Spacing = 4, Children = { title, sub } },
                    GestureRecognizers = { tap }
                };
            }),
        };

        var addBtn = NorveRiaTheme.PrimaryButton("Add from store");
        addBtn.Clicked += async (_, _) =>
            await Shell.Current.GoToAsync($"stores?wishlistId={WishlistId}");

        // The list sits in the star row, so it gets the height left under the title and button and
        // scrolls within it.
        Content = new Grid
        {
            Padding = 24, RowSpacing = 16,
            RowDefinitions = { new RowDefinition(GridLength.Auto), new RowDefinition(GridLength.Star) },
            Children = {
                new VerticalStackLayout { Spacing = 16, Children = { NorveRiaTheme.PageTitle("Items"), addBtn } }.WithRow(0),
                _items.WithRow(1),
            }
        };
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();
        // With a malformed id the previous list, if any, stays in place and no error is shown.
        if (!Guid.TryParse(WishlistId, out var wid)) return;
        // Reloading on every appearance, rather than once in the constructor, lets the list
        // reflect changes made while the user was away from the page; an empty result shows the
        // EmptyView.
        try { _items.ItemsSource = await _api.GetItemsAsync(wid); }
        catch (Exception ex) { await DisplayAlert("Couldn’t load items", ex.Message, "OK"); }
    }
}
