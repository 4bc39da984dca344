/*
 * StorePickerPage makes sure a wishlist id exists, creating a default wishlist when the account
 * has none, then lists stores as tappable cards. A tap navigates to the capture route and carries
 * the store id, the escaped domain and the chosen wishlist id as query parameters.
 * WebViewCapturePage receives those values as strings and loads either a built-in demo page or the
 * store's site over https into a WebView. Its capture button reads the page HTML through
 * JavaScript, runs the extractor cascade on it and posts the result to the API before moving to
 * the wishlist route.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using NorveRia.App.Catalog.Extraction;
using NorveRia.App.Services;
using NorveRia.App.Theme;
using NorveRia.Contracts.Stores;
using System;
using System.Linq;
using Microsoft.Maui.Layouts;

namespace NorveRia.App.Pages
{
    /// <summary>
    /// Shell fills WishlistId from the "wishlistId" query parameter; the empty default means none
    /// was passed.
    /// </summary>
    [QueryProperty(nameof(WishlistId), "wishlistId")]
    public class StorePickerPage : ContentPage
    {
        private readonly NorveRiaApiClient _api;
        private readonly CollectionView _list;
        public string WishlistId { get; set; } = "";

        public StorePickerPage(NorveRiaApiClient api)
        {
            _api = api;
            Title = "Stores";
            BackgroundColor = NorveRiaTheme.Cream;

            _list = new CollectionView
            {
                EmptyView = NorveRiaTheme.EmptyState("No stores", "Stores appear here once the API lists them."),
                ItemTemplate = StoreTemplate()
            };

            Content = new Grid
            {
                Padding = 24, RowSpacing = 16,
                RowDefinitions = new RowDefinitionCollection { new RowDefinition(GridLength.Auto), new RowDefinition(GridLength.Star) },
                Children =
                {
                    new VerticalStackLayout
                    {
                        Spacing = 10,
                        Children =
                        {
                            NorveRiaTheme.PageTitle("Pick a store"),
                            NorveRiaTheme.Body("Open a store, find the product, then capture it.", 15)
                        }
                    }.WithRow(0),
                    _list.WithRow(1)
                }
            };
        }

        /// <summary>
        /// Async void because it overrides a lifecycle method; an exception from the API calls here
        /// is shown in an alert.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            try
            {
                // The id is resolved only when nothing was passed in, so a wishlist id that is
                // already set is kept on later appearances.
                if (string.IsNullOrEmpty(WishlistId))
                {
                    var lists = await _api.GetWishlistsAsync();
                    // Appending the newly created wishlist guarantees that lists[0] exists for the
                    // next step.
                    if (lists.Count == 0)
                    {
                        var created = await _api.CreateWishlistAsync("My wishlist");
                        lists.Add(created);
                    }
                    // The first wishlist returned by the API becomes the target for every store
                    // card tapped on this page.
                    WishlistId = lists[0].Id.ToString();
                }

                // Stores load after the wishlist step inside the same try, so a failure there
                // skips loading the stores as well.
                _list.ItemsSource = await _api.GetStoresAsync();
            }
            catch (Exception ex)
            {
                await DisplayAlert("Couldn’t load stores", ex.Message, "OK");
            }
        }
        /// <summary>
        /// The template builds fresh controls for each item and binds them to the item's Name and
        /// Domain.
        /// </summary>
        private DataTemplate StoreTemplate() => new(() =>
        {
            var name = new Label { FontFamily = "OutfitSemiBold", FontSize = 16, TextColor = NorveRiaTheme.Ink };
            name.SetBinding(Label.TextProperty, "Name");
            var domain = new Label { FontFamily = "Outfit", FontSize = 13, TextColor = NorveRiaTheme.Subtle };
            domain.SetBinding(Label.TextProperty, "Domain");

            var card = new Border
            {
                Margin = new Thickness(0, 0, 0, 10),
                Stroke = NorveRiaTheme.Line,
                StrokeThickness = 1,
                BackgroundColor = NorveRiaTheme.Surface,
                Padding = 16,
                StrokeShape = new Microsoft.Maui.Controls.Shapes.RoundRectangle { CornerRadius = 14 },
                Content = new VerticalStackLayout { Spacing = 2, Children = { name, domain } }
            };

            var tap = new TapGestureRecognizer();
            tap.Tapped += async (_, e) =>
            {
                if (e.Parameter is StoreDto s)
                {
                    // An empty id still produces the query key, and the capture page then reports
                    // the missing wishlist instead of guessing one.
                    // The domain is escaped because it travels inside a query string; the capture
                    // page unescapes it before use.
                    await Shell.Current.GoToAsync($"capture?storeId={s.Id}&domain={Uri.EscapeDataString(s.Domain)}&wishlistId={WishlistId}");
                }
            };
            // Binding "." hands the whole bound StoreDto to the tap as e.Parameter; without it the
            // type check in the handler fails and the tap does nothing.
            tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
            card.GestureRecognizers.Add(tap);
            return card;
        });
    }
    /// <summary>
    /// All three values arrive as strings from the query; StoreId and WishlistId are parsed as
    /// Guids only when capturing.
    /// </summary>
    [QueryProperty(nameof(StoreId), "storeId")]
    [QueryProperty(nameof(Domain), "domain")]
    [QueryProperty(nameof(WishlistId), "wishlistId")]
    public class WebViewCapturePage : ContentPage
    {
        private readonly NorveRiaApiClient _api;
        /// <summary>
        /// OnAppearing sets the Source, and OnCapture later reads both the page HTML and the Source
        /// type from this same WebView.
        /// </summary>
        private readonly WebView _web = new();
        private readonly Label _status;
        public string StoreId { get; set; } = "";
        public string Domain { get; set; } = "";
        public string WishlistId { get; set; } = "";

        public WebViewCapturePage(NorveRiaApiClient api)
        {
            _api = api;
            Title = "Capture";
            BackgroundColor = NorveRiaTheme.Cream;

            _status = new Label
            {
                FontFamily = "Outfit",
                FontSize = 12,
                Margin = new Thickness(16, 0),
                TextColor = NorveRiaTheme.Muted,
                HorizontalTextAlignment = TextAlignment.End
            };

            var fab = new Button
            {
                Text = "+",
                FontSize = 28,
                FontFamily = "OutfitSemiBold",
                WidthRequest = 56,
                HeightRequest = 56,
                CornerRadius = 28,
                BackgroundColor = NorveRiaTheme.RoseDeep,
                TextColor = Colors.White,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.End,
                Margin = 24,
                Shadow = new Shadow
                {
                    Brush = NorveRiaTheme.Wine,
                    Offset = new Point(0, 4),
                    Radius = 12,
                    Opacity = 0.25f
                }
            };
            // OnCapture is async void and catches its own exceptions, so failures show up in the
            // status label.
            fab.Clicked += OnCapture;

            var bar = new Border
            {
                StrokeThickness = 0,
                BackgroundColor = NorveRiaTheme.Surface,
                Padding = new Thickness(0, 8, 0, 8),
                Content = new VerticalStackLayout
                {
                    Spacing = 4,
                    Children = { _status, fab }
                }
            };

            Content = new Grid
            {
                RowDefinitions = new RowDefinitionCollection
                {
                    new RowDefinition(GridLength.Star),
                    new RowDefinition(GridLength.Auto)
                },
                Children =
                {
                    _web.WithRow(0),
                    bar.WithRow(1)
                }
            };
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The domain is unescaped here, and a blank value falls back to the demo host so the
            // built-in page is shown.
            var host = Uri.UnescapeDataString(Domain);
            if (string.IsNullOrWhiteSpace(host)) host = "demo.norveria.local";
            // Any host containing "demo.norveria" gets the built-in page, which carries JSON-LD
            // and Open Graph data for the extractor to read.
            if (host.Contains("demo.norveria", StringComparison.OrdinalIgnoreCase))
            {
                _web.Source = new HtmlWebViewSource
                {
                    Html = @"<html><head>
<meta name=""viewport"" content=""width=device-width, initial-scale=1"" />
<script type=""application/ld+json"">
{""@type"":""Product"",""name"":""Demo Headphones"",""brand"":{""name"":""NorveRia""},""offers"":{""price"":""249.90"",""priceCurrency"":""BRL""},""image"":""https://via.placeholder.com/200""}
</script>
<meta property=""og:title"" content=""Demo Headphones"" />
<style>
  body{font-family:system-ui,sans-serif;padding:28px;background:#F7EFE8;color:#2A1F24;margin:0}
  h1{font-size:1.6rem;margin:0 0 8px}
  .price{color:#C45C72;font-weight:600;font-size:1.2rem}
  .hint{margin-top:24px;color:#6E5A62;font-size:0.95rem}
</style>
</head><body>
<h1>Demo Headphones</h1>
<p class=""price"">R$ 249,90</p>
<p class=""hint"">Tap + to capture this product into your wishlist.</p>
</body></html>"
                };
            }
            else
            {
                // Other hosts load at the site root over https, and that URL is what OnCapture
                // later passes on as the page URL.
                _web.Source = new UrlWebViewSource { Url = "https://" + host };
            }
        }

        private async void OnCapture(object? sender, EventArgs e)
        {
            try
            {
                _status.Text = "Extracting…";
                // The script returns the full outerHTML, and the result can come back as a quoted,
                // escaped string.
                var js = await _web.EvaluateJavaScriptAsync("(function(){return document.documentElement.outerHTML;})();");
                // A null result becomes an empty string; the surrounding quotes are trimmed and
                // \n, \" and \/ are unescaped, so "<a href=\"x\/y\">" becomes <a href="x/y">.
                var html = (js ?? "").Trim('"').Replace("\\n", "\n").Replace("\\\"", "\"").Replace("\\/", "/");
                // Only a URL source supplies a URL to the extractor; the demo HTML source passes
                // null.
                var extracted = ClientExtractorCascade.Extract(html, (_web.Source as UrlWebViewSource)?.Url);
                // Extraction runs before this check; if either id fails to parse as a Guid, for
                // example an empty wishlist id, the method stops here and nothing is sent.
                if (!Guid.TryParse(StoreId, out var store) || !Guid.TryParse(WishlistId, out var wl))
                {
                    _status.Text = "Missing store or wishlist.";
                    return;
                }
                // The demo page has no URL of its own, so one is built from the Domain property
                // exactly as it was received.
                var pageUrl = _web.Source is UrlWebViewSource u ? u.Url : $"https://{Domain}/captured";
                // Model is always sent as null, and the raw HTML is attached only when confidence
                // is below 0.6: a result at 0.55 sends the HTML, while one at 0.6 sends null.
                await _api.CaptureAsync(new(
                    WishlistId: wl, StoreId: store, Url: pageUrl,
                    Title: extracted.Title, Brand: extracted.Brand, Model: null,
                    Ean: extracted.Ean, Sku: extracted.Sku, ImageUrl: extracted.ImageUrl,
                    Price: extracted.Price, Currency: extracted.Currency,
                    RawHtml: extracted.Confidence < 0.6 ? html : null,
                    ExtractorUsed: extracted.ExtractorUsed));
                _status.Text = $"Captured via {extracted.ExtractorUsed}";
                await DisplayAlert("Added", $"Product captured ({extracted.ExtractorUsed})", "OK");
                // Navigation to the wishlist route happens only after the alert is dismissed and
                // uses the parsed wishlist id.
                await Shell.Current.GoToAsync($"wishlist?id={wl}");
            }
            catch (Exception ex)
            {
                // Script, extraction, API and navigation errors all end up here and replace the
                // "Extracting…" text.
                _status.Text = ex.Message;
            }
        }
    }
}
