/*
 * Shows one wishlist item. Each time the page appears it fetches the store offers for the linked
 * product, lists them and summarizes the cheapest priced one. Two buttons reserve the item or set
 * a price alert. Shell fills ItemId, WishlistId and ProductId from the id, wishlistId and
 * productId query keys, so the handlers read them as strings and parse them to Guids when used.
 * ItemId drives the reserve and alert calls, and ProductId drives the offer lookup.
 */
using NorveRia.App.Services;
using NorveRia.App.Theme;
using NorveRia.Contracts.Products;
using NorveRia.Contracts.Alerts;

namespace NorveRia.App.Pages;

[QueryProperty(nameof(ItemId), "id")]
[QueryProperty(nameof(WishlistId), "wishlistId")]
[QueryProperty(nameof(ProductId), "productId")]
public class ItemDetailPage : ContentPage
{
    private readonly NorveRiaApiClient _api;
    private readonly SessionService _session;
    private readonly Label _title, _price;
    private readonly CollectionView _offers;

    public string ItemId { get; set; } = "";
    public string WishlistId { get; set; } = "";
    public string ProductId { get; set; } = "";

    public ItemDetailPage(NorveRiaApiClient api, SessionService session)
    {
        _api = api;
        _session = session;
        Title = "Item";
        BackgroundColor = NorveRiaTheme.Cream;

        _title = NorveRiaTheme.PageTitle("Item");
        _price = NorveRiaTheme.Body("Looking up offers…", 15);

        var reserveBtn = NorveRiaTheme.PrimaryButton("Reserve as gift");
        reserveBtn.Clicked += async (_, _) =>
        {
            // If the id is missing or malformed, the tap does nothing and shows no message; the
            // alert button uses the same guard.
            if (!Guid.TryParse(ItemId, out var id)) return;
            try {
                var item = await _api.ReserveAsync(id);
                // Falls back to a generic message when the API returns no reservation state text.
                await DisplayAlert("Reserved", item.ReservationState ?? "This gift is reserved for you.", "OK");
            } catch (Exception ex) { await DisplayAlert("Couldn’t reserve", ex.Message, "OK"); }
        };

        var alertBtn = NorveRiaTheme.SecondaryButton("Alert below R$ 100");
        alertBtn.Clicked += async (_, _) =>
        {
            if (!Guid.TryParse(ItemId, out var id)) return;
            try {
                // The threshold is fixed at 100 to match the button label, so changing one without
                // the other makes them disagree.
                await _api.CreateAlertAsync(new CreatePriceAlertRequest(null, id, 100m, false, false));
                await DisplayAlert("Alert set", "We’ll watch for prices under R$ 100.", "OK");
            } catch (Exception ex) { await DisplayAlert("Couldn’t create alert", ex.Message, "OK"); }
        };

        _offers = new CollectionView
        {
            ItemTemplate = new DataTemplate(() =>
            {
                var store = new Label { FontFamily = "OutfitSemiBold", FontSize = 15, TextColor = NorveRiaTheme.Ink };
                store.SetBinding(Label.TextProperty, "StoreName");
                var price = new Label { FontFamily = "Outfit", FontSize = 13, TextColor = NorveRiaTheme.Muted };
                // The "{0}" format shows the bare price value, without the currency.
                price.SetBinding(Label.TextProperty, new Binding("CurrentPrice", stringFormat: "{0}"));
                return new Border
                {
                    Stroke = NorveRiaTheme.Line, StrokeThickness = 1, BackgroundColor = NorveRiaTheme.Surface,
                    Padding = 16, Margin = new Thickness(0, 0, 0, 10),
                    StrokeShape = new Microsoft.Maui.Controls.Shapes.RoundRectangle { CornerRadius = 14 },
                    Content = new VerticalStackLayout { Spacing = 2, Children = { store, price } }
                };
            })
        };

        Content = new ScrollView
        {
            Content = new VerticalStackLayout
            {
                Padding = 24, Spacing = 16,
                Children = {
                    _title,
                    _price,
                    reserveBtn,
                    alertBtn,
                    NorveRiaTheme.SectionTitle("Offers"),
                    _offers,
                }
            }
        };
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();
        // Both labels are reset on every appearance, so text from a previously shown item does not
        // stay visible while the new offers load.
        _title.Text = "Wishlist item";
        _price.Text = "Looking up offers…";
        // An empty Guid counts as no product, so it never reaches the API.
        if (Guid.TryParse(ProductId, out var pid) && pid != Guid.Empty)
        {
            try {
                var offers = await _api.GetOffersAsync(pid);
                // The list gets every offer, including unpriced ones; only the summary below skips
                // them.
                _offers.ItemsSource = offers;
                // Offers without a price are dropped before sorting in ascending order. For prices
                // 120, none and 95 the summary picks 95, and equal prices keep the order the API
                // returned.
                var best = offers.Where(o => o.CurrentPrice.HasValue).OrderBy(o => o.CurrentPrice).FirstOrDefault();
                if (best is not null)
                    _price.Text = $"Best: {best.CurrentPrice} {best.Currency} at {best.StoreName}";
                else _price.Text = "No priced offers yet.";
            } catch (Exception ex) { await DisplayAlert("Couldn’t load offers", ex.Message, "OK"); }
        }
        else _price.Text = "No product linked yet.";
    }
}
